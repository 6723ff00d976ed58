/*
 * Holds the data for evolution and rebirth choices: master data, the user's evolution materials,
 * per-character price masters, and lookup tables from equip IDs to target character IDs. It has
 * neither TokenProperties nor a ToString override, so ToString falls back to the type name.
 */
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using System;
using System.Collections.Generic;

namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// Each member is an auto-property with no initializer, so the arrays and dictionaries are null
    /// until set. Any use of the two Obsolete cost arrays produces a compiler warning that names
    /// their replacement. The Can... dictionaries map a long equip ID to an int character ID, and
    /// the After... dictionaries take int keys of that same type.
    /// </summary>
    public class PartyEvolutionRebirthDto
    {
        /// <summary>
        /// 進化先キャラクターのマスターデータ
        /// </summary>
        public EvolutionMasterDto[] EvolutionMasters { get; set; }
        /// <summary>
        /// 転生先キャラクターのマスターデータ
        /// </summary>
        public RebirthMasterDto[] RebirthMasters { get; set; }

        /// <summary>
        /// ユーザーの進化素材を持っているならば"キャラのID","ユーザーの所持数"で返す
        /// </summary>
        public UserEquipEvolutionItemDto[] UserEquipEvolutionItems { get; set; }

        /// <summary>
        /// 進化先キャラごとの、最終進化先以外に必要なコスト
        /// </summary>
        [Obsolete("EvolutionCharacterPriceMastersを使ってください。")]
        public EvolutionCostPriceMasterDto[] EvolutionCostPriceMasters { get; set; }

        /// <summary>
        /// 進化後のキャラごとの、最終進化先に必要なコスト
        /// </summary>
        public EvolutionCharacterPriceMasterDto[] EvolutionCharacterPriceMasters { get; set; }

        /// <summary>
        /// 転生先キャラごとの、指定キャラ以外を転生するのに必要なコスト
        /// </summary>
        [Obsolete("RebirthCharacterPriceMastersを使ってください。")]
        public RebirthCostPriceMasterDto[] RebirthCostPriceMasters { get; set; }

        /// <summary>
        /// 転生後以外のキャラごとの、転生後のキャラを転生するのに必要なコスト
        /// </summary>
        public RebirthCharacterPriceMasterDto[] RebirthCharacterPriceMasters { get; set; }

        /// <summary>
        /// 回避対象のユーザーの装備ID群
        /// </summary>
        public long[] TargetEquipIds { get; set; }
        /// <summary>
        /// 進化可能な装備IDをキーに、進化先のキャラクターIDをバリューとしたもの
        /// </summary>
        public Dictionary<long, int> CanEvolutionEquipIdAndAfterCharacterIds { get; set; }
        /// <summary>
        /// 転生可能な装備IDをキーに、転生先のキャラクターIDをバリューとしたもの
        /// </summary>
        public Dictionary<long, int> CanRebirthEquipIdAndAfterCharacterIds { get; set; }
        /// <summary>
        /// CanEvolutionの箱詰め
        /// </summary>
        public Dictionary<int, CharacterMasterDto> AfterEvolutionCharacterMasters { get; set; }
        /// <summary>
        /// CanRebirthの箱詰め
        /// </summary>
        public Dictionary<int, CharacterMasterDto> AfterRebirthCharacterMasters { get; set; }
        /// <summary>
        /// 転生先キャラクターのIDを格納しておく場所、Dictionaryにするとソートの限界値に達する（多すぎ）かもしれないので配列にしています。
        /// </summary>
        public int[] RebirthedCharacterIds { get; set; }
    }
}
