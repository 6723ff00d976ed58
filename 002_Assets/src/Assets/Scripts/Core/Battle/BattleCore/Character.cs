/*
 * Keeps one combatant's battle state, built from and converted back to a BattleCharacterBase. HP
 * and the core stats sit in SecureInt wrappers. HP writes go through the HitPoint setter, which
 * feeds OnChangeHitPointAsObserverable, and AddHitPoint clamps changes and sets State to 死 at
 * zero. Effects live in the AbnormalState flags, the AbnormalStateEffects dictionary and four buff
 * lists whose up and down modifiers form the buff multipliers; ExecuteBuffEffect and
 * DecrementAbnormalStateEffect count them down for one side at a time. The defense helpers rewrite
 * an AttackResultDto before its damage lands, and many methods dereference CharacterController, so
 * SetCharacterController must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.AntiMemoryPatching;
using Assets.Scripts.Core.Battle.BattleCore.PassiveSkills;
using Assets.Scripts.Core.Battle.BattleCore.Skills.Concretes;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// Three stores describe effects and the methods below update them together: the flag bits say
    /// which non-buff states are active, the dictionary holds at most one timed entry per state,
    /// and each buff list may hold several entries of one kind while the matching modifier field
    /// holds a single value.
    /// </summary>
    public class Character
    {
        /// <summary>
        /// Bound after construction through SetCharacterController or this setter. ConvertToShared,
        /// ConvertToBattleSkillMasterDto, RemoveAbnormalState for 毒, 麻痺, 沈黙 and バースト封印, and the
        /// in-range branch of AddHitPoint all read through it, so it has to be set before they run.
        /// </summary>
        public AbstractCharacterController CharacterController { get; set; }
        public int Uid { get; set; }
        public BattleConstBase.PlayerType PlayerType { get; set; }
        public int CharacterId { get; set; }
        public int BurstAttackId { get; set; }
        public long UniqueId { get; set; }
        public string CharacterName { get; set; }
        public Rarity Rarity { get; set; }
        public DeckPosition DeckPosition { get; set; }
        public ElementType ElementType { get; set; }
        public WeaponType WeaponType { get; set; }
        public int SkillExecutionCount { get; set; }
        public int BurstAttackExecutionCount { get; set; }
        public int CriticalCount { get; set; }
        public bool IsOverKilled { get; set; }
        public BattleConstBase.CharacterAttackType KilledType { get; set; }
        /// <summary>
        /// TurnAddDamagePoint and TotalAddDamagePoint both grow through
        /// IncrementTotalAddDamagePoint; only the total is carried into ConvertToShared and
        /// ConvertToResultCharacter, and only the turn value can be set from outside.
        /// </summary>
        public int TurnAddDamagePoint { get; set; }
        public int TotalAddDamagePoint { get; private set; }
        /// <summary>
        /// BaseShieldBreakRate is fixed after construction and is what ResetShieldBreakRate
        /// restores; ShieldBreakRate is the live value lowered by DecrementShieldBreakRate and
        /// replaced by SetShieldBreakRate, and derived classes may also write it.
        /// </summary>
        public int BaseShieldBreakRate { get; private set; }
        public int ShieldBreakRate { get; protected set; }
        /// <summary>
        /// Flag set of active non-buff states: AddAbnormalState ORs a state in, RemoveAbnormalState
        /// masks it out, and HasAbnormalState's default case and GetAbnormalStates test bits
        /// against it. A set bit does not mean a dictionary entry exists, because 毒 and 麻痺 with
        /// zero or negative turns, and the second group of AddAbnormalState with negative turns,
        /// set the bit without recording one.
        /// </summary>
        private BattleConstBase.CharacterAbnormalState AbnormalState { get; set; }
        /// <summary>
        /// Timed entries keyed by state, one per key; DecrementAbnormalStateEffect counts them down
        /// and GetAbnormalState reads them, so 絶対防御, 属性バリア, クリティカルUp, 復活 and the absorb and reflect
        /// states take effect only while an entry exists, whatever the flag says.
        /// </summary>
        public Dictionary<BattleConstBase.CharacterAbnormalState, AbnormalStateStruct> AbnormalStateEffects { get; private set; }
        /// <summary>
        /// States removed by a cure rather than by expiry: RemoveAbnormalState adds a state here
        /// when isExpired is false, AddAbnormalState drops it again when the state is reapplied,
        /// and InitializeAbnormalState empties the list.
        /// </summary>
        public List<BattleConstBase.CharacterAbnormalState> HealAbnormalStateEffects { get; set; }
        /// <summary>
        /// Flag set of states this character resists. AddAbnormalState refuses 毒 and 麻痺 when their
        /// bits are present here, and when this character attacks, its 属性バリア bit lets it ignore a
        /// defender's element barrier.
        /// </summary>
        private BattleConstBase.CharacterAbnormalState AntiAbnormalState { get; set; }

        /// <summary>
        /// Current HP, changed after construction only through the HitPoint setter; each Base and
        /// current pair below lets ResetStatus restore the current stat from its base.
        /// </summary>
        private readonly SecureInt _hitPoint;
        /// <summary>
        /// Created on the first call to OnChangeHitPointAsObserverable; until then HP writes notify
        /// nobody.
        /// </summary>
        private Subject<int> _onChangeHitPoint;
        public readonly SecureInt BaseMaxHitPoint;
        public readonly SecureInt MaxHitPoint;
        public readonly SecureInt BaseDefense;
        public readonly SecureInt Defense;
        public readonly SecureInt BaseAttackPower;
        public readonly SecureInt AttackPower;

        /// <summary>
        /// Each pair is a fraction set by the matching Add...Buff method from effectValue / 100.0,
        /// up fields positive and down fields negative, and both are summed into a multiplier
        /// around 1.0; for example an attack up of 0.25 and an attack down of -0.10 give
        /// AttackPowerBuff 1.15. ResetBuff zeroes all eight, and ExecuteBuffEffect rebuilds them
        /// from the surviving list entries.
        /// </summary>
        private double _attackPowerUpBuff;
        private double _attackPowerDownBuff;
        private double _defenseUpBuff;
        private double _defenseDownBuff;
        private double _burstAttackUpBuff;
        private double _burstAttackDownBuff;
        private double _skillAttackUpBuff;
        private double _skillAttackDownBuff;

        /// <summary>
        /// 共有のキャラクター情報から戦闘用キャラクターを生成する
        /// </summary>
        public Character(BattleCharacterBase baseClass, BattleConstBase.PlayerType playerType)
        {
            // Copies every shared field into this object, wrapping HP and the stats in new
            // SecureInt instances and the motions in new motion objects. IsDroppedGold,
            // RevivalCount, TurnAddDamagePoint, CurrentAddHitPoint, PassiveSkill and
            // CharacterController are not taken from the snapshot and start at their defaults.
            Uid = baseClass.Uid;
            PlayerType = playerType;
            CharacterId = baseClass.CharacterId;
            BurstAttackId = baseClass.BurstAttackId;
            UniqueId = baseClass.UniqueId;
            CharacterName = baseClass.Name;
            Rarity = baseClass.Rarity;
            DeckPosition = baseClass.DeckPosition;
            ElementType = baseClass.ElementType;
            WeaponType = baseClass.WeaponType;
            SkillExecutionCount = baseClass.SkillExecutionCount;
            BurstAttackExecutionCount = baseClass.BurstAttackExecutionCount;
            CriticalCount = baseClass.CriticalCount;
            IsOverKilled = baseClass.IsOverKilled;
            KilledType = baseClass.KilledType;
            TotalAddDamagePoint = baseClass.TotalAddDamagePoint;
            BaseShieldBreakRate = baseClass.BaseShieldBreakRate;
            ShieldBreakRate = baseClass.ShieldBreakRate;
            AbnormalState = baseClass.AbnormalState;
            // A null collection in the snapshot becomes an empty one, so the Add, Remove, Any and
            // Clear calls elsewhere never meet null; the same fallback is used for the four buff
            // lists.
            AbnormalStateEffects = baseClass.AbnormalStateEffects ?? new Dictionary<BattleConstBase.CharacterAbnormalState, AbnormalStateStruct>();
            HealAbnormalStateEffects = baseClass.HealAbnormalStateEffects ?? new List<BattleConstBase.CharacterAbnormalState>();
            AntiAbnormalState = baseClass.AntiAbnormalState;

            _hitPoint = new SecureInt(baseClass.HitPoint);
            BaseMaxHitPoint = new SecureInt(baseClass.BaseMaxHitPoint);
            MaxHitPoint = new SecureInt(baseClass.MaxHitPoint);
            BaseDefense = new SecureInt(baseClass.BaseDefense);
            Defense = new SecureInt(baseClass.Defense);
            BaseAttackPower = new SecureInt(baseClass.BaseAttackPower);
            AttackPower = new SecureInt(baseClass.AttackPower);

            _attackPowerUpBuff = baseClass.AttackPowerUpBuff;
            _attackPowerDownBuff = baseClass.AttackPowerDownBuff;
            _attackPowerBuffEffects = baseClass.AttackPowerBuffEffects ?? new List<AbnormalStateStruct>();
            _defenseUpBuff = baseClass.DefenseUpBuff;
            _defenseDownBuff = baseClass.DefenseDownBuff;
            _defenseBuffEffects = baseClass.DefenseBuffEffects ?? new List<AbnormalStateStruct>();
            _burstAttackUpBuff = baseClass.BurstAttackUpBuff;
            _burstAttackDownBuff = baseClass.BurstAttackDownBuff;
            _burstAttackBuffEffects = baseClass.BurstAttackBuffEffects ?? new List<AbnormalStateStruct>();
            _skillAttackUpBuff = baseClass.SkillAttackUpBuff;
            _skillAttackDownBuff = baseClass.SkillAttackDownBuff;
            _skillAttackBuffEffects = baseClass.SkillAttackBuffEffects ?? new List<AbnormalStateStruct>();

            GoldDropRate = baseClass.GoldDropRate;
            DropGold = baseClass.DropGold;
            CharacterDropRate = baseClass.CharacterDropRate;
            DroppedRareCharacterUserId = baseClass.DroppedRareCharacterUserId;
            IsDroppedCharacter = baseClass.IsDroppedCharacter;
            IsDroppedRareCharacter = baseClass.IsDroppedRareCharacter;
            TreasureDropRate = baseClass.TreasureDropRate;
            DroppedRareTreasureUserId = baseClass.DroppedRareTreasureUserId;
            IsDroppedTreasure = baseClass.IsDroppedTreasure;
            IsDroppedRareTreasure = baseClass.IsDroppedRareTreasure;
            DroppedOverKillRareTreasureUserId = baseClass.DroppedOverKillRareTreasureUserId;
            IsOverKillDroppedTreasure = baseClass.IsOverKillDroppedTreasure;
            IsOverKillDroppedRareTreasure = baseClass.IsOverKillDroppedRareTreasure;
            IsBoss = baseClass.IsBoss;
            DeadCount = baseClass.DeadCount;

            Skill = baseClass.Skill;
            PassiveSkillMasters = baseClass.PassiveSkills;
            // Each AttackMotionBase is wrapped in a new AttackMotion; a null array yields an empty
            // one.
            AttackMotions = (baseClass.AttackMotions ?? new AttackMotionBase[0]).Select(x => new AttackMotion(x)).ToArray();
            // The burst motion keeps the snapshot's FirstCastTurn and CastTurn, which
            // ConvertToShared later replaces with the controller's current values; a missing
            // motion stays null here and in ConvertToShared.
            BurstAttackMotion = baseClass.BurstAttackMotion != null
                ? new BurstAttackMotion(baseClass.BurstAttackMotion, baseClass.BurstAttackMotion.FirstCastTurn, baseClass.BurstAttackMotion.CastTurn)
                : null;

            // State is the single source of life: IsAlive is derived from it, so setting
            // State.Value to 死, as AddHitPoint does, turns IsAlive false, and any other value
            // turns it true.
            State = new ReactiveProperty<BattleConstBase.CharacterState>(baseClass.State);
            IsAlive = State.Select(x => x != BattleConstBase.CharacterState.死).ToReadOnlyReactiveProperty();
            IsShieldBreak = new ReactiveProperty<bool>(baseClass.IsShieldBreak);
            EffectedSkills = new List<AbstractSkillEffect>();
            // Revival defaults to the static ExecuteRevival; the delegate is a public field, so it
            // can be swapped per character, and it acts on the controller passed in rather than on
            // this instance.
            SkillReviveAction = ExecuteRevival;
        }

        /// <summary>
        /// Refreshes the skill DTO before export and returns the same object, so the cast counters
        /// in Skill are overwritten in place: FirstCastTurn takes the controller skill's current
        /// CastTurn value and CastTurn the master's value. A null Skill returns null without
        /// touching the controller.
        /// </summary>
        private BattleSkillMasterDto ConvertToBattleSkillMasterDto()
        {
            if (Skill == null) return null;

            Skill.FirstCastTurn = CharacterController.Skill.CastTurn.Value;
            Skill.CastTurn = CharacterController.Skill.SkillMaster.CastTurn;
            return Skill;
        }

        /// <summary>
        /// Builds a fresh BattleCharacterBase from current values, the reverse of the constructor;
        /// SecureInt values are read with Get, while the buff lists, effect dictionary and passive
        /// skills are assigned directly rather than rebuilt. TurnAddDamagePoint, IsDroppedGold,
        /// RevivalCount and CurrentAddHitPoint are not written, so a Character rebuilt from the
        /// result starts them at defaults.
        /// </summary>
        public BattleCharacterBase ConvertToShared()
        {
            // IsShieldBreak is read through CharacterController.Character rather than this
            // instance, and the burst motion's turn counters come from
            // CharacterController.BurstAttack, or 0 when the controller has no burst attack.
            return new BattleCharacterBase
            {
                Uid = Uid,
                CharacterId = CharacterId,
                BurstAttackId = BurstAttackId,
                UniqueId = UniqueId,
                Rarity = Rarity,
                DeckPosition = DeckPosition,
                ElementType = ElementType,
                HitPoint = HitPoint,
                MaxHitPoint = MaxHitPoint.Get(),
                Defense = Defense.Get(),
                AttackPower = AttackPower.Get(),
                WeaponType = WeaponType,
                Name = CharacterName,
                AbnormalState = AbnormalState,
                ShieldBreakRate = ShieldBreakRate,
                BaseShieldBreakRate = BaseShieldBreakRate,
                GoldDropRate = GoldDropRate,
                DropGold = DropGold,
                CharacterDropRate = CharacterDropRate,
                DroppedRareCharacterUserId = DroppedRareCharacterUserId,
                IsDroppedCharacter = IsDroppedCharacter,
                IsDroppedRareCharacter = IsDroppedRareCharacter,
                TreasureDropRate = TreasureDropRate,
                DroppedRareTreasureUserId = DroppedRareTreasureUserId,
                IsDroppedTreasure = IsDroppedTreasure,
                IsDroppedRareTreasure = IsDroppedRareTreasure,
                DroppedOverKillRareTreasureUserId = DroppedOverKillRareTreasureUserId,
                IsOverKillDroppedTreasure = IsOverKillDroppedTreasure,
                IsOverKillDroppedRareTreasure = IsOverKillDroppedRareTreasure,
                IsBoss = IsBoss,
                DeadCount = DeadCount,
                SkillExecutionCount = SkillExecutionCount,
                BurstAttackExecutionCount = BurstAttackExecutionCount,
                CriticalCount = CriticalCount,
                IsOverKilled = IsOverKilled,
                KilledType = KilledType,
                Skill = ConvertToBattleSkillMasterDto(),
                PassiveSkills = PassiveSkillMasters,
                AttackMotions = AttackMotions.Select(x => new AttackMotion(x)).Cast<AttackMotionBase>().ToArray(),
                BurstAttackMotion = BurstAttackMotion != null ? new BurstAttackMotion(BurstAttackMotion, CharacterController.BurstAttack != null ? CharacterController.BurstAttack.CastTurn.Value : 0, CharacterController.BurstAttack != null ? CharacterController.BurstAttack.BurstAttackMotion.CastTurn : 0) : null,
                BaseMaxHitPoint = BaseMaxHitPoint.Get(),
                State = State.Value,
                BaseAttackPower = BaseAttackPower.Get(),
                BaseDefense = BaseDefense.Get(),
                AttackPowerUpBuff = _attackPowerUpBuff,
                AttackPowerDownBuff = _attackPowerDownBuff,
                AttackPowerBuffEffects = _attackPowerBuffEffects,
                DefenseUpBuff = _defenseUpBuff,
                DefenseDownBuff = _defenseDownBuff,
                DefenseBuffEffects = _defenseBuffEffects,
                BurstAttackUpBuff = _burstAttackUpBuff,
                BurstAttackDownBuff = _burstAttackDownBuff,
                BurstAttackBuffEffects = _burstAttackBuffEffects,
                SkillAttackUpBuff = _skillAttackUpBuff,
                SkillAttackDownBuff = _skillAttackDownBuff,
                SkillAttackBuffEffects = _skillAttackBuffEffects,
                IsShieldBreak = CharacterController.Character.IsShieldBreak.Value,
                TotalAddDamagePoint = TotalAddDamagePoint,
                AbnormalStateEffects = AbnormalStateEffects ?? new Dictionary<BattleConstBase.CharacterAbnormalState, AbnormalStateStruct>(),
                AntiAbnormalState = AntiAbnormalState,
                HealAbnormalStateEffects = HealAbnormalStateEffects ?? new List<BattleConstBase.CharacterAbnormalState>()
            };
        }

        /// <summary>
        /// Carries only identity, deck position, counters, kill data, the flag set, the damage
        /// total and HP; buffs, drop data other than IsBoss, and skill data are left out.
        /// </summary>
        public BattleResultCharacter ConvertToResultCharacter()
        {
            return new BattleResultCharacter
            {
                Uid = Uid,
                IsBoss = IsBoss,
                DeadCount = DeadCount,
                DeckPosition = DeckPosition,
                SkillExecutionCount = SkillExecutionCount,
                BurstAttackExecutionCount = BurstAttackExecutionCount,
                CriticalCount = CriticalCount,
                IsOverKilled = IsOverKilled,
                KilledType = KilledType,
                AbnormalState = AbnormalState,
                TotalAddDamagePoint = TotalAddDamagePoint,
                UniqueId = UniqueId,
                CharacterId = CharacterId,
                HitPoint = HitPoint,
                MaxHitPoint = MaxHitPoint.Get()
            };
        }


        #region Observable

        /// <summary>
        /// Creates the subject lazily and returns it as an observable; every later HitPoint write,
        /// even one that leaves the value unchanged, is pushed to it.
        /// </summary>
        public IObservable<int> OnChangeHitPointAsObserverable() => _onChangeHitPoint ?? (_onChangeHitPoint = new Subject<int>());

        #endregion Observable

        #region Accessor

        /// <summary>
        /// HP設定
        /// </summary>
        public int HitPoint
        {
            get { return _hitPoint.Get(); }
            set
            {
                // Storing first and notifying second means a subscriber reading HitPoint inside
                // its callback sees the new value.
                _hitPoint.Set(value);
                OnChangeHitPoint(value);
            }
        }

        private void OnChangeHitPoint(int hitPoint)
        {
            if (_onChangeHitPoint != null)
                _onChangeHitPoint.OnNext(hitPoint);
        }

        #endregion Accessor

        /// <summary>
        /// ダメージの固定値
        /// </summary>
        public void IncrementTotalAddDamagePoint(int addDamagePoint)
        {
            // Both counters grow by the same amount, so negative input lowers them; the turn
            // counter has a public setter and can be cleared from outside, while the total only
            // changes here after construction.
            TurnAddDamagePoint += addDamagePoint;
            TotalAddDamagePoint += addDamagePoint;
        }

        /// <summary>
        /// シールド破壊率減少
        /// </summary>
        public virtual int DecrementShieldBreakRate(WeaponType weaponType, int currentHitCount, bool isCritical, DeckPosition attackPosition)
        {
            // Looks up the attacker by deck position through the BattleManager singleton; the
            // result is dereferenced at once, so the position must resolve to a controller.
            AbstractCharacterController attacker = SingletonMonoBehaviour<BattleManager>.Instance.GetAttackCharacterController(attackPosition);

            // A passive skill that asks for it takes over completely: its return value becomes
            // ShieldBreakRate, and the critical and item rules below are skipped.
            if (attacker.Character.PassiveSkill != null && attacker.Character.PassiveSkill.ShouldDecrementShieldBreakRate)
            {
                int currentShieldBreakRate = attacker.Character.PassiveSkill.DecrementShieldBreakRate(ShieldBreakRate, isCritical);
                ShieldBreakRate = currentShieldBreakRate;
                return ShieldBreakRate;
            }

            // A critical hit lowers the rate by one only while it is above zero, so this step
            // cannot drive it negative; for example 3 becomes 2 on a critical and stays 3
            // otherwise.
            if (ShieldBreakRate > 0)
            {
                if (isCritical)
                    ShieldBreakRate -= 1;
            }

            // Item weapons get a separate chance, only when currentHitCount is 1, to drop the rate
            // straight to 0 regardless of whether the hit was critical; other weapon types stop
            // after the critical step.
            switch (weaponType)
            {
                case WeaponType.Item:
                case WeaponType.AssignedItem:
                case WeaponType.SpecialItem:
                    // Random.Range with int arguments excludes the upper bound, so the roll is 0
                    // to 100 inclusive and the 30-or-less test passes on 31 of 101 values, about
                    // 30.7 percent.
                    if (currentHitCount == 1 && UnityEngine.Random.Range(0, 101) <= 30)
                        ShieldBreakRate = 0;
                    break;
                default:
                    break;
            }

            return ShieldBreakRate;
        }

        /// <summary>
        /// ShieldBreakRateの更新・リセット
        /// </summary>
        public void SetShieldBreakRate(int shieldBreakRate)
        {
            // Negative input is floored at 0, e.g. -5 stores 0 and 12 stores 12; no upper bound is
            // applied.
            ShieldBreakRate = shieldBreakRate >= 0 ? shieldBreakRate : 0;
        }

        public void ResetShieldBreakRate()
        {
            // Restores the rate fixed at construction, undoing both DecrementShieldBreakRate and
            // SetShieldBreakRate.
            ShieldBreakRate = BaseShieldBreakRate;
        }

        /// <summary>
        /// 攻撃力が低下するバフ
        /// </summary>
        /// <param name="effectTurn">効果発動ターン数</param>
        public void AddAttackPowerBuff(BattleConstBase.PlayerType executionPlayerType,
            int effectValue, int effectTurn, int executionEffectId, int triggerEffectId)
        {
            // effectValue is a whole percentage and its sign picks the branch: -30 gives -0.3 and
            // a down buff, 20 gives 0.2 and an up buff, and 0 falls through both branches,
            // changing nothing and logging nothing.
            double bonus = effectValue / 100.0;

            if (bonus < 0)
            {
                //攻撃力アップを発見したら削除
                if (_attackPowerBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃Up))
                {
                    // Only the first opposite entry is removed, the opposite modifier is left as
                    // it is, and the new value replaces rather than adds to the down modifier;
                    // with an up of 0.2 still set, a new -0.3 gives AttackPowerBuff 1 + 0.2 - 0.3
                    // = 0.9 until ResetBuff clears it.
                    var up = _attackPowerBuffEffects.First(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃Up);
                    _attackPowerBuffEffects.Remove(up);
                }

                _attackPowerDownBuff = bonus;
                // A list entry, and with it a place in the countdown of ExecuteBuffEffect, is
                // recorded only for a positive turn count; with 0 the modifier is set, but the
                // next ExecuteBuffEffect starts from ResetBuff and has no entry to rebuild it
                // from.
                if (effectTurn > 0)
                {
                    _attackPowerBuffEffects.Add(
                    new AbnormalStateStruct(BattleConstBase.CharacterAbnormalState.攻撃Down)
                    {
                        ExecutionPlayerType = executionPlayerType,
                        EffectTurn = effectTurn,
                        EffectValue = effectValue,
                        ExecutionEffectId = executionEffectId,
                        TriggerEffectId = triggerEffectId
                    });
                }
                // The battle log is optional; when it exists the state is logged for this
                // character, with the last argument telling whether it belongs to the player side.
                if (SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog != null)
                    SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃Down, CharacterName, PlayerType == BattleConstBase.PlayerType.Player);

                return;
            }
            else if (bonus > 0)
            {
                //攻撃力ダウンを発見したら削除
                if (_attackPowerBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃Down))
                {
                    var down = _attackPowerBuffEffects.First(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃Down);
                    _attackPowerBuffEffects.Remove(down);
                }

                // Mirror of the down branch: the first 攻撃Down entry is dropped and the up modifier
                // replaced; e.g. effectValue 25 sets AttackPowerBuff to 1.25 when no down modifier
                // is set.
                _attackPowerUpBuff = bonus;
                if (effectTurn > 0)
                {
                    _attackPowerBuffEffects.Add(
                    new AbnormalStateStruct(BattleConstBase.CharacterAbnormalState.攻撃Up)
                    {
                        ExecutionPlayerType = executionPlayerType,
                        EffectTurn = effectTurn,
                        EffectValue = effectValue,
                        ExecutionEffectId = executionEffectId,
                        TriggerEffectId = triggerEffectId
                    });
                }
                if (SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog != null)
                    SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃Up, CharacterName, PlayerType == BattleConstBase.PlayerType.Player);
                return;
            }
        }

        /// <summary>
        /// 防御力が低下するバフ
        /// </summary>
        /// <param name="effectTurn">効果発動ターン数</param>
        public void AddDefenseBuff(BattleConstBase.PlayerType executionPlayerType,
            int effectValue, int effectTurn, int executionEffectId, int triggerEffectId)
        {
            // Same rules as AddAttackPowerBuff on the defense list and modifiers: the sign of
            // effectValue picks 防御Up or 防御Down, 0 does nothing, an entry is kept only for
            // effectTurn above 0, and only the first opposite entry is removed. For example -40
            // sets the down modifier to -0.4, so DefenseBuff becomes 0.6 when no up modifier is
            // set.
            double bonus = effectValue / 100.0;

            if (bonus < 0)
            {
                //防御力アップを発見したら削除
                if (_defenseBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.防御Up))
                {
                    var up = _defenseBuffEffects.First(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.防御Up);
                    _defenseBuffEffects.Remove(up);
                }

                _defenseDownBuff = bonus;
                if (effectTurn > 0)
                {
                    _defenseBuffEffects.Add(
                    new AbnormalStateStruct(BattleConstBase.CharacterAbnormalState.防御Down)
                    {
                        ExecutionPlayerType = executionPlayerType,
                        EffectTurn = effectTurn,
                        EffectValue = effectValue,
                        ExecutionEffectId = executionEffectId,
                        TriggerEffectId = triggerEffectId
                    });
                }
                if (SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog != null)
                    SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAbnormalState(BattleConstBase.CharacterAbnormalState.防御Down, CharacterName, PlayerType == BattleConstBase.PlayerType.Player);
                return;
            }
            else if (bonus > 0)
            {
                //防御力ダウンを発見したら削除
                if (_defenseBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.防御Down))
                {
                    var down = _defenseBuffEffects.First(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.防御Down);
                    _defenseBuffEffects.Remove(down);
                }

                _defenseUpBuff = bonus;
                if (effectTurn > 0)
                {
                    _defenseBuffEffects.Add(
                    new AbnormalStateStruct(BattleConstBase.CharacterAbnormalState.防御Up)
                    {
                        ExecutionPlayerType = executionPlayerType,
                        EffectTurn = effectTurn,
                        EffectValue = effectValue,
                        ExecutionEffectId = executionEffectId,
                        TriggerEffectId = triggerEffectId
                    });
                }
                if (SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog != null)
                    SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAbnormalState(BattleConstBase.CharacterAbnormalState.防御Up, CharacterName, PlayerType == BattleConstBase.PlayerType.Player);
                return;
            }
        }

        /// <summary>
        /// バーストアタック攻撃力が低下するバフ
        /// </summary>
        /// <param name="effectTurn">効果発動ターン数</param>
        public void AddBurstAttackBuff(BattleConstBase.PlayerType executionPlayerType,
            int effectValue, int effectTurn, int executionEffectId, int triggerEffectId)
        {
            // Same pattern for the burst list, keyed by バーストダメージUp and バーストダメージDown; e.g.
            // effectValue 50 sets the up modifier to 0.5 and BurstAttackBuff to 1.5 when no down
            // modifier is set.
            double bonus = effectValue / 100.0;

            if (bonus < 0)
            {
                //攻撃力アップを発見したら削除
                if (_burstAttackBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.バーストダメージUp))
                {
                    var up = _burstAttackBuffEffects.First(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.バーストダメージUp);
                    _burstAttackBuffEffects.Remove(up);
                }

                _burstAttackDownBuff = bonus;
                if (effectTurn > 0)
                {
                    _burstAttackBuffEffects.Add(
                    new AbnormalStateStruct(BattleConstBase.CharacterAbnormalState.バーストダメージDown)
                    {
                        ExecutionPlayerType = executionPlayerType,
                        EffectTurn = effectTurn,
                        EffectValue = effectValue,
                        ExecutionEffectId = executionEffectId,
                        TriggerEffectId = triggerEffectId
                    });
                }
                if (SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog != null)
                    SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAbnormalState(BattleConstBase.CharacterAbnormalState.バーストダメージDown, CharacterName, PlayerType == BattleConstBase.PlayerType.Player);

                return;
            }
            else if (bonus > 0)
            {
                //攻撃力ダウンを発見したら削除
                if (_burstAttackBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.バーストダメージDown))
                {
                    var down = _burstAttackBuffEffects.First(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.バーストダメージDown);
                    _burstAttackBuffEffects.Remove(down);
                }

                _burstAttackUpBuff = bonus;
                if (effectTurn > 0)
                {
                    _burstAttackBuffEffects.Add(
                    new AbnormalStateStruct(BattleConstBase.CharacterAbnormalState.バーストダメージUp)
                    {
                        ExecutionPlayerType = executionPlayerType,
                        EffectTurn = effectTurn,
                        EffectValue = effectValue,
                        ExecutionEffectId = executionEffectId,
                        TriggerEffectId = triggerEffectId
                    });
                }
                if (SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog != null)
                    SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAbnormalState(BattleConstBase.CharacterAbnormalState.バーストダメージUp, CharacterName, PlayerType == BattleConstBase.PlayerType.Player);

                return;
            }
        }

        /// <summary>
        /// スキル攻撃力が低下するバフ
        /// </summary>
        /// <param name="effectTurn">効果発動ターン数</param>
        public void AddSkillAttackBuff(BattleConstBase.PlayerType executionPlayerType,
            int effectValue, int effectTurn, int executionEffectId, int triggerEffectId)
        {
            // Same pattern for the skill-attack list, keyed by 攻撃スキルUp and 攻撃スキルDown; e.g.
            // effectValue -15 sets the down modifier to -0.15 and SkillAttackBuff to 0.85 when no
            // up modifier is set.
            double bonus = effectValue / 100.0;

            if (bonus < 0)
            {
                //スキル攻撃力アップを発見したら削除
                if (_skillAttackBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃スキルUp))
                {
                    var up = _skillAttackBuffEffects.First(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃スキルUp);
                    _skillAttackBuffEffects.Remove(up);
                }

                _skillAttackDownBuff = bonus;
                if (effectTurn > 0)
                {
                    _skillAttackBuffEffects.Add(
                    new AbnormalStateStruct(BattleConstBase.CharacterAbnormalState.攻撃スキルDown)
                    {
                        ExecutionPlayerType = executionPlayerType,
                        EffectTurn = effectTurn,
                        EffectValue = effectValue,
                        ExecutionEffectId = executionEffectId,
                        TriggerEffectId = triggerEffectId
                    });
                }
                if (SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog != null)
                    SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキルDown, CharacterName, PlayerType == BattleConstBase.PlayerType.Player);

                return;
            }
            else if (bonus > 0)
            {
                //スキル攻撃力ダウンを発見したら削除
                if (_skillAttackBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃スキルDown))
                {
                    var down = _skillAttackBuffEffects.First(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃スキルDown);
                    _skillAttackBuffEffects.Remove(down);
                }

                _skillAttackUpBuff = bonus;
                if (effectTurn > 0)
                {
                    _skillAttackBuffEffects.Add(
                    new AbnormalStateStruct(BattleConstBase.CharacterAbnormalState.攻撃スキルUp)
                    {
                        ExecutionPlayerType = executionPlayerType,
                        EffectTurn = effectTurn,
                        EffectValue = effectValue,
                        ExecutionEffectId = executionEffectId,
                        TriggerEffectId = triggerEffectId

                    });
                }
                if (SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog != null)
                    SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキルUp, CharacterName, PlayerType == BattleConstBase.PlayerType.Player);

                return;
            }
        }

        //戦闘中に増減するステータスをリセットする
        public void ResetStatus()
        {
            // Copies each base value into its current counterpart; HP itself is neither changed
            // nor compared with the restored maximum.
            AttackPower.Set(BaseAttackPower.Get());
            Defense.Set(BaseDefense.Get());
            MaxHitPoint.Set(BaseMaxHitPoint.Get());
        }

        /// <summary>
        /// バフを全てリセットする
        /// </summary>
        public void ResetBuff()
        {
            // Zeroes the eight modifiers so every multiplier reads 1.0, but leaves the buff lists
            // intact; ExecuteBuffEffect relies on that, calling this first and then rebuilding the
            // modifiers from the lists.
            _attackPowerUpBuff = 0;
            _attackPowerDownBuff = 0;
            _defenseUpBuff = 0;
            _defenseDownBuff = 0;
            _burstAttackUpBuff = 0;
            _burstAttackDownBuff = 0;
            _skillAttackUpBuff = 0;
            _skillAttackDownBuff = 0;
        }

        /// <summary>
        ///初期化
        /// </summary>
        public void InitializeBuff()
        {
            // Full buff wipe: modifiers to zero and all four lists emptied, so the next
            // ExecuteBuffEffect has nothing to rebuild. The effect dictionary and flag bits are
            // not touched.
            ResetBuff();
            _attackPowerBuffEffects.Clear();
            _defenseBuffEffects.Clear();
            _burstAttackBuffEffects.Clear();
            _skillAttackBuffEffects.Clear();
        }

        /// <summary>
        /// Buff kinds are answered from their lists, so a modifier set with zero turns and no entry
        /// reads as absent here while GetAbnormalStates still reports it; every other state is a
        /// flag test.
        /// </summary>
        public bool HasAbnormalState(BattleConstBase.CharacterAbnormalState abnormalState)
        {
            switch (abnormalState)
            {
                case BattleConstBase.CharacterAbnormalState.攻撃Up:
                    return _attackPowerBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃Up);
                case BattleConstBase.CharacterAbnormalState.攻撃Down:
                    return _attackPowerBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃Down);
                case BattleConstBase.CharacterAbnormalState.防御Up:
                    return _defenseBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.防御Up);
                case BattleConstBase.CharacterAbnormalState.防御Down:
                    return _defenseBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.防御Down);
                case BattleConstBase.CharacterAbnormalState.バーストダメージUp:
                    return _burstAttackBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.バーストダメージUp);
                case BattleConstBase.CharacterAbnormalState.バーストダメージDown:
                    return _burstAttackBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.バーストダメージDown);
                case BattleConstBase.CharacterAbnormalState.攻撃スキルUp:
                    return _skillAttackBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃スキルUp);
                case BattleConstBase.CharacterAbnormalState.攻撃スキルDown:
                    return _skillAttackBuffEffects.Any(x => x.AbnormalState == BattleConstBase.CharacterAbnormalState.攻撃スキルDown);
                default:
                    // Every bit of the query must be set, so a combined query matches only when
                    // each part is active.
                    return (AbnormalState & abnormalState) == abnormalState;
            }
        }

        /// <summary>
        /// Clears everything GetAbnormalStates reports, with isBuffReset true so buff modifiers and
        /// their list entries go too, and isExpired true so nothing is recorded as cured; the flag
        /// set is then forced to 通常 and the cure record emptied. Removing 毒, 麻痺, 沈黙 or バースト封印
        /// reaches the UI and CharacterController, so the controller must be set.
        /// </summary>
        public void InitializeAbnormalState()
        {
            BattleConstBase.CharacterAbnormalState[] abnormalStates = GetAbnormalStates();
            abnormalStates.ForEach(x => RemoveAbnormalState(x, true, true));
            AbnormalState = BattleConstBase.CharacterAbnormalState.通常;
            HealAbnormalStateEffects.Clear();
        }

        /// <summary>
        /// Cures a fixed set: 毒, 麻痺, 沈黙, スキル封印, バースト封印 and the 攻撃Down, 防御Down and バーストダメージDown
        /// buffs. isBuffReset true clears those down modifiers and every matching list entry, and
        /// isExpired false records each of the eight in HealAbnormalStateEffects even if it was not
        /// active.
        /// </summary>
        public void HealAbnormalState()
        {
            RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.毒, true, false);
            RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺, true, false);
            RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃Down, true, false);
            RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.防御Down, true, false);
            RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.バーストダメージDown, true, false);
            RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.沈黙, true, false);
            RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.スキル封印, true, false);
            RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.バースト封印, true, false);
        }

        /// <summary>
        /// 異常状態を付与する
        /// </summary>
        public void AddAbnormalState(BattleConstBase.CharacterAbnormalState abnormalState, BattleConstBase.PlayerType executionPlayerType,
                                        int effectTurn, int effectValue, int executionEffectId, int triggerEffectId)
        {
            // Reapplying a state withdraws it from the cure record first, before any resistance
            // check, so even a resisted 毒 or a buff kind that returns early is taken off that
            // list.
            if (HealAbnormalStateEffects.Contains(abnormalState))
            {
                HealAbnormalStateEffects.Remove(abnormalState);
            }

            // States fall into four groups with different entry rules; a state not named in any
            // case skips straight to the logging below without setting a bit or an entry.
            switch (abnormalState)
            {
                case BattleConstBase.CharacterAbnormalState.毒:
                case BattleConstBase.CharacterAbnormalState.麻痺:
                    // A resisted 毒 or 麻痺 returns before logging and before any effect is spawned.
                    // Otherwise the bit is set even for zero turns, but an entry, and with it a
                    // countdown, is recorded only for a positive turn count, replacing any earlier
                    // entry.
                    if (HasAntiAbnormalState(abnormalState))
                        return;
                    
                    AbnormalState |= abnormalState;
                    if (effectTurn > 0)
                    {
                        AbnormalStateEffects.Remove(abnormalState);
                        AbnormalStateEffects.Add(abnormalState, new AbnormalStateStruct(abnormalState)
                        {
                            ExecutionPlayerType = executionPlayerType,
                            EffectTurn = effectTurn,
                            EffectValue = effectValue,
                            ExecutionEffectId = executionEffectId,
                            TriggerEffectId = triggerEffectId
                        });
                    }
                    break;
                case BattleConstBase.CharacterAbnormalState.クリティカルUp:
                case BattleConstBase.CharacterAbnormalState.絶対防御:
                case BattleConstBase.CharacterAbnormalState.反射:
                case BattleConstBase.CharacterAbnormalState.注目:
                case BattleConstBase.CharacterAbnormalState.ステルス:
                case BattleConstBase.CharacterAbnormalState.バーストダメージ吸収:
                case BattleConstBase.CharacterAbnormalState.攻撃スキル反射:
                case BattleConstBase.CharacterAbnormalState.攻撃スキル吸収:
                case BattleConstBase.CharacterAbnormalState.バーストダメージ反射:
                case BattleConstBase.CharacterAbnormalState.属性バリア:
                    // The bit is set for any turn count, including negative ones, which record no
                    // entry.
                    AbnormalState |= abnormalState;
                    // Zero turns still creates an entry here, unlike Plague and Pray. 注目 and
                    // ステルス replace each other's entry, but the other's flag bit
                    // stays set.
                    if (effectTurn >= 0)
                    {
                        //新しい効果に上書き
                        AbnormalStateEffects.Remove(abnormalState);
                        if (abnormalState == BattleConstBase.CharacterAbnormalState.注目)
                            AbnormalStateEffects.Remove(BattleConstBase.CharacterAbnormalState.ステルス);
                        else if (abnormalState == BattleConstBase.CharacterAbnormalState.ステルス)
                            AbnormalStateEffects.Remove(BattleConstBase.CharacterAbnormalState.注目);
                        AbnormalStateEffects.Add(abnormalState, new AbnormalStateStruct(abnormalState)
                        {
                            ExecutionPlayerType = executionPlayerType,
                            EffectTurn = effectTurn,
                            EffectValue = effectValue,
                            ExecutionEffectId = executionEffectId,
                            TriggerEffectId = triggerEffectId
                        });
                    }
                    break;
                // These always set the bit and replace the entry whatever the turn count, so 0 or
                // a negative value still creates an entry; DecrementAbnormalStateEffect removes
                // such an entry the first time its owner's side is counted down.
                case BattleConstBase.CharacterAbnormalState.毎ターン回復:
                case BattleConstBase.CharacterAbnormalState.沈黙:
                case BattleConstBase.CharacterAbnormalState.スキル封印:
                case BattleConstBase.CharacterAbnormalState.復活:
                case BattleConstBase.CharacterAbnormalState.バースト封印:
                    AbnormalState |= abnormalState;
                    AbnormalStateEffects.Remove(abnormalState);
                    AbnormalStateEffects.Add(abnormalState, new AbnormalStateStruct(abnormalState)
                    {
                        ExecutionPlayerType = executionPlayerType,
                        EffectTurn = effectTurn,
                        EffectValue = effectValue,
                        ExecutionEffectId = executionEffectId,
                        TriggerEffectId = triggerEffectId
                    });
                    break;
                // Buff kinds return without touching the flags, the dictionary or the log; they
                // are applied only through the Add...Buff methods, which keep their own lists and
                // log themselves.
                case BattleConstBase.CharacterAbnormalState.攻撃Up:
                case BattleConstBase.CharacterAbnormalState.攻撃Down:
                case BattleConstBase.CharacterAbnormalState.防御Up:
                case BattleConstBase.CharacterAbnormalState.防御Down:
                case BattleConstBase.CharacterAbnormalState.バーストダメージUp:
                case BattleConstBase.CharacterAbnormalState.バーストダメージDown:
                case BattleConstBase.CharacterAbnormalState.攻撃スキルUp:
                case BattleConstBase.CharacterAbnormalState.攻撃スキルDown:
                    return;
            }

            // Reached by the first three groups and by unnamed states; each such call logs the
            // state, even when an existing entry was simply replaced.
            if (SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog != null)
                SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogAbnormalState(abnormalState, CharacterName, PlayerType == BattleConstBase.PlayerType.Player);

            if (abnormalState == BattleConstBase.CharacterAbnormalState.毒 ||
                abnormalState == BattleConstBase.CharacterAbnormalState.麻痺)
            {
                // The visual effect for 毒 and 麻痺 is spawned only when a controller is bound and an
                // entry was recorded, so a zero-turn application shows no effect.
                if (CharacterController && AbnormalStateEffects.ContainsKey(abnormalState))
                {
                    CharacterController.CharacterMotion.SpawnAbnormalEffect(abnormalState);
                }
            }

            // Enemy-side states stop here, so only player-side characters update the UI, and only
            // for 毒, 麻痺, 沈黙 and バースト封印, the same four that RemoveAbnormalState switches off in the
            // UI.
            if (PlayerType == BattleConstBase.PlayerType.Enemy)
                return;

            if (abnormalState == BattleConstBase.CharacterAbnormalState.毒 ||
                abnormalState == BattleConstBase.CharacterAbnormalState.麻痺 ||
                abnormalState == BattleConstBase.CharacterAbnormalState.沈黙 ||
                abnormalState == BattleConstBase.CharacterAbnormalState.バースト封印)
            {
                SingletonMonoBehaviour<UIRootManager>.Instance.OnAbnormalState(DeckPosition, abnormalState, true);
            }
        }

        /// <summary>
        /// 異常状態を解除する
        /// </summary>
        public void RemoveAbnormalState(BattleConstBase.CharacterAbnormalState abnormalState, bool isBuffReset, bool isExpired)
        {
            // Clearing the bit and the entry happens for every state whether or not it was active,
            // so removing an absent state changes only the cure record and still triggers the UI
            // calls below.
            AbnormalState &= ~abnormalState;
            AbnormalStateEffects.Remove(abnormalState);
            // isExpired separates a cure from a timeout: only a cure is recorded, and only once
            // per state.
            if (!isExpired)
            {
                if (!HealAbnormalStateEffects.Contains(abnormalState))
                {
                    HealAbnormalStateEffects.Add(abnormalState);
                }
            }

            // The four UI states are switched off in the UI and have their effect deleted through
            // CharacterController, which must therefore be set. Buff kinds reset their modifier
            // and drop list entries only when isBuffReset is true; with false, as
            // ExecuteBuffEffect and DecrementAbnormalStateEffect pass, the lists and modifiers
            // survive.
            switch (abnormalState)
            {
                case BattleConstBase.CharacterAbnormalState.毒:
                case BattleConstBase.CharacterAbnormalState.麻痺:
                case BattleConstBase.CharacterAbnormalState.沈黙:
                case BattleConstBase.CharacterAbnormalState.バースト封印:
                    SingletonMonoBehaviour<UIRootManager>.Instance.OnAbnormalState(DeckPosition, abnormalState, false);
                    CharacterController.CharacterMotion.DeleteAbnormalEffect(abnormalState);
                    break;
                case BattleConstBase.CharacterAbnormalState.攻撃Up:
                case BattleConstBase.CharacterAbnormalState.攻撃Down:
                    if (!isBuffReset) break;

                    if (abnormalState == BattleConstBase.CharacterAbnormalState.攻撃Up)
                        _attackPowerUpBuff = 0;
                    else
                        _attackPowerDownBuff = 0;

                    // RemoveAll drops every entry of this kind from both sides, unlike
                    // ExecuteBuffEffect, which expires only entries owned by the side passed to
                    // it.
                    _attackPowerBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState);
                    break;
                case BattleConstBase.CharacterAbnormalState.防御Up:
                case BattleConstBase.CharacterAbnormalState.防御Down:
                    if (!isBuffReset) break;

                    if (abnormalState == BattleConstBase.CharacterAbnormalState.防御Up)
                        _defenseUpBuff = 0;
                    else
                        _defenseDownBuff = 0;

                    _defenseBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState);

                    break;
                case BattleConstBase.CharacterAbnormalState.バーストダメージUp:
                case BattleConstBase.CharacterAbnormalState.バーストダメージDown:
                    if (!isBuffReset) break;

                    if (abnormalState == BattleConstBase.CharacterAbnormalState.バーストダメージUp)
                        _burstAttackUpBuff = 0;
                    else
                        _burstAttackDownBuff = 0;

                    _burstAttackBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState);
                    break;
                case BattleConstBase.CharacterAbnormalState.攻撃スキルUp:
                case BattleConstBase.CharacterAbnormalState.攻撃スキルDown:
                    if (!isBuffReset) break;

                    if (abnormalState == BattleConstBase.CharacterAbnormalState.攻撃スキルUp)
                        _skillAttackUpBuff = 0;
                    else
                        _skillAttackDownBuff = 0;

                    _skillAttackBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState);
                    break;
            }
        }

        /// <summary>
        /// Counts down one dictionary entry, but only when the entry was applied by turnSide, so an
        /// effect cast by the enemy ticks on the enemy side's call and one cast by the player on
        /// the player side's call. Missing entries are ignored.
        /// </summary>
        public void DecrementAbnormalStateEffect(BattleConstBase.CharacterAbnormalState abnormalState, BattleConstBase.PlayerType turnSide)
        {
            if (!AbnormalStateEffects.ContainsKey(abnormalState)) return;

            var abnormalStateStruct = AbnormalStateEffects[abnormalState];
            if (AbnormalStateEffects[abnormalState].ExecutionPlayerType != turnSide) return;
            // An entry at 1 or less expires now and is not recorded as cured; e.g. EffectTurn 1 is
            // removed, while 3 becomes 2.
            if (AbnormalStateEffects[abnormalState].EffectTurn - 1 <= 0)
            {
                RemoveAbnormalState(abnormalState, false, true);
            }
            else
            {
                // AbnormalStateStruct is a value type, as its use with Nullable shows, so the
                // decrement is made on a copy and written back into the dictionary; without the
                // write-back the count would never change.
                abnormalStateStruct = AbnormalStateEffects[abnormalState];
                abnormalStateStruct.EffectTurn -= 1;
                AbnormalStateEffects[abnormalState] = abnormalStateStruct;
            }
        }

        /// <summary>
        /// Applies the single-state countdown to each listed state in array order; an empty array
        /// does nothing.
        /// </summary>
        public void DecrementAbnormalStateEffect(BattleConstBase.CharacterAbnormalState[] abnormalStates, BattleConstBase.PlayerType turnSide)
        {
            for (int i = 0; i < abnormalStates.Length; i++)
            {
                DecrementAbnormalStateEffect(abnormalStates[i], turnSide);
            }
        }

        /// <summary>
        /// Returns a copy of the entry, or null when none exists; changes to the copy do not reach
        /// the dictionary.
        /// </summary>
        public AbnormalStateStruct? GetAbnormalState(BattleConstBase.CharacterAbnormalState abnormalState)
        {
            return AbnormalStateEffects.ContainsKey(abnormalState) ? AbnormalStateEffects[abnormalState] : (AbnormalStateStruct?)null;
        }

        /// <summary>
        /// Lists the active states: each enum value other than 通常 whose bits are all set in the
        /// flag set, followed by one buff kind per family chosen by comparing its multiplier with
        /// 1.0.
        /// </summary>
        public BattleConstBase.CharacterAbnormalState[] GetAbnormalStates()
        {
            var states = Enum.GetValues(AbnormalState.GetType())
                            .Cast<BattleConstBase.CharacterAbnormalState>()
                            .Where(state => state != BattleConstBase.CharacterAbnormalState.通常 &&
                                            (this.AbnormalState & state) == state)
                            .ToList();

            // Buff kinds come from the modifiers, not the lists: AttackPowerBuff 1.2 adds 攻撃Up,
            // 0.7 adds 攻撃Down, and an up of 0.25 with a down of -0.25 sums to exactly 1.0 and adds
            // neither. At most one direction per family is reported.
            if (this.AttackPowerBuff > 1)
                states.Add(BattleConstBase.CharacterAbnormalState.攻撃Up);
            else if (this.AttackPowerBuff < 1)
                states.Add(BattleConstBase.CharacterAbnormalState.攻撃Down);

            if (this.DefenseBuff > 1)
                states.Add(BattleConstBase.CharacterAbnormalState.防御Up);
            else if (this.DefenseBuff < 1)
                states.Add(BattleConstBase.CharacterAbnormalState.防御Down);

            if (this.SkillAttackBuff > 1)
                states.Add(BattleConstBase.CharacterAbnormalState.攻撃スキルUp);
            else if (this.SkillAttackBuff < 1)
                states.Add(BattleConstBase.CharacterAbnormalState.攻撃スキルDown);

            if (this.BurstAttackBuff > 1)
                states.Add(BattleConstBase.CharacterAbnormalState.バーストダメージUp);
            else if (this.BurstAttackBuff < 1)
                states.Add(BattleConstBase.CharacterAbnormalState.バーストダメージDown);

            return states.ToArray();
        }

        /// <summary>
        ///バフ実行
        /// </summary>
        public void ExecuteBuffEffect(BattleConstBase.PlayerType turnSide)
        {
            // Rebuild for one side: all modifiers are zeroed, then each of the eight buff kinds in
            // turn has its flag bit and dictionary entry cleared, its entries owned by turnSide
            // counted down by one and removed at 0 or below, and its modifier re-set from the
            // surviving entries. Entries owned by the other side keep their count but still
            // rebuild the modifier, so a buff lasts until its own side's pass expires it.
            ResetBuff();

            // 攻撃力アップ
            {
                BattleConstBase.CharacterAbnormalState abnormalState = BattleConstBase.CharacterAbnormalState.攻撃Up;
                // isBuffReset false keeps the list and modifier code in RemoveAbnormalState idle
                // and isExpired true leaves the cure record alone, so this only clears any flag
                // bit or dictionary entry for the buff kind.
                RemoveAbnormalState(abnormalState, false, true);

                if (_attackPowerBuffEffects.Any(x => x.AbnormalState == abnormalState))
                {
                    // The list is rebuilt rather than edited in place because its elements are
                    // structs; only this kind's entries owned by turnSide lose a turn, e.g. an
                    // 攻撃Up from the player with EffectTurn 2 becomes 1 on the player's pass and is
                    // removed on the next one.
                    _attackPowerBuffEffects = _attackPowerBuffEffects.Select(x => new AbnormalStateStruct
                    {
                        AbnormalState = x.AbnormalState,
                        ExecutionPlayerType = x.ExecutionPlayerType,
                        EffectTurn = (x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide) ? x.EffectTurn - 1 : x.EffectTurn,
                        EffectValue = x.EffectValue,
                        ExecutionEffectId = x.ExecutionEffectId,
                        TriggerEffectId = x.TriggerEffectId
                    }).ToList();

                    _attackPowerBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide && x.EffectTurn <= 0);

                    // The survivors are copied to an array first because AddAttackPowerBuff
                    // changes _attackPowerBuffEffects while the loop runs.
                    var effect = _attackPowerBuffEffects.Where(x => x.AbnormalState == abnormalState).ToArray();
                    // Re-adding through AddAttackPowerBuff rebuilds the modifier and logs the buff;
                    // the list is then put back, so no survivor is doubled and no opposite entry is
                    // removed.
                    var buffEffects = _attackPowerBuffEffects.ToList();
                    // AddAttackPowerBuff assigns rather than sums, so with several surviving
                    // entries of one kind the last in list order sets the modifier; e.g. entries
                    // of 10 and 30 leave the up modifier at 0.3.
                    for (int i = 0; i < effect.Length; i++)
                    {
                        AddAttackPowerBuff(effect[i].ExecutionPlayerType, effect[i].EffectValue,
                                                effect[i].EffectTurn, effect[i].ExecutionEffectId, effect[i].TriggerEffectId);
                    }
                    _attackPowerBuffEffects = buffEffects;
                }
            }

            //攻撃力ダウン
            {
                // Same steps for 攻撃Down; the up and down modifiers of the attack family are each
                // rebuilt from their own entries and then summed by AttackPowerBuff.
                BattleConstBase.CharacterAbnormalState abnormalState = BattleConstBase.CharacterAbnormalState.攻撃Down;
                RemoveAbnormalState(abnormalState, false, true);

                if (_attackPowerBuffEffects.Any(x => x.AbnormalState == abnormalState))
                {
                    _attackPowerBuffEffects = _attackPowerBuffEffects.Select(x => new AbnormalStateStruct
                    {
                        AbnormalState = x.AbnormalState,
                        ExecutionPlayerType = x.ExecutionPlayerType,
                        EffectTurn = (x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide) ? x.EffectTurn - 1 : x.EffectTurn,
                        EffectValue = x.EffectValue,
                        ExecutionEffectId = x.ExecutionEffectId,
                        TriggerEffectId = x.TriggerEffectId
                    }).ToList();

                    _attackPowerBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide && x.EffectTurn <= 0);

                    var effect = _attackPowerBuffEffects.Where(x => x.AbnormalState == abnormalState).ToArray();

                    var buffEffects = _attackPowerBuffEffects.ToList();
                    for (int i = 0; i < effect.Length; i++)
                    {
                        AddAttackPowerBuff(effect[i].ExecutionPlayerType, effect[i].EffectValue,
                                                effect[i].EffectTurn, effect[i].ExecutionEffectId, effect[i].TriggerEffectId);
                    }
                    _attackPowerBuffEffects = buffEffects;
                }
            }

            // 防御力アップ
            {
                // The defense, burst and skill families repeat the same two blocks against their
                // own lists and Add...Buff methods, up before down.
                BattleConstBase.CharacterAbnormalState abnormalState = BattleConstBase.CharacterAbnormalState.防御Up;
                RemoveAbnormalState(abnormalState, false, true);

                if (_defenseBuffEffects.Any(x => x.AbnormalState == abnormalState))
                {
                    _defenseBuffEffects = _defenseBuffEffects.Select(x => new AbnormalStateStruct
                    {
                        AbnormalState = x.AbnormalState,
                        ExecutionPlayerType = x.ExecutionPlayerType,
                        EffectTurn = (x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide) ? x.EffectTurn - 1 : x.EffectTurn,
                        EffectValue = x.EffectValue,
                        ExecutionEffectId = x.ExecutionEffectId,
                        TriggerEffectId = x.TriggerEffectId
                    }).ToList();

                    _defenseBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide && x.EffectTurn <= 0);

                    var effect = _defenseBuffEffects.Where(x => x.AbnormalState == abnormalState).ToArray();
                    var buffEffects = _defenseBuffEffects.ToList();
                    for (int i = 0; i < effect.Length; i++)
                    {
                        AddDefenseBuff(effect[i].ExecutionPlayerType, effect[i].EffectValue,
                                            effect[i].EffectTurn, effect[i].ExecutionEffectId, effect[i].TriggerEffectId);
                    }
                    _defenseBuffEffects = buffEffects;
                }
            }

            // 防御力ダウン
            {
                BattleConstBase.CharacterAbnormalState abnormalState = BattleConstBase.CharacterAbnormalState.防御Down;
                RemoveAbnormalState(abnormalState, false, true);

                if (_defenseBuffEffects.Any(x => x.AbnormalState == abnormalState))
                {
                    _defenseBuffEffects = _defenseBuffEffects.Select(x => new AbnormalStateStruct
                    {
                        AbnormalState = x.AbnormalState,
                        ExecutionPlayerType = x.ExecutionPlayerType,
                        EffectTurn = (x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide) ? x.EffectTurn - 1 : x.EffectTurn,
                        EffectValue = x.EffectValue,
                        ExecutionEffectId = x.ExecutionEffectId,
                        TriggerEffectId = x.TriggerEffectId
                    }).ToList();

                    _defenseBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide && x.EffectTurn <= 0);

                    var effect = _defenseBuffEffects.Where(x => x.AbnormalState == abnormalState).ToArray();
                    var buffEffects = _defenseBuffEffects.ToList();
                    for (int i = 0; i < effect.Length; i++)
                    {
                        AddDefenseBuff(effect[i].ExecutionPlayerType, effect[i].EffectValue,
                                            effect[i].EffectTurn, effect[i].ExecutionEffectId, effect[i].TriggerEffectId);
                    }
                    _defenseBuffEffects = buffEffects;
                }
            }

            // バーストアタック攻撃力アップ
            {
                BattleConstBase.CharacterAbnormalState abnormalState = BattleConstBase.CharacterAbnormalState.バーストダメージUp;
                RemoveAbnormalState(abnormalState, false, true);

                if (_burstAttackBuffEffects.Any(x => x.AbnormalState == abnormalState))
                {
                    _burstAttackBuffEffects = _burstAttackBuffEffects.Select(x => new AbnormalStateStruct
                    {
                        AbnormalState = x.AbnormalState,
                        ExecutionPlayerType = x.ExecutionPlayerType,
                        EffectTurn = (x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide) ? x.EffectTurn - 1 : x.EffectTurn,
                        EffectValue = x.EffectValue,
                        ExecutionEffectId = x.ExecutionEffectId,
                        TriggerEffectId = x.TriggerEffectId
                    }).ToList();

                    _burstAttackBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide && x.EffectTurn <= 0);

                    var effect = _burstAttackBuffEffects.Where(x => x.AbnormalState == abnormalState).ToArray();
                    var buffEffects = _burstAttackBuffEffects.ToList();
                    for (int i = 0; i < effect.Length; i++)
                    {
                        AddBurstAttackBuff(effect[i].ExecutionPlayerType, effect[i].EffectValue,
                                            effect[i].EffectTurn, effect[i].ExecutionEffectId, effect[i].TriggerEffectId);
                    }
                    _burstAttackBuffEffects = buffEffects;
                }
            }

            // バーストアタック攻撃力ダウン
            {
                BattleConstBase.CharacterAbnormalState abnormalState = BattleConstBase.CharacterAbnormalState.バーストダメージDown;
                RemoveAbnormalState(abnormalState, false, true);

                if (_burstAttackBuffEffects.Any(x => x.AbnormalState == abnormalState))
                {
                    _burstAttackBuffEffects = _burstAttackBuffEffects.Select(x => new AbnormalStateStruct
                    {
                        AbnormalState = x.AbnormalState,
                        ExecutionPlayerType = x.ExecutionPlayerType,
                        EffectTurn = (x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide) ? x.EffectTurn - 1 : x.EffectTurn,
                        EffectValue = x.EffectValue,
                        ExecutionEffectId = x.ExecutionEffectId,
                        TriggerEffectId = x.TriggerEffectId
                    }).ToList();

                    _burstAttackBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide && x.EffectTurn <= 0);

                    var effect = _burstAttackBuffEffects.Where(x => x.AbnormalState == abnormalState).ToArray();
                    var buffEffects = _burstAttackBuffEffects.ToList();
                    for (int i = 0; i < effect.Length; i++)
                    {
                        AddBurstAttackBuff(effect[i].ExecutionPlayerType, effect[i].EffectValue,
                                            effect[i].EffectTurn, effect[i].ExecutionEffectId, effect[i].TriggerEffectId);
                    }
                    _burstAttackBuffEffects = buffEffects;
                }
            }

            // スキル攻撃力アップ
            {
                BattleConstBase.CharacterAbnormalState abnormalState = BattleConstBase.CharacterAbnormalState.攻撃スキルUp;
                RemoveAbnormalState(abnormalState, false, true);

                if (_skillAttackBuffEffects.Any(x => x.AbnormalState == abnormalState))
                {
                    _skillAttackBuffEffects = _skillAttackBuffEffects.Select(x => new AbnormalStateStruct
                    {
                        AbnormalState = x.AbnormalState,
                        ExecutionPlayerType = x.ExecutionPlayerType,
                        EffectTurn = (x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide) ? x.EffectTurn - 1 : x.EffectTurn,
                        EffectValue = x.EffectValue,
                        ExecutionEffectId = x.ExecutionEffectId,
                        TriggerEffectId = x.TriggerEffectId
                    }).ToList();

                    _skillAttackBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide && x.EffectTurn <= 0);

                    var effect = _skillAttackBuffEffects.Where(x => x.AbnormalState == abnormalState).ToArray();
                    var buffEffects = _skillAttackBuffEffects.ToList();
                    for (int i = 0; i < effect.Length; i++)
                    {
                        AddSkillAttackBuff(effect[i].ExecutionPlayerType, effect[i].EffectValue,
                                            effect[i].EffectTurn, effect[i].ExecutionEffectId, effect[i].TriggerEffectId);
                    }
                    _skillAttackBuffEffects = buffEffects;
                }
            }

            // スキル攻撃力ダウン
            {
                BattleConstBase.CharacterAbnormalState abnormalState = BattleConstBase.CharacterAbnormalState.攻撃スキルDown;
                RemoveAbnormalState(abnormalState, false, true);

                if (_skillAttackBuffEffects.Any(x => x.AbnormalState == abnormalState))
                {
                    _skillAttackBuffEffects = _skillAttackBuffEffects.Select(x => new AbnormalStateStruct
                    {
                        AbnormalState = x.AbnormalState,
                        ExecutionPlayerType = x.ExecutionPlayerType,
                        EffectTurn = (x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide) ? x.EffectTurn - 1 : x.EffectTurn,
                        EffectValue = x.EffectValue,
                        ExecutionEffectId = x.ExecutionEffectId,
                        TriggerEffectId = x.TriggerEffectId
                    }).ToList();

                    _skillAttackBuffEffects.RemoveAll(x => x.AbnormalState == abnormalState && x.ExecutionPlayerType == turnSide && x.EffectTurn <= 0);

                    var effect = _skillAttackBuffEffects.Where(x => x.AbnormalState == abnormalState).ToArray();
                    var buffEffects = _skillAttackBuffEffects.ToList();
                    for (int i = 0; i < effect.Length; i++)
                    {
                        AddSkillAttackBuff(effect[i].ExecutionPlayerType, effect[i].EffectValue,
                                            effect[i].EffectTurn, effect[i].ExecutionEffectId, effect[i].TriggerEffectId);
                    }
                    _skillAttackBuffEffects = buffEffects;
                }
            }
        }

        /// <summary>
        /// ORs bits into the resistance set; nothing in this class clears them.
        /// </summary>
        public void AddAntiAbnormalState(BattleConstBase.CharacterAbnormalState abnormalState)
        {
            AntiAbnormalState |= abnormalState;
        }

        public bool HasAntiAbnormalState(BattleConstBase.CharacterAbnormalState abnormalState)
        {
            // True only when every bit of the query is present, so resisting 毒 alone does not
            // satisfy a query combining 毒 and 麻痺.
            return (AntiAbnormalState & abnormalState) == abnormalState;
        }

        /// <summary>
        /// 体力完全回復
        /// </summary>
        private static void ExecuteRevival(AbstractCharacterController characterController)
        {
            // Runs only when the character passed in holds a 復活 entry, not merely the flag; the
            // heal is MaxHitPoint * EffectValue / 100 in integer math, e.g. max 1000 and 50 gives
            // 500, and AddHitPoint clamps it to the maximum. Only HP changes here, not State, and
            // the entry is removed as expired so it does not enter the cure record.
            AbnormalStateStruct? state = characterController.Character.GetAbnormalState(BattleConstBase.CharacterAbnormalState.復活);
            if (state != null)
            {
                bool battleResult;
                characterController.Character.AddHitPoint(characterController.Character.MaxHitPoint.Get() * state.Value.EffectValue / 100, out battleResult);
                characterController.OnRevive(); //蘇生モーション
                //異常状態を解除 
                characterController.Character.RemoveAbnormalState(BattleConstBase.CharacterAbnormalState.復活, false, true);
            }
        }

        /// <summary>
        /// 直接攻撃無効
        /// </summary>
        private AttackResultDto CalculatePerfectDefense(AttackResultDto attackResult, AbstractCharacterController target)
        {
            // Cancels the hit outright: no damage, no critical or overkill, and ShieldBreakRate
            // set to 100. IsGuardShield is cleared only while the target still has HP; for a
            // target already at 0 it keeps whatever the result held.
            attackResult.EffectPoint = 0;
            attackResult.ShieldBreakRate = 100;
            attackResult.IsShieldBreak = false;
            attackResult.IsOverKill = false;
            attackResult.IsCritical = false;

            if (target.Character.HitPoint > 0)
                attackResult.IsGuardShield = false;

            return attackResult;
        }

        public AttackResultDto ExecutePerfectDefense(AttackResultDto attackResult, AbstractCharacterController target)
        {
            // The attacker is found from the result's DeckPosition; one whose passive skill
            // reports ShouldInvalidWall gets the result back unchanged.
            AbstractCharacterController attacker = SingletonMonoBehaviour<BattleManager>.Instance.GetAttackCharacterController(attackResult.DeckPosition);
            if (attacker != null &&
                attacker.Character.PassiveSkill != null &&
                attacker.Character.PassiveSkill.ShouldInvalidWall)
            {
                return attackResult;
            }

            // The target's 絶対防御 entry, not its flag, decides; without an entry the hit passes
            // through unchanged.
            AbnormalStateStruct? abnormalState = target.Character.GetAbnormalState(BattleConstBase.CharacterAbnormalState.絶対防御);
            if (abnormalState == null)
                return attackResult;

            attackResult = CalculatePerfectDefense(attackResult, target);
            // The trigger effect is not spawned now but registered as a damage action on the
            // result, using the entry's TriggerEffectId captured by the lambda.
            attackResult.AddDamageAction(isDied => SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerSkillEffect(abnormalState.Value.TriggerEffectId, target));
            return attackResult;
        }

        private bool CanExecuteElementBarrier(AbstractCharacterController attacker, out AbnormalStateStruct? abnormalState)
        {
            // Needs this character's 属性バリア entry; the barrier then holds unless the attacker has
            // the 属性バリア resistance bit or the attacker's element is the one paired with this
            // character's element below.
            abnormalState = GetAbnormalState(BattleConstBase.CharacterAbnormalState.属性バリア);
            if (abnormalState == null)
                return false;

            bool isAntiElementBarrier = attacker.Character.HasAntiAbnormalState(BattleConstBase.CharacterAbnormalState.属性バリア);
            // Pairs: 火 is bypassed by 水, 水 by 木, 木 by 火, 闇 by 光 and 光 by 闇; e.g. a 火 defender
            // returns false against a 水 attacker and true against a 木 attacker. Any other element
            // of this character never uses the barrier.
            switch (this.ElementType)
            {
                case ElementType.火: return attacker.Character.ElementType != ElementType.水 && !isAntiElementBarrier;
                case ElementType.水: return attacker.Character.ElementType != ElementType.木 && !isAntiElementBarrier;
                case ElementType.木: return attacker.Character.ElementType != ElementType.火 && !isAntiElementBarrier;
                case ElementType.闇: return attacker.Character.ElementType != ElementType.光 && !isAntiElementBarrier;
                case ElementType.光: return attacker.Character.ElementType != ElementType.闇 && !isAntiElementBarrier;
                default: return false;
            }
        }

        public AttackResultDto CalculateElementBarrier(AttackResultDto attackResult, AbstractCharacterController attacker)
        {
            // A zero result has nothing to scale, and skipping it also keeps the minimum below
            // from turning no damage into damage.
            if (attackResult.EffectPoint == 0)
                return attackResult;

            AbnormalStateStruct? abnormalState;
            if (!CanExecuteElementBarrier(attacker, out abnormalState))
                return attackResult;

            Debug.Assert(abnormalState.HasValue);
            // Scales by EffectValue percent in integer math, truncating toward zero: -250 with 40
            // gives -100, and -2 with 30 gives -60 / 100 = 0, which the next line turns into -1 so
            // a barrier never erases a hit entirely.
            attackResult.EffectPoint = (attackResult.EffectPoint * abnormalState.Value.EffectValue) / 100;
            if (attackResult.EffectPoint == 0)
                attackResult.EffectPoint = -1;
            return attackResult;
        }

        public AttackResultDto ExecuteElementBarrier(AttackResultDto attackResult, AbstractCharacterController attacker)
        {
            AbnormalStateStruct? abnormalState;
            // The barrier test runs here and again inside CalculateElementBarrier; the trigger
            // effect is spawned on this character's own controller whenever the barrier applies,
            // even when the result had zero damage and was not scaled.
            if (!CanExecuteElementBarrier(attacker, out abnormalState))
                return attackResult;

            if (abnormalState == null)
                return attackResult;

            attackResult = CalculateElementBarrier(attackResult, attacker);
            SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerSkillEffect(abnormalState.Value.TriggerEffectId, this.CharacterController);
            return attackResult;
        }

        public AttackResultDto CalculateAbsorption(AbnormalStateStruct abnormalState, BattleConstBase.CharacterAbnormalState state, AttackResultDto result, out int healPoint)
        {
            // The absorbed share keeps the damage's sign and truncates toward zero: EffectPoint
            // -300 with EffectValue 50 gives healPoint -150 and leaves -150; -5 with 30 gives -1
            // and leaves -4.
            healPoint = result.EffectPoint * abnormalState.EffectValue / 100;
            result.EffectPoint = result.EffectPoint - healPoint;

            return result;
        }

        /// <summary>
        /// 吸収：ダメージの一部を受けずに自分のHPに変える
        /// </summary>
        public AttackResultDto ExecuteAbsorption(BattleConstBase.CharacterAbnormalState state, AttackResultDto result)
        {
            // No damage means nothing to absorb; otherwise the entry for the given state must
            // exist, and its trigger effect is spawned on this character before the result is
            // changed.
            if (result.EffectPoint == 0) return result;

            AbnormalStateStruct? abnormalState = GetAbnormalState(state);
            if (abnormalState == null) return result;

            SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerSkillEffect(abnormalState.Value.TriggerEffectId, CharacterController);

            int healPoint;
            result = CalculateAbsorption(abnormalState.Value, state, result, out healPoint);
            // healPoint carries the sign of the damage, so the absorbed share is healed as -healPoint.
            bool isDied;
            AddHitPoint(-healPoint, out isDied);
            return result;
        }

        public AttackResultDto CalculateReflection(AbnormalStateStruct abnormalState, BattleConstBase.CharacterAbnormalState state,
                                                    AttackResultDto result, out double reflectPoint)
        {
            // The reflected share is computed in double with the damage's sign, then held to at
            // most -1, so even a tiny hit reflects one point; e.g. -1 with 30 gives -0.3, which
            // becomes -1.
            reflectPoint = result.EffectPoint * abnormalState.EffectValue / 100.0;

            if (reflectPoint > -1) reflectPoint = -1;

            // 攻撃ダメージを相手にそのまま変換、必ずいくらかダメージは受ける
            result.EffectPoint = result.EffectPoint - (int)reflectPoint;

            // Subtracting the truncated reflection returns that share to the defender, and a
            // result of 0 or more is forced to -1: -300 with 50 reflects -150 and leaves -150,
            // -300 with 100 leaves 0 and becomes -1, and -10 with 25 reflects -2.5, truncated to
            // -2, leaving -8.
            if (result.EffectPoint >= 0)
                result.EffectPoint = -1;

            return result;
        }
        public AttackResultDto ExecuteReflection(BattleConstBase.CharacterAbnormalState state, AttackResultDto result)
        {
            // Only the three reflection states are handled; any other state, or a zero hit,
            // returns the result untouched.
            if (result.EffectPoint == 0) return result;
            if (state != BattleConstBase.CharacterAbnormalState.反射 &&
                state != BattleConstBase.CharacterAbnormalState.攻撃スキル反射 &&
                state != BattleConstBase.CharacterAbnormalState.バーストダメージ反射)
            {
                return result;
            }

            var attackerDeckPosition = result.DeckPosition;
            var targetDeckPosition = result.TargetDeckPosition;
            // Attacker and target are looked up again by deck position on their own sides; if
            // either is missing or the target lacks the entry, nothing is reflected.
            AbstractCharacterController attacker = SingletonMonoBehaviour<BattleManager>.Instance
                .GetAttackCharacterController(x => x.Character.DeckPosition == attackerDeckPosition)
                .FirstOrDefault();
            AbstractCharacterController target = SingletonMonoBehaviour<BattleManager>.Instance
                .GetTargetCharacterController(x => x.Character.DeckPosition == targetDeckPosition)
                .FirstOrDefault();

            if (attacker == null || target == null) return result;

            AbnormalStateStruct? abnormalState = target.Character.GetAbnormalState(state);
            if (abnormalState == null) return result;

            Debug.Assert(abnormalState != null);

            // The target's trigger effect plays at once, while the counter-hit is deferred.
            SingletonMonoBehaviour<SkillSpawner>.Instance.SpawnTriggerSkillEffect(abnormalState.Value.TriggerEffectId, target);

            double reflectPoint;
            result = CalculateReflection(abnormalState.Value, state, result, out reflectPoint);

            // The counter-hit is queued on the attacker's AttackEndRoutines as a coroutine paired
            // with a 1.5-second yielder, so it runs with the attacker's end-of-attack routines
            // rather than inside this call.
            attacker.AttackEndRoutines.Add(
                attacker.ConvertToCoroutine(() =>
                {
                    // The queued damage is the truncated reflected amount, e.g. -2.5 becomes -2;
                    // it is written into the captured result and then copied into dmgDto.
                    result.EffectPoint = (int)reflectPoint;

                    // The counter-hit is built as if dealt from the target's deck position and
                    // side, with no critical, overkill or shield flags, ElementAffinityType 普通,
                    // and HitPoint as the affected status.
                    var dmgDto = new AttackResultDto(result.TargetDeckPosition, target.Character.PlayerType, 1, 1)
                    {
                        IsGuardShield = false,
                        IsOverKill = false,
                        IsCritical = false,
                        IsShieldBreak = false,
                        ElementAffinityType = BattleConstBase.ElementAffinityType.普通,

                        EffectPoint = result.EffectPoint,
                        EffectedStatus = BattleConstBase.StatusType.HitPoint
                    };
                    // When the reflected hit kills the attacker, the Died motion is played with
                    // the reflecting target as its first argument; otherwise the attacker plays
                    // DamageBackward.
                    dmgDto.AddDamageAction(isDied =>
                    {
                        if (isDied)
                        {
                            attacker.CharacterMotion.Died(target, BattleConstBase.CharacterAttackType.通常攻撃, true);
                        }
                        else
                        {
                            attacker.CharacterMotion.DamageBackward();
                        }
                    });
                    attacker.CharacterMotion.Damage(dmgDto, BattleConstBase.CharacterAttackType.通常攻撃);
                },
                yielder: BattleYielders.WaitForSeconds(1.5f)));
            return result;
        }

        /// <summary>
        /// Drop data passes through unchanged: the constructor fills it from the snapshot and
        /// ConvertToShared writes it back, except IsDroppedGold, which neither reads nor writes.
        /// </summary>
        public int GoldDropRate { get; set; }
        public int DropGold { get; set; }
        public bool IsDroppedGold { get; set; }

        public double CharacterDropRate { get; set; }
        public int DroppedRareCharacterUserId { get; set; }
        public bool IsDroppedCharacter { get; set; }
        public bool IsDroppedRareCharacter { get; set; }

        public int TreasureDropRate { get; set; }
        public int DroppedRareTreasureUserId { get; set; }
        public bool IsDroppedTreasure { get; set; }
        public bool IsDroppedRareTreasure { get; set; }
        public int DroppedOverKillRareTreasureUserId { get; set; }
        public bool IsOverKillDroppedTreasure { get; set; }
        public bool IsOverKillDroppedRareTreasure { get; set; }
        public bool IsBoss { get; set; }
        public int DeadCount { get; set; }
        /// <summary>
        /// Reset to 0 by AddHitPoint when the character dies; it is not part of either snapshot.
        /// </summary>
        public int RevivalCount { get; set; }

        //-----バフ関連---------
        /// <summary>
        /// 攻撃力バフ補正値
        /// </summary>
        public double AttackPowerBuff { get { return 1.0 + _attackPowerUpBuff + _attackPowerDownBuff; } }

        /// <summary>
        /// 防御バフ補正値
        /// </summary>
        public double DefenseBuff { get { return 1.0 + _defenseUpBuff + _defenseDownBuff; } }

        /// <summary>
        /// バーストアタック補正値
        /// </summary>
        public double BurstAttackBuff { get { return 1.0 + _burstAttackUpBuff + _burstAttackDownBuff; } }

        /// <summary>
        /// スキルアタック補正値
        /// </summary>
        public double SkillAttackBuff { get { return 1.0 + _skillAttackUpBuff + _skillAttackDownBuff; } }
        /// <summary>
        /// Reads the クリティカルUp entry: 2 without one, otherwise 2 plus EffectValue, e.g. 3 gives 5.
        /// </summary>
        public double CriticalRangeFrame
        {
            get
            {
                AbnormalStateStruct? state = GetAbnormalState(BattleConstBase.CharacterAbnormalState.クリティカルUp);

                return (state == null) ? 2 : 2 + state.Value.EffectValue;
            }
        }

        /// <summary>
        /// プレイヤーのスキル
        /// </summary>
        public BattleSkillMasterDto Skill { get; set; }

        /// <summary>
        /// Exported as PassiveSkills in ConvertToShared; separate from the PassiveSkill field,
        /// which is what DecrementShieldBreakRate and ExecutePerfectDefense consult.
        /// </summary>
        public PassiveSkillMasterDto[] PassiveSkillMasters { get; set; }

        /// <summary>
        /// 攻撃演出と攻撃スピード演出
        /// </summary>
        public AttackMotion[] AttackMotions { get; set; }

        /// <summary>
        /// バーストアタック攻撃演出と攻撃スピード演出
        /// </summary>
        public BurstAttackMotion BurstAttackMotion { get; set; }

        /// <summary>
        /// キャラクターの状態
        /// </summary>
        public IReactiveProperty<BattleConstBase.CharacterState> State { get; set; }

        /// <summary>
        /// 生存状態
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsAlive { get; set; }

        /// <summary>
        /// Looks only at the flag set, so buffs held only in the lists or modifiers do not make it
        /// true.
        /// </summary>
        public bool IsAbnormalState
        {
            get { return AbnormalState != BattleConstBase.CharacterAbnormalState.通常; }
        }

        /// <summary>
        /// シールド破壊状態
        /// </summary>
        public ReactiveProperty<bool> IsShieldBreak { get; set; }

        /// <summary>
        /// Running sum of what AddHitPoint(int, out bool) reports, which is the clamped change
        /// except on death, where the full requested change is counted.
        /// </summary>
        public int CurrentAddHitPoint { get; set; }

        /// <summary>
        /// Plain setter; it must run before any method that reads CharacterController.
        /// </summary>
        public void SetCharacterController(AbstractCharacterController characterController)
        {
            CharacterController = characterController;
        }

        /// <summary>
        /// Applies a signed HP change and returns the change to report: reaching 0 or below stores
        /// 0 and returns the request unclamped, exceeding MaxHitPoint stores the maximum and
        /// returns the amount gained, and anything else is applied as is and added to
        /// CharacterController.CurrentTotalDamage. E.g. HP 100 of 500: -150 stores 0 and returns
        /// -150; +450 stores 500 and returns 400; -40 stores 60 and returns -40.
        /// </summary>
        protected int AddHitPoint(int addHitPoint)
        {
            int hitPoint = HitPoint;
            int maxHitPoint = MaxHitPoint.Get();

            // Exactly 0 counts as death; a character already dead only has HP written again, since
            // the block below runs only while IsAlive is still true, so DeadCount cannot rise
            // twice for one death.
            if (hitPoint + addHitPoint <= 0)
            {
                hitPoint = 0;
                HitPoint = hitPoint;
                //生存なし、死亡する
                if (IsAlive.Value)
                {
                    // Setting State flips IsAlive at once, which AddHitPoint(int, out bool) relies
                    // on to detect the death.
                    State.Value = BattleConstBase.CharacterState.死;
                    DeadCount++;
                    RevivalCount = 0;
                    // If the BattleManager was targeting this deck position, it is asked to pick
                    // another target so the dead character does not stay targeted.
                    if (SingletonMonoBehaviour<BattleManager>.Instance.TargetDeckPosition.Value == this.DeckPosition)
                    {
                        SingletonMonoBehaviour<BattleManager>.Instance.TrySetTargetDeckPosition();
                    }
                }
            }
            else if (hitPoint + addHitPoint > maxHitPoint)
            {
                // Landing exactly on the maximum takes the final branch instead, so only a true
                // overflow is clamped.
                addHitPoint = maxHitPoint - hitPoint;
                HitPoint = maxHitPoint;
            }
            else
            {
                hitPoint += addHitPoint;
                HitPoint = hitPoint;
                // Only this branch updates CurrentTotalDamage, so clamped heals and killing hits
                // are not added there.
                CharacterController.CurrentTotalDamage += addHitPoint;
            }

            return addHitPoint;
        }

        /// <summary>
        /// Reports death as a transition: isDied is true only when the character was alive before
        /// the change and is not after, so damage to an already-dead character gives false. Virtual
        /// so derived characters can change how HP is applied.
        /// </summary>
        public virtual int AddHitPoint(int addHitPoint, out bool isDied)
        {
            bool isAlive = IsAlive.Value;

            int result = AddHitPoint(addHitPoint);

            bool isAliveAfter = IsAlive.Value;

            isDied = (isAlive) && !isAliveAfter;
            CurrentAddHitPoint += result;
            return result;
        }

        /// <summary>
        /// One list per buff family, each entry holding kind, owning side, remaining turns,
        /// percentage and effect ids; ExecuteBuffEffect replaces these lists wholesale, so a
        /// reference taken earlier can go stale.
        /// </summary>
        private List<AbnormalStateStruct> _attackPowerBuffEffects;
        private List<AbnormalStateStruct> _defenseBuffEffects;
        private List<AbnormalStateStruct> _burstAttackBuffEffects;
        private List<AbnormalStateStruct> _skillAttackBuffEffects;
        public List<AbstractSkillEffect> EffectedSkills;
        /// <summary>
        /// Read on the attacker's Character by DecrementShieldBreakRate and ExecutePerfectDefense;
        /// null means no passive rule applies there.
        /// </summary>
        public PassiveSkills.AbstractPassiveSkill PassiveSkill;
        public Action<AbstractCharacterController> SkillReviveAction;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Disposes everything registered in _disposables; a UniRx CompositeDisposable that is
        /// already disposed disposes any item added later at once.
        /// </summary>
        public void OnDestroy()
        {
            _disposables.Dispose();
        }

        public override string ToString()
        {
            // Newtonsoft serializes public fields and properties only, so private state such as
            // the buff modifiers, the buff lists, AbnormalState and AntiAbnormalState is absent
            // from the output.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
