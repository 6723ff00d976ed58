/*
 * Carries a single int, ActionPoint, back to the caller.
 */
namespace Burst.Shared.Dto.Quest
{
    /// <summary> APもしくはチケット使用の成功したときの返り値 </summary>
    public class UseApOrTicketResultDto
    {
        public int ActionPoint { get; set; }
    }
}
