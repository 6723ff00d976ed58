using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;

namespace Burst.Shared.Dto.Profile
{
    /// <summary>
    /// プレイヤーキャラクター図鑑Dto
    /// </summary>
    public class UserCollectionDto
    {
        /// <summary>
        /// キャラクター情報
        /// </summary>
        public UserEquipCharacterDto Character { get; set; }

        /// <summary>
        /// 取得済みステータス情報
        /// </summary>
        public CharacterStatusType[] StatusTypes { get; set; }
    }
}
