namespace Burst.Shared.Dto
{
    /// <summary>
    /// Base Api Result Dto Interface
    /// </summary>
    public interface IApiResultDto
    {

        /// <summary>
        /// Get Token Properties.
        /// </summary>
        /// <returns>Token Properties</returns>
        object[] TokenProperties();
    }
}
