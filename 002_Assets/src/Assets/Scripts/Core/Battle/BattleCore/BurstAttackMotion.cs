/*
 * Builds the full burst-attack motion from its base data plus cast turns, and resolves one burst
 * hit against every current target. Fire makes two passes over the targets. The first pass decides
 * per target whether the hit is critical, takes the shield-break rate and sums buffed defense. The
 * second pass packs that data with the attacker's stats into a BattleArithmeticParameter, lets the
 * aura, limit and stage gimmicks rewrite it in that order, and computes the result.
 * TargetCharacters on the motion passed in must be set before Fire, and results come back in
 * target order.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Core;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// BurstMotionのフル情報を保持するためのクラス
    /// </summary>
    public class BurstAttackMotion: BurstAttackMotionBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="baseClass"></param>
        /// <param name="firstCastTurn"></param>
        /// <param name="castTurn"></param>
        public BurstAttackMotion(BurstAttackMotionBase baseClass, int firstCastTurn, int castTurn)
        {
            // Copies every base field so the motion carries the same tuning as its base; only
            // FirstCastTurn and CastTurn come from the caller.
            Id = baseClass.Id;
            AttackCount = baseClass.AttackCount;
            HitCount = baseClass.HitCount;
            DamagePercentage = baseClass.DamagePercentage;
            ShotSpeed = baseClass.ShotSpeed;
            ShotEffectId = baseClass.ShotEffectId;
            DamageEffectId = baseClass.DamageEffectId;
            IsRanged = baseClass.IsRanged;
            GuardBreakAddonRate = baseClass.GuardBreakAddonRate;
            MotionTime = baseClass.MotionTime;
            AdditionalBurstGauge = baseClass.AdditionalBurstGauge;
            Name = baseClass.Name;
            IsAllTarget = baseClass.IsAllTarget;
            IsOriginal = baseClass.IsOriginal;
            SoundEffectId = baseClass.SoundEffectId;
            FirstCastTurn = firstCastTurn;
            CastTurn = castTurn;
            BackGroundId = baseClass.BackGroundId;
        }

        /// <summary>
        /// 攻撃対象のCharacterModel
        /// </summary>
        [JsonIgnore]
        public AbstractCharacterController[] TargetCharacters { get; set; }        

        /// <summary>
        /// Judgeで生成されたオブジェクトを参照して修飾して返却する
        /// </summary>
        /// <param name="attackCharacter"></param>
        /// <param name="attackMotion"></param>
        public AttackResultDto[] Fire(AbstractCharacterController attackCharacter, BurstAttackMotion attackMotion)
        {
            var bm = SingletonMonoBehaviour<BattleManager>.Instance;
            // One frame number is taken for the whole call, so every target is judged for critical
            // against the same moment, and the same value is handed to the arithmetic as
            // AttackFrameCount.
            var attackFrameCount = Time.frameCount;
            var allCharacterDatas = bm.GetAttackCharacterControllers();
            // Both dictionaries are keyed by the target's deck position, and Add throws if two
            // targets share a position, so the targets must sit at distinct positions.
            var distinguishDict = new System.Collections.Generic.Dictionary<DeckPosition, bool>();
            var shieldBreakRateDict = new System.Collections.Generic.Dictionary<DeckPosition, int>();
            var totalDefense = 0.0d;
            for (var i = 0; i < attackMotion.TargetCharacters.Length; i++)
            {
                // The lambda below captures this per-iteration copy rather than the loop variable.
                var index = i;
                //クリティカルの判定
                //味方全員を取り出し、自分に選択済みのキャラクターで 
                var isCritical = allCharacterDatas.Where(x => x.Character.DeckPosition != attackCharacter.Character.DeckPosition).Any(x => x.Attack.LastTargetDeckPositions.Contains(attackMotion.TargetCharacters[index].Character.DeckPosition) && x.Attack.LastAttackFrameCount <= attackFrameCount && attackFrameCount < x.Attack.LastAttackFrameCount + x.Character.CriticalRangeFrame);
                distinguishDict.Add(attackMotion.TargetCharacters[index].Character.DeckPosition, isCritical);

                // Taken once per target in the first pass; the second pass reads the stored rate
                // from the dictionary instead of calling again.
                var shieldBreakRate = attackMotion.TargetCharacters[index].Character.DecrementShieldBreakRate(attackCharacter.Character.WeaponType, attackCharacter.BurstAttack.CurrentHitCount, isCritical, attackCharacter.Character.DeckPosition);
                shieldBreakRateDict.Add(attackMotion.TargetCharacters[index].Character.DeckPosition, shieldBreakRate);

                // Defense is weighted by the target's buff here, while the per-target
                // TargetDefense below takes the raw value and passes the buff separately.
                totalDefense += attackMotion.TargetCharacters[index].Character.Defense.Get() * attackMotion.TargetCharacters[index].Character.DefenseBuff;
            }

            // The average is truncated to int: targets with 100×1.0 and 200×1.5 sum to 400 and
            // give 200, and a sum of 401 over 2 targets also gives 200.
            var totalBurstAverageDefense = (int)(totalDefense / attackMotion.TargetCharacters.Length);
            var returnResults = new System.Collections.Generic.List<AttackResultDto>(); 
            for (int i = 0; i < attackMotion.TargetCharacters.Length; i++)
            {
                var defenseBuff = attackMotion.TargetCharacters[i].Character.DefenseBuff;

                // A fresh parameter is built per target; the attacker fields repeat each time,
                // while the critical flag and shield-break rate come from the first pass.
                var parameter = new BattleArithmeticParameter();
                parameter.AttackerType = attackCharacter.Character.PlayerType;
                parameter.DeckPosition = attackCharacter.Character.DeckPosition;
                parameter.ElementType = attackCharacter.Character.ElementType;
                parameter.BurstAttackMotion = attackMotion;
                parameter.AttackPower = attackCharacter.Character.AttackPower.Get();
                parameter.CurrentHitCount = attackCharacter.BurstAttack.CurrentHitCount;
                parameter.IsBurstAttack = true;
                parameter.DamagePercentage = attackMotion.DamagePercentage;
                parameter.IsCritical = distinguishDict[attackMotion.TargetCharacters[i].Character.DeckPosition];
                parameter.AttackPowerBuff = attackCharacter.Character.AttackPowerBuff;
                parameter.BurstAttackBuff = attackCharacter.Character.BurstAttackBuff;
                parameter.TargetDeckPosition = attackMotion.TargetCharacters[i].Character.DeckPosition;
                parameter.TargetElementType = attackMotion.TargetCharacters[i].Character.ElementType;
                parameter.TargetCurrentTotalDamage = attackMotion.TargetCharacters[i].CurrentTotalDamage;
                parameter.TargetDefense = attackMotion.TargetCharacters[i].Character.Defense.Get();
                parameter.TargetMaxHitPoint = attackMotion.TargetCharacters[i].Character.MaxHitPoint.Get();
                parameter.IsTargetDied = attackMotion.TargetCharacters[i].IsDied;
                parameter.IsTargetShieldBreak = attackMotion.TargetCharacters[i].Character.IsShieldBreak.Value;
                parameter.DefenseBuff = defenseBuff;
                parameter.IsGuard = attackMotion.TargetCharacters[i].IsGuard;
                parameter.ShieldBreakRate = shieldBreakRateDict[attackMotion.TargetCharacters[i].Character.DeckPosition];
                parameter.BurstTotalAverageDefense = totalBurstAverageDefense;
                parameter.BurstTargetCount = attackMotion.TargetCharacters.Length;
                parameter.ComboCount = bm.Combo.Count.Value;
                parameter.IsPlayerTurn = bm.Turn.IsPlayer.Value;
                parameter.AttackFrameCount = attackFrameCount;

                // Each gimmick returns the parameter the next one receives, so the order aura,
                // limit, stage decides which rewrites the later steps see.
                parameter = bm.AuraGimmick.OnExeucteAttackCalculateEffect(attackMotion.TargetCharacters[i].Character.DeckPosition, parameter);
                parameter = bm.Battle.LimitGimmick.ExecuteAttackCalculateAction(parameter);
                parameter = bm.Battle.StageGimmick.ExecuteAttackCalculateAction(parameter);
                AttackResultDto result = BattleArithmetic.GetAttackResultModel(parameter);
                // A drawn abnormal state is added only to a critical result, and only when the
                // attacker's passive skill asks for it.
                if (result.IsCritical 
                    && attackCharacter.Character.PassiveSkill != null 
                    && attackCharacter.Character.PassiveSkill.ShouldDrawAddAbnormalStateInCritical)
                {
                    result = attackCharacter.Character.PassiveSkill.DrawAddAbnormalStateInCritical(result);
                }
                returnResults.Add(result);
            }

            return returnResults.ToArray();
        }
    }
}
