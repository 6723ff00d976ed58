/*
 * Carries the retire result: a reload flag and an error message. Only the flag enters the token.
 */
namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// 一次戦リタイアAPIレスポンスデータ
    /// </summary>
    public class RetireGvGFirstRoundResultDto
        : IApiResultDto
    {
        /// <summary>
        /// リロードフラグ
        /// </summary>
        public bool ShouldReload { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage { get; set; }

        #region Implement Method (IApiResultDto)

        /// <summary>
        /// トークンの取得
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // ErrorMessage is not included, so the token depends only on ShouldReload.
            return new object[]
                {
                    this.ShouldReload
                };
        }

        #endregion
    }
}
