/*
 * Describes one character a user owns, combining per-user values with its character master and
 * fusion/sell master. AdjustStatus derives HitPoint, AttackPower and Defense from the master's
 * min/max ranges at the current level through CharacterStatusManager, then applies the status-type
 * correction. TokenProperties puts the object's own fields first and then appends the nested
 * masters' tokens, and ToString joins them with spaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Common;

namespace Burst.Shared.Dto.Character
{
    /// <summary>
    /// ユーザー装備キャラクター情報
    /// </summary>
    public class UserEquipCharacterDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// キャラクターのステータスを補正します。
        /// </summary>
        public void AdjustStatus()
        {
            //マスターの現在レベルのステータスを取り出す
            var hitPoint = CharacterStatusManager.GetBaseStatusByLevel(Level, MaxLevel, this.CharacterMasterDto.MinHp, this.CharacterMasterDto.MaxHp);
            // CharacterMasterDto must be set before this method is called, because unlike MaxLevel
            // it is read here without a null check. Example for attack: Level 10, MaxLevel 50,
            // MinAttack 100 and MaxAttack 500 give 100 + floor(9*400/49) = 173.
            var attack = CharacterStatusManager.GetBaseStatusByLevel(Level, MaxLevel, this.CharacterMasterDto.MinAttack, this.CharacterMasterDto.MaxAttack);
            var defense = CharacterStatusManager.GetBaseStatusByLevel(Level, MaxLevel, this.CharacterMasterDto.MinDefense, this.CharacterMasterDto.MaxDefense);

            //各ステータスの再計算
            var nowStatus = new CharacterStatusStruct { HitPoint = hitPoint, Attack = attack, Defense = defense };
            // Returns a new instance. For アタック the 173 above becomes ceil(173*1.2) = 208. Plus
            // values such as PlusAttack are not added here.
            var calcStatus = nowStatus.CalcStatusByStatusType(CharacterStatusType);

            // All three fields are overwritten, so any earlier values are lost.
            this.HitPoint = calcStatus.HitPoint;
            this.AttackPower = calcStatus.Attack;
            this.Defense = calcStatus.Defense;
        }

        /// <summary>
        /// 識別子
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// キャラクターID
        /// </summary>
        public int CharacterId { get; set; }

        /// <summary>
        /// レベル
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// キャラクターの最大レベルを返す
        /// </summary>
        public int MaxLevel
        {
            // Falls back to 0 when no master is attached or when its rarity has no entry in
            // AppCode.MaxLevels.
            get { return CharacterMasterDto == null ? 0 : CharacterStatusManager.GetMaxLevel(CharacterMasterDto.Rarity); }
        }

        /// <summary>
        /// キャラクターステータスタイプ
        /// </summary>
        public CharacterStatusType CharacterStatusType { get; set; }

        /// <summary>
        /// 経験値
        /// </summary>
        public int Exp { get; set; }

        /// <summary>
        /// スキルレベル
        /// </summary>
        public int SkillLevel { get; set; }

        /// <summary>
        /// 体力
        /// </summary>
        public int HitPoint { get; set; }

        /// <summary>
        /// 攻撃力
        /// </summary>
        public int AttackPower { get; set; }

        /// <summary>
        /// 防御力
        /// </summary>
        public int Defense { get; set; }

        /// <summary>
        /// 体力プラス値
        /// </summary>
        public int PlusHitPoint { get; set; }

        /// <summary>
        /// 攻撃力プラス値
        /// </summary>
        public int PlusAttack { get; set; }

        /// <summary>
        /// 防御プラス値
        /// </summary>
        public int PlusDefense { get; set; }

        /// <summary>
        /// ラック値
        /// </summary>
        public int PlusLuck { get; set; }

        /// <summary>
        /// キャラロック
        /// </summary>
        public bool Lock { get; set; }

        /// <summary>
        /// 未読
        /// </summary>
        public bool Unread { get; set; }

        /// <summary>
        /// 獲得日時
        /// </summary>
        public DateTime AddTime { get; set; }

        /// <summary>
        /// キャラクターマスタ
        /// </summary>
        public CharacterMasterDto CharacterMasterDto { get; set; }

        /// <summary>
        /// 融合強化マスタ
        /// </summary>
        public CharacterFusionSellMasterDto FusionSellMasterDto { get; set; }

        public override string ToString()
        {
            // Joins the same tokens with spaces and skips null entries.
            return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            // The object's own fields come first, in a fixed order. MaxLevel, CharacterId,
            // CharacterStatusType and AddTime are not included.
            var tokens = new List<object>
            {
                Id, Uid, Level, Exp, SkillLevel, HitPoint, AttackPower, Defense, PlusHitPoint, PlusAttack, PlusDefense, PlusLuck, Lock, Unread
            };
            // The master's tokens, including those of its nested skill masters, are appended only
            // when the master is present, so the array length depends on which masters are
            // attached.
            if (CharacterMasterDto != null)
            {
                tokens.AddRange(CharacterMasterDto.TokenProperties());
            }
            if (FusionSellMasterDto != null)
            {
                tokens.AddRange(FusionSellMasterDto.TokenProperties());
            }
            return tokens.ToArray();
        }
    }
}
