/*
 * Contract for posted parameters that expose their values as ordered tokens.
 */
namespace Burst.Shared.Dto
{
    public interface IPostParameter
    {
        object[] TokenProperties();
    }
}
