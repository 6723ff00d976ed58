using Burst.Shared.Dto.User;

namespace Burst.Shared.Dto.Battle.Core
{
    /// <summary>
    /// コンティニューの結果モデル
    /// </summary>
    public class ContinueBattleResultDto : IApiResultDto
    {
        /// <summary>
        /// ユーザー情報
        /// </summary>
        public UserInfoDto UserInfo { get; set; }

        /// <summary>
        /// IApiResultDto プロパティ群
        /// </summary>
        public object[] TokenProperties()
        {
            // Only UserInfo goes into the token properties, so any field added to this result
            // stays out of the token until it is listed here.
            return new object[] { UserInfo };
        }
    }
}
