namespace Burst.Shared.Dto.Timeline
{
    /// <summary>
    /// タイムラインへのアタッチパラメータ
    /// </summary>
    public class AttachmentParameter
    {
        /// <summary>
        /// デッキID
        /// </summary>
        public int? DeckId { get; set; }

        /// <summary>
        /// トロフィーID
        /// </summary>
        public int? TrophyId { get; set; }

        /// <summary>
        /// キャラクターID
        /// </summary>
        public long? UserEquipCharacterId { get; set; }
    }
}
