/*
 * Models rebirth paths for a quest character in three levels. The top level is the quest
 * character, the next is each target it can be reborn into, and the last is the material
 * characters each target needs. Each material has an element and a needed luck value. All three
 * types hold data only.
 */
namespace Burst.Shared.Dto.Quest
{
    using static Burst.Shared.Common.AppCode;

    /// <summary>クエスト転生詳細</summary>
    public class QuestRebirthDetailDto
    {
        public int QuestCharacterId { get; set; }
        public ElementType QuestElementId { get; set; }
        public string QuestCharacterName { get; set; }

        /// <summary>
        /// One entry for each rebirth target, and each entry carries its own array of materials.
        /// </summary>
        public QuestRebirthDto[] QuestRebirthDtos { get; set; }
    }

    /// <summary>転生先情報</summary>
    public class QuestRebirthDto
    {
        /// <summary>転生先キャラID</summary>
        public int RebirthCharacterId { get; set; }

        /// <summary>転生先ElementID</summary>
        public ElementType RebirthElementId { get; set; }

        /// <summary>転生チャレンジの際に必要なキャラクターリスト</summary>
        public QuestRebirthMaterialDto[] QuestRebirthMaterialDtos { get; set; }
    }

    /// <summary>転生に必要なキャラクター情報</summary>
    public class QuestRebirthMaterialDto
    {
        /// <summary>転生に必要なキャラクターID</summary>
        public int MaterialCharacterId { get; set; }

        /// <summary>転生に必要なCharacterのAttributeID</summary>
        public ElementType MaterialElementId { get; set; }

        /// <summary>転生に必要なCharacterの特性値</summary>
        public int MaterialNeedLuck { get; set; }
    }
}
