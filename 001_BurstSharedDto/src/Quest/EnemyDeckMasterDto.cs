/*
 * Describes one enemy placed in a quest deck. It records where the enemy appears (stage, type,
 * area, battle number, deck type and slot) and which character it is. It also holds the level,
 * stat bonuses, drop rates, drops, and optional skill, passive and burst settings. The only
 * constructor takes the character-master switch, so that switch is fixed when the object is
 * created. Every other value is set afterwards through properties.
 */
namespace Burst.Shared.Dto.Quest
{
    using static Burst.Shared.Common.AppCode;
    using Burst.Shared.Dto.Battle.Const;

    public class EnemyDeckMasterDto
    {
        /// <summary>
        /// Readonly, so it can be assigned only in the constructor and keeps that value for the
        /// life of the object.
        /// </summary>
        public readonly bool ShouldUseCharacterMaster;

        public EnemyDeckMasterDto(bool shouldUseCharacterMaster)
        {
            this.ShouldUseCharacterMaster = shouldUseCharacterMaster;
        }

        public int StageId { get; set; }
        public int TypeId { get; set; }
        public int AreaId { get; set; }
        public int BattleNumber { get; set; }

        public BattleConstBase.EnemyDeckType EnemyDeckType { get; set; }
        public DeckPosition DeckPositionId { get; set; }

        public int CharacterId { get; set; }

        // shouldUseCharacterMasterがFalse時はキャラマスター所有値
        public string Name { get; set; }
        public Rarity Rarity { get; set; }
        public ElementType ElementType { get; set; }
        public WeaponType WeaponType { get; set; }

        public int Level { get; set; }
        public bool IsBoss { get; set; }

        public int PlusHitPoint { set; get; }
        public int PlusAttack   { set; get; }
        public int PlusDefense  { set; get; }
        /// <summary>
        /// GoldDropRate is an int, while the two rates beside it are doubles.
        /// </summary>
        public double DropRate { get; set; }
        public int    GoldDropRate { get; set; }
        public double RewardDropRate { get; set; }

        public int DropCharacterId { get; set; }
        public int DropGold        { get; set; }

        /// <summary>
        /// A flag is kept beside the skill id, level and cast turn. The two passive ids below have
        /// a matching flag of their own.
        /// </summary>
        public bool ShouldOverrideSkillId { get; set; }
        public int  SkillId               { get; set; }
        public int  SkillLevel            { get; set; }
        public int  SkillCastTurn         { get; set; }

        public bool ShouldOverridePassiveSkillId { get; set; }
        public int PassiveSkillId { get; set; }
        public int PassiveSkillId2 { get; set; }

        public int BurstAttackCastTurn        { get; set; }
        public int BurstAttackDamagePercentage { get; set; }

        public int ShieldBreakRate { get; set; }
    }
}
