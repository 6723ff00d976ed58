/*
 * Holds the mutable state of one combatant during a battle. This covers identity, base and current
 * stats, attack and burst motions, skills, up and down multipliers, lists of AbnormalStateStruct
 * entries per buffed stat, per-battle counters and drop results. Every member is an auto-property
 * without an initializer or validation, so each collection starts as null until set. The only
 * behaviour is ToString, which flattens the object, its collections and nested DTOs into one
 * space-separated line between Start and End markers. BattleResultCharacter carries a subset of
 * these same fields.
 */
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Character;

namespace Burst.Shared.Dto.Battle.Core
{
    public class BattleCharacterBase
    {
        /// <summary>
        /// DB登録用
        /// </summary>
        public int Uid { get; set; }

        public bool IsBoss { get; set; }

        public int DeadCount { get; set; }

        public long UniqueId { get; set; }

        public int CharacterId { get; set; }

        public string Name { get; set; }

        public WeaponType WeaponType { get; set; }

        public Rarity Rarity { get; set; }

        public ElementType ElementType { get; set; }

        public int BurstAttackId { get; set; }

        public int HitPoint { get; set; }

        public int MaxHitPoint { get; set; }

        public int AttackPower { get; set; }

        public int Defense { get; set; }

        public int ShieldBreakRate { get; set; }

        public DeckPosition DeckPosition { get; set; }

        /// <summary>
        /// ToString prints motions ordered by AttackCount and prints nothing for a null array.
        /// </summary>
        public AttackMotionBase[] AttackMotions { get; set; }

        /// <summary>
        /// Printed through its own ToString inside the dump; a null value prints as empty, and so
        /// does a null Skill.
        /// </summary>
        public BurstAttackMotionBase BurstAttackMotion { get; set; }

        public BattleSkillMasterDto Skill { get; set; }

        /// <summary>
        /// Printed sorted by Id.
        /// </summary>
        public PassiveSkillMasterDto[] PassiveSkills { get; set; }

        public int BaseMaxHitPoint { get; set; }

        public BattleConstBase.CharacterState State { get; set; }

        public int BaseAttackPower { get; set; }

        public int BaseDefense { get; set; }

        public int Luck { get; set; }

        /// <summary>
        /// The up and down multipliers are stored as separate values; nothing in this class
        /// combines them.
        /// </summary>
        public double AttackPowerUpBuff { get; set; }

        public double AttackPowerDownBuff { get; set; }

        /// <summary>
        /// Printed sorted by the numeric value of each entry's AbnormalState, as are the defense,
        /// burst and skill effect lists below.
        /// </summary>
        public List<AbnormalStateStruct> AttackPowerBuffEffects { get; set; }

        public double DefenseUpBuff { get; set; }

        public double DefenseDownBuff { get; set; }

        public List<AbnormalStateStruct> DefenseBuffEffects { get; set; }

        public double BurstAttackUpBuff { get; set; }

        public double BurstAttackDownBuff { get; set; }

        public List<AbnormalStateStruct> BurstAttackBuffEffects { get; set; }

        public double SkillAttackUpBuff { get; set; }

        public double SkillAttackDownBuff { get; set; }

        public List<AbnormalStateStruct> SkillAttackBuffEffects { get; set; }

        public double CriticalRangeBuff { get; set; }

        public int BaseShieldBreakRate { get; set; }

        public bool IsShieldBreak { get; set; }

        public int SkillExecutionCount { get; set; }

        public int BurstAttackExecutionCount { get; set; }

        public int CriticalCount { get; set; }

        public bool IsOverKilled { get; set; }

        public BattleConstBase.CharacterAttackType KilledType { get; set; }

        public int TotalAddDamagePoint { get; set; }

        /// <summary>
        /// Printed as its long value, as is AntiAbnormalState.
        /// </summary>
        public BattleConstBase.CharacterAbnormalState AbnormalState { get; set; }

        /// <summary>
        /// Keyed by state, so each state has at most one entry. It is printed sorted by key, each
        /// entry as the key's number followed by the pair's own [key, value] text.
        /// </summary>
        public Dictionary<BattleConstBase.CharacterAbnormalState, AbnormalStateStruct> AbnormalStateEffects { get; set; }

        public BattleConstBase.CharacterAbnormalState AntiAbnormalState { get; set; }

        /// <summary>
        /// A list, so the same state can appear more than once; it prints as bare numbers, sorted.
        /// </summary>
        public List<BattleConstBase.CharacterAbnormalState> HealAbnormalStateEffects { get; set; }
        /// <summary>
        /// ゴールドドロップ率
        /// </summary>
        public int GoldDropRate { get; set; }

        /// <summary>
        /// ゴールドのドロップ数
        /// </summary>
        public int DropGold { get; set; }

        /// <summary>
        /// ドロップしたキャラクターのID
        /// </summary>
        public int DroppedCharacterId { get; set; }

        /// <summary>
        /// キャラクタードロップ率
        /// </summary>
        public double CharacterDropRate { get; set; }

        /// <summary>
        /// レアキャラクターをドロップしたユーザID
        /// </summary>
        public int DroppedRareCharacterUserId { get; set; }

        /// <summary>
        /// キャラクタードロップフラグ
        /// </summary>
        public bool IsDroppedCharacter { get; set; }

        /// <summary>
        /// レアキャラクタードロップフラグ
        /// </summary>
        public bool IsDroppedRareCharacter { get; set; }

        /// <summary>
        /// レアドロップのドロップ率
        /// </summary>
        public int TreasureDropRate { get; set; }

        /// <summary>
        /// レア宝箱をドロップしたユーザID
        /// </summary>
        public int DroppedRareTreasureUserId { get; set; }

        /// <summary>
        /// 通常の宝箱
        /// </summary>
        public bool IsDroppedTreasure { get; set; }

        /// <summary>
        /// レアの宝箱
        /// </summary>
        public bool IsDroppedRareTreasure { get; set; }

        /// <summary>
        /// オーバーキルでレア宝箱をドロップしたユーザID
        /// </summary>
        public int DroppedOverKillRareTreasureUserId { get; set; }

        /// <summary>
        /// オーバーキル通常の宝箱
        /// </summary>
        public bool IsOverKillDroppedTreasure { get; set; }

        /// <summary>
        /// オーバーキルレアの宝箱
        /// </summary>
        public bool IsOverKillDroppedRareTreasure { get; set; }

        /// <summary>
        /// Builds a diagnostic dump rather than a parseable format. Values are joined by single
        /// spaces with no escaping, enums print as numbers, and other values use their default
        /// formatting.
        /// </summary>
        public override string ToString()
        {
            // Each collection is first reduced to one string, or to empty when null, with every
            // element tagged by its source. Sorting keeps the output the same whatever order the
            // items are stored in.
            var attackMotionsString = AttackMotions == null ? string.Empty : string.Join(" ", AttackMotions.OrderBy<AttackMotionBase, int>(x => x.AttackCount).Select(x => "[AttackMotions] " + x.ToString()).ToArray<string>());
            var attackPowerBuffEffectsString = AttackPowerBuffEffects == null ? string.Empty : string.Join(" ", AttackPowerBuffEffects.OrderBy(x => (long)x.AbnormalState).Select(x => "[AttackPowerBuffEffects] " + x.ToString()).ToArray());
            var defenseBuffEffectsString = DefenseBuffEffects == null ? string.Empty : string.Join(" ", DefenseBuffEffects.OrderBy(x => (long)x.AbnormalState).Select(x => "[DefenseBuffEffects] " + x.ToString()).ToArray());
            var burstAttackBuffEffectsString = BurstAttackBuffEffects == null ? string.Empty : string.Join(" ", BurstAttackBuffEffects.OrderBy(x => (long)x.AbnormalState).Select(x => "[BurstAttackBuffEffects] " + x.ToString()).ToArray());
            var skillAttackBuffEffectsString = SkillAttackBuffEffects == null ? string.Empty : string.Join(" ", SkillAttackBuffEffects.OrderBy(x => (long)x.AbnormalState).Select(x => "[SkillAttackBuffEffects] " + x.ToString()).ToArray());
            // The list holds bare enum values, so only their numbers appear.
            var healAbnormalStateEffectsString = HealAbnormalStateEffects == null ? string.Empty : string.Join(" ", HealAbnormalStateEffects.OrderBy(x => (long)x).Select(x => "[HealAbnormalStateEffects] " + (long)x).ToArray());
            // The explicit sort matters here because enumerating a Dictionary gives no defined
            // order.
            var abnormalStateEffectsString = AbnormalStateEffects == null ? string.Empty : string.Join(" ", AbnormalStateEffects.OrderBy(x => (long)x.Key).Select(x => "[AbnormalStateEffects] " + (long)x.Key + x.ToString()).ToArray());
            var passiveSkillsString = PassiveSkills == null ? string.Empty : string.Join(" ", PassiveSkills.OrderBy(x => x.Id).Select(x => "[PassiveSkills] " + x.ToString()).ToArray());

            // The order of this array is the field order of the dump.
            return string.Join(" ", new[]
            {
                "########### BattleCharacterBase Start ###########",
                string.Format("Uid:{0}", this.Uid),
                string.Format("IsBoss:{0}", this.IsBoss),
                string.Format("DeadCount:{0}", this.DeadCount),
                string.Format("UniqueId:{0}", this.UniqueId),
                string.Format("CharacterId:{0}", this.CharacterId),
                string.Format("WeaponType:{0}", (int)this.WeaponType),
                string.Format("Rarity:{0}", (int)this.Rarity),
                string.Format("ElementType:{0}", (int)this.ElementType),
                string.Format("BurstAttackId:{0}", this.BurstAttackId),
                string.Format("HitPoint:{0}", this.HitPoint),
                string.Format("MaxHitPoint:{0}", this.MaxHitPoint),
                string.Format("AttackPower:{0}", this.AttackPower),
                string.Format("Defense:{0}", this.Defense),
                string.Format("ShieldBreakRate:{0}", this.ShieldBreakRate),
                string.Format("DeckPosition:{0}", (int)this.DeckPosition),
                string.Format("AttackMotions:{0}", attackMotionsString),
                string.Format("BurstAttackMotion:{0}", this.BurstAttackMotion),
                string.Format("Skill:{0}", this.Skill),
                string.Format("PassiveSkills:{0}", passiveSkillsString),
                string.Format("BaseMaxHitPoint:{0}", this.BaseMaxHitPoint),
                string.Format("State:{0}", (int)this.State),
                string.Format("BaseAttackPower:{0}", this.BaseAttackPower),
                string.Format("BaseDefense:{0}", this.BaseDefense),
                string.Format("Luck:{0}", this.Luck),
                string.Format("AttackPowerUpBuff:{0}", this.AttackPowerUpBuff),
                string.Format("AttackPowerDownBuff:{0}", this.AttackPowerDownBuff),
                string.Format("AttackPowerBuffEffects:{0}", attackPowerBuffEffectsString),
                string.Format("DefenseUpBuff:{0}", this.DefenseUpBuff),
                string.Format("DefenseDownBuff:{0}", this.DefenseDownBuff),
                string.Format("DefenseBuffEffects:{0}", defenseBuffEffectsString),
                string.Format("BurstAttackUpBuff:{0}", this.BurstAttackUpBuff),
                string.Format("BurstAttackDownBuff:{0}", this.BurstAttackDownBuff),
                string.Format("BurstAttackBuffEffects:{0}", burstAttackBuffEffectsString),
                string.Format("SkillAttackUpBuff:{0}", this.SkillAttackUpBuff),
                string.Format("SkillAttackDownBuff:{0}", this.SkillAttackDownBuff),
                string.Format("SkillAttackBuffEffects:{0}", skillAttackBuffEffectsString),
                string.Format("CriticalRangeBuff:{0}", this.CriticalRangeBuff),
                string.Format("BaseShieldBreakRate:{0}", this.BaseShieldBreakRate),
                string.Format("IsShieldBreak:{0}", this.IsShieldBreak),
                string.Format("SkillExecutionCount:{0}", this.SkillExecutionCount),
                string.Format("BurstAttackExecutionCount:{0}", this.BurstAttackExecutionCount),
                string.Format("CriticalCount:{0}", this.CriticalCount),
                string.Format("IsOverKilled:{0}", this.IsOverKilled),
                string.Format("KilledType:{0}", (int)this.KilledType),
                string.Format("TotalAddDamagePoint:{0}", this.TotalAddDamagePoint),
                string.Format("AbnormalState:{0}", (long)this.AbnormalState),
                string.Format("AbnormalStateEffects:{0}", abnormalStateEffectsString),
                string.Format("AntiAbnormalState:{0}", (long)this.AntiAbnormalState),
                string.Format("HealAbnormalStateEffects:{0}", healAbnormalStateEffectsString),
                string.Format("GoldDropRate:{0}", this.GoldDropRate),
                string.Format("DropGold:{0}", this.DropGold),
                string.Format("CharacterDropRate:{0}", this.CharacterDropRate),
                string.Format("DroppedRareCharacterUserId:{0}", this.DroppedRareCharacterUserId),
                string.Format("IsDroppedCharacter:{0}", this.IsDroppedCharacter),
                string.Format("IsDroppedRareCharacter:{0}", this.IsDroppedRareCharacter),
                string.Format("TreasureDropRate:{0}", this.TreasureDropRate),
                string.Format("DroppedRareTreasureUserId:{0}", this.DroppedRareTreasureUserId),
                string.Format("IsDroppedTreasure:{0}", this.IsDroppedTreasure),
                string.Format("IsDroppedRareTreasure:{0}", this.IsDroppedRareTreasure),
                string.Format("DroppedOverKillRareTreasureUserId:{0}", this.DroppedOverKillRareTreasureUserId),
                string.Format("IsOverKillDroppedTreasure:{0}", this.IsOverKillDroppedTreasure),
                string.Format("IsOverKillDroppedRareTreasure:{0}", this.IsOverKillDroppedRareTreasure),
                "########### BattleCharacterBase End ###########"
            });
        }
    }
}
