using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Profile
{
    /// <summary>
    /// コレクション情報
    /// </summary>
    public class CollectionItemDto
    {
        /// <summary>
        /// キャラクタId
        /// </summary>
        public int CharacterId { get; set; }

        /// <summary>
        /// キャラクタ属性Type
        /// </summary>
        public ElementType ElementType { get; set; }

        /// <summary>
        /// 取得済みフラグ
        /// </summary>
        public bool IsGot { get; set; }
    }
}
