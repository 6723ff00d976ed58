using Burst.Shared.Dto.Profile;
using Burst.Shared.Dto.User;
using Burst.Shared.Dto.Character;

namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// タイムラインの投稿に添付するDto
    /// </summary>
    public class TimelineAttachmentDto
    {
        /// <summary>
        /// 添付したデッキ
        /// </summary>
        public UserDeckDetailDto[] AttachmentDeck { get; set; }

        /// <summary>
        /// 添付したキャラクター
        /// </summary>
        public UserEquipCharacterDto AttachmentCharacter { get; set; }

        /// <summary>
        /// 添付したトロフィー
        /// </summary>
        public UserTrophyDto UserTrophy { get; set; }
    }
}
