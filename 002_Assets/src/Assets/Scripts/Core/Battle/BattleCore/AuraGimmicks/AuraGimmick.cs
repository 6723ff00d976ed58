/*
 * Runs a battle's aura gimmick, a pair made of one good aura (from a Blue or Green master) and one
 * bad aura (from a Purple or Red master), each set on a different living enemy. Each player turn
 * change lowers a cast countdown. Once the countdown reaches zero and at least three enemies are
 * alive, a 50% roll draws one master from each pool by Rate and builds the matching gimmick. While
 * the pair is active, the battle calls the OnExeucte and OnAddBurstPoint hooks during player
 * turns, so the gimmicks can change attack parameters, attack results, defeat handling and burst
 * points. The next turn change ends the pair and restarts the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using ExitGames.Client.Photon;
using UnityEngine;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Assets.Scripts.Core.Battle.BattleCore.AuraGimmicks
{
    /// <summary>
    /// オーラギミック
    /// </summary>
    public class AuraGimmick
    {
        #region Fields

        /// <summary>
        /// バトルマネージャ
        /// </summary>
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// 抽選対象のいいオーラギミックマスター
        /// </summary>
        protected readonly WeightedSampleSeed<AuraGimmickMasterDto> GoodAuras;

        /// <summary>
        /// 抽選対象のわるいオーラギミックマスター
        /// </summary>
        protected readonly WeightedSampleSeed<AuraGimmickMasterDto> BadAuras;
        #endregion

        #region Constructors

        /// <summary>
        /// A supplied effectCounts is kept as given, so counts passed in by the caller keep
        /// growing; a null one starts all four categories at zero. currentCastTurn sets the
        /// starting countdown.
        /// </summary>
        public AuraGimmick(int currentCastTurn, Dictionary<AuraGimmickCategory, int> effectCounts)
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;

            // The aura starts with no pair and IsActivating false, so every hook passes its value
            // through unchanged until the first successful draw.
            Initialize(currentCastTurn);

            // IncrementEffectCount indexes this dictionary directly, so a supplied dictionary
            // needs a key for every category that will be counted.
            AuraEffectCounts = effectCounts ?? new Dictionary<AuraGimmickCategory, int>
            {
                { AuraGimmickCategory.Blue, 0 },
                { AuraGimmickCategory.Green, 0 },
                { AuraGimmickCategory.Purple, 0 },
                { AuraGimmickCategory.Red, 0 }
            };

            // The good pool is built only when the quest's master list exists and holds at least
            // one Blue or Green entry, sampled by each entry's Rate. Otherwise it stays null,
            // Sample in TryDrawAuraGimmick gives null, and no pair can ever be drawn.
            GoodAuras = SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.AuraGimmickMasters != null
                && SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.AuraGimmickMasters
                .Any(x => x.Category == AuraGimmickCategory.Blue || x.Category == AuraGimmickCategory.Green)
                ? BattleManager.QuestMaster.AuraGimmickMasters
                    .Where(x => x.Category == AuraGimmickCategory.Blue || x.Category == AuraGimmickCategory.Green)
                    .ToWeightedSampleSeed(x => x.Rate)
                : null;

            // The bad pool follows the same rule with Purple and Red entries; a draw succeeds only
            // when both pools exist.
            BadAuras = SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.AuraGimmickMasters != null
                && SingletonMonoBehaviour<BattleDataHolder>.Instance.QuestMaster.AuraGimmickMasters
                .Any(x => x.Category == AuraGimmickCategory.Purple || x.Category == AuraGimmickCategory.Red)
                ? BattleManager.QuestMaster.AuraGimmickMasters
                    .Where(x => x.Category == AuraGimmickCategory.Purple || x.Category == AuraGimmickCategory.Red)
                    .ToWeightedSampleSeed(x => x.Rate)
                : null;
        }
        #endregion

        #region Properties

        /// <summary>
        /// いいオーラギミック
        /// </summary>
        protected AbstractAuraGimmick GoodAuraGimmick { get; set; }

        /// <summary>
        /// わるいオーラギミック
        /// </summary>
        protected AbstractAuraGimmick BadAuraGimmick { get; set; }

        /// <summary>
        /// 現在のキャスト可能ターン
        /// </summary>
        public int CurrentCastTurn { get; protected set; }

        /// <summary>
        /// オーラ発動中か
        /// </summary>
        public bool IsActivating { get; protected set; }

        /// <summary>
        /// オーラ発動回数
        /// </summary>
        public Dictionary<AuraGimmickCategory, int> AuraEffectCounts { get; private set; }

        /// <summary>
        /// オーラをキャストできるか
        /// </summary>
        public bool CanExecute
        {
            // A cast is allowed when the countdown is at or below zero and at least three enemies
            // are alive. Three living enemies make sure the draw finds two distinct targets,
            // because the second target is picked from enemies other than the first.
            get { return CurrentCastTurn <= 0 && BattleManager.Enemies.Count(x => x.Character.IsAlive.Value) >= 3; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// プレイヤーターンチェンジ ルーチン
        /// </summary>
        public virtual IEnumerator ExecutePlayerTurnChangeRoutine()
        {
            // 状態異常をしていないキャラクターが存在
            var existNormalStateCharacter = BattleManager.GetAttackCharacterController(
                x => !x.Character.HasAbnormalState(CharacterAbnormalState.麻痺))
                .Any();

            // オーラキャスト中
            if (IsActivating)
            {
                // An active pair ends at the next turn change. Initialize() sets the countdown to
                // 3 and clears both gimmicks, and the decrement leaves 2. Traced forward: 2 now,
                // then 1, then 0, so the earliest new draw comes at the third turn change,
                // counting this one.
                Initialize();
                DecrementCastTurn();
            }
            else
            {
                // With no active pair the countdown keeps falling, even below zero; CanExecute
                // accepts any value at or under zero.
                DecrementCastTurn();
            }

            // A draw is tried only when at least one attack character is free of paralysis, so auras
            // never appear when nobody can act.
            if (existNormalStateCharacter && TryDrawAuraGimmick())
            {
                // Both auras are shown only after a successful draw, and the routine then waits
                // one second before it finishes.
                OnShow();
                yield return BattleYielders.WaitForSeconds(1f);
            }

            yield return null;
        }

        /// <summary>
        /// オーラギミックを抽選する
        /// </summary>
        public virtual bool TryDrawAuraGimmick()
        {
            if (!CanExecute) return false;

            // UnityEngine.Random.Range with int arguments excludes the upper bound, so rand runs
            // from 1 to 100 and rand <= 50 passes exactly half of the values: a 50% chance on each
            // eligible turn change.
            var rand = UnityEngine.Random.Range(1, 101);
            var isMatchRandom = rand <= 50;
            if (!isMatchRandom) return false;

            var goodAuraGimmickMaster = GoodAuras?.Sample();
            var badAuraGimmickMaster = BadAuras?.Sample();

            // If either pool is missing or sampled nothing, no pair is created and IsActivating
            // stays false.
            if (goodAuraGimmickMaster == null || badAuraGimmickMaster == null) return false;

            // いいオーラの対象
            var targetGoodAura = BattleManager.Enemies
                .Where(x => x.Character.IsAlive.Value)
                .WeightedSample(x => 1)
                .First();

            // わるいオーラの対象
            var targetBadAura = BattleManager.Enemies
                .Where(x => x.Character.IsAlive.Value && x.Character.DeckPosition != targetGoodAura.Character.DeckPosition)
                .WeightedSample(x => 1)
                .First();

            // Both targets were picked with an equal weight of 1 per living enemy, and the bad
            // target excludes the good target's deck position, so the two auras always sit on
            // different enemies.
            GoodAuraGimmick = CreateAuraGimmickInstance(goodAuraGimmickMaster, targetGoodAura);
            BadAuraGimmick = CreateAuraGimmickInstance(badAuraGimmickMaster, targetBadAura);

            // From here on every hook acts, and the next ExecutePlayerTurnChangeRoutine ends the
            // pair.
            IsActivating = true;

            return true;
        }
        
        /// <summary>
        /// オーラギミックのインスタンスを生成する
        /// </summary>
        protected AbstractAuraGimmick CreateAuraGimmickInstance(AuraGimmickMasterDto auraGimmickMaster, AbstractCharacterController targetCharacterController)
        {
            // The master's AuraGimmickType maps to its gimmick class, and each class is built with
            // the master and the target enemy; a type without a case returns null.
            switch (auraGimmickMaster.AuraGimmickType)
            {
                case AuraGimmickType.AuraAbnormalState:
                    return new AuraAbnormalState(auraGimmickMaster, targetCharacterController);

                case AuraGimmickType.AuraBurstGauge:
                    return new AuraBurstGauge(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraBurstRecast:
                    return new AuraBurstRecast(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraDefenseBuff:
                    return new AuraDefenseBuff(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraDoubleEdgedSword:
                    return new AuraDoubleEdgedSword(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraDropGold:
                    return new AuraDropGold(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraDropHeart:
                    return new AuraDropHeart(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraShieldBreak:
                    return new AuraShieldBreak(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraShieldBreakRate:
                    return new AuraShieldBreakRate(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraHealAbnormalState:
                    return new AuraHealAbnormalState(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraHealShieldBreak:
                    return new AuraHealShieldBreak(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraHealHitPoint:
                    return new AuraHealHitPoint(auraGimmickMaster, targetCharacterController);
                
                case AuraGimmickType.AuraSkillRecast:
                    return new AuraSkillRecast(auraGimmickMaster, targetCharacterController);

                case AuraGimmickType.AuraCriticalRate:
                    return new AuraCriticalRate(auraGimmickMaster, targetCharacterController);

                default:
                    return null;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(int currentCastTurn = 3)
        {
            // The default of 3 is the countdown used when a pair ends. Clearing both gimmicks and
            // IsActivating turns every hook into a pass-through.
            CurrentCastTurn = currentCastTurn;
            GoodAuraGimmick = null;
            BadAuraGimmick = null;
            IsActivating = false;
        }

        /// <summary>
        /// オーラのキャスト可能ターン数をデクリメントする
        /// </summary>
        public void DecrementCastTurn()
        {
            // The countdown has no lower bound; it may go negative while no draw succeeds.
            CurrentCastTurn -= 1;
        }

        /// <summary>
        /// 攻撃力変動効果を実行する
        /// </summary>
        public BattleArithmeticParameter OnExeucteAttackCalculateEffect(
            DeckPosition target,
            BattleArithmeticParameter parameter)
        {
            // Outside the player turn, or when no pair is active, the parameter comes back
            // unchanged.
            if (!BattleManager.Turn.IsPlayer.Value || !IsActivating) return parameter;

            // いいオーラとわるいオーラの両方が発動対象の場合
            if (GoodAuraGimmick.IsAttackCalculateEffectType && GoodAuraGimmick.IsTarget(target) &&
                BadAuraGimmick.IsAttackCalculateEffectType && BadAuraGimmick.IsTarget(target))
            {
                // When both auras apply, the one with the larger ExecutionEffectFrameCount runs
                // first, and a tie runs the bad aura first. Each call takes the previous output,
                // so the order can change the final parameter. The good aura always runs; the bad
                // one runs only until it is extinct.
                if (GoodAuraGimmick.ExecutionEffectFrameCount > BadAuraGimmick.ExecutionEffectFrameCount)
                {
                    parameter = GoodAuraGimmick.ExeucteAttackCalculateEffect(parameter);

                    // わるいオーラは消滅するまで効果が発動する
                    if (!BadAuraGimmick.IsExtinct)
                    {
                        parameter = BadAuraGimmick.ExeucteAttackCalculateEffect(parameter);
                    }
                }
                else
                {
                    // わるいオーラは消滅するまで効果が発動する
                    if (!BadAuraGimmick.IsExtinct)
                    {
                        parameter = BadAuraGimmick.ExeucteAttackCalculateEffect(parameter);
                    }

                    parameter = GoodAuraGimmick.ExeucteAttackCalculateEffect(parameter);
                }
            }
            // いいオーラのみ発動対象の場合
            else if (GoodAuraGimmick.IsAttackCalculateEffectType && GoodAuraGimmick.IsTarget(target))
            {
                // This branch is also reached when both auras target this position but the bad
                // aura is not an attack-calculation type.
                parameter = GoodAuraGimmick.ExeucteAttackCalculateEffect(parameter);
            }
            // わるいオーラのみ発動対象の場合
            else if (BadAuraGimmick.IsAttackCalculateEffectType && BadAuraGimmick.IsTarget(target) && !BadAuraGimmick.IsExtinct)
            {
                parameter = BadAuraGimmick.ExeucteAttackCalculateEffect(parameter);
            }

            return parameter;
        }

        /// <summary>
        /// This hook has the same shape as OnExeucteAttackCalculateEffect but works on the result
        /// of a hit at the target's deck position, and it passes isLastHit on to each gimmick.
        /// </summary>
        public AttackResultDto OnExeucteAttackResultEffect(
            AbstractCharacterController attacker,
            AbstractCharacterController target,
            AttackResultDto result,
            bool isLastHit
            )
        {
            // A result whose EffectPoint is 0 returns before anything runs, including the
            // attacker's passive.
            if (!BattleManager.Turn.IsPlayer.Value || !IsActivating || result.EffectPoint == 0) return result;

            // 攻撃者のパッシブ効果を発動させる
            if (attacker.Character.PassiveSkill != null
                && attacker.Character.PassiveSkill.ShouldExecuteAuraGimmickAttackResult)
            {
                // The attacker's passive runs on every hit that passes the gate, whether or not
                // the target carries an aura, and before any aura changes the result.
                attacker.Character.PassiveSkill.ExecuteAuraGimmickAttackResult(attacker.Character.CharacterId);
            }

            // いいオーラとわるいオーラの両方が発動対象の場合
            if (GoodAuraGimmick.IsAttackResultEffectType && GoodAuraGimmick.IsTarget(target.Character.DeckPosition) &&
                BadAuraGimmick.IsAttackResultEffectType && BadAuraGimmick.IsTarget(target.Character.DeckPosition))
            {
                if (GoodAuraGimmick.ExecutionEffectFrameCount > BadAuraGimmick.ExecutionEffectFrameCount)
                {
                    result = GoodAuraGimmick.ExeucteAttackResultEffect(attacker, target, result, isLastHit);

                    // わるいオーラは消滅するまで効果が発動する
                    if (!BadAuraGimmick.IsExtinct)
                    {
                        result = BadAuraGimmick.ExeucteAttackResultEffect(attacker, target, result, isLastHit);
                    }
                }
                else
                {
                    // わるいオーラは消滅するまで効果が発動する
                    if (!BadAuraGimmick.IsExtinct)
                    {
                        result = BadAuraGimmick.ExeucteAttackResultEffect(attacker, target, result, isLastHit);
                    }

                    result = GoodAuraGimmick.ExeucteAttackResultEffect(attacker, target, result, isLastHit);
                }
            }
            // いいオーラのみ発動対象の場合
            else if (GoodAuraGimmick.IsAttackResultEffectType && GoodAuraGimmick.IsTarget(target.Character.DeckPosition))
            {
                result = GoodAuraGimmick.ExeucteAttackResultEffect(attacker, target, result, isLastHit);
            }
            // わるいオーラのみ発動対象の場合
            else if (BadAuraGimmick.IsAttackResultEffectType && BadAuraGimmick.IsTarget(target.Character.DeckPosition) && !BadAuraGimmick.IsExtinct)
            {
                result = BadAuraGimmick.ExeucteAttackResultEffect(attacker, target, result, isLastHit);
            }

            return result;
        }

        /// <summary>
        /// 突撃死効果を実行する
        /// </summary>
        public void OnExeucteDefeatEffect(
            AbstractCharacterController attacker,
            AbstractCharacterController target)
        {
            // The two checks here are independent and use no frame-count ordering. The good aura
            // fires first, then the bad one if it is not extinct, so both can fire in one call.
            if (!BattleManager.Turn.IsPlayer.Value || !IsActivating) return;

            // いいオーラの場合
            if (GoodAuraGimmick.IsDefeatEffectType && GoodAuraGimmick.IsTarget(target.Character.DeckPosition))
            {
                GoodAuraGimmick.ExeucteDefeatEffect(attacker, target);
            }

            // わるいオーラの場合
            if (BadAuraGimmick.IsDefeatEffectType && BadAuraGimmick.IsTarget(target.Character.DeckPosition) && !BadAuraGimmick.IsExtinct)
            {
                BadAuraGimmick.ExeucteDefeatEffect(attacker, target);
            }
        }

        /// <summary>
        /// バーストポイント加算効果を実行する
        /// </summary>
        public float OnAddBurstPoint(float burstPoint)
        {
            // The gate is IsInvokedEffect rather than a target, so only an aura whose effect has
            // already been triggered adjusts burst points. When both qualify, the order follows
            // the same frame-count rule as the attack hooks.
            if (!BattleManager.Turn.IsPlayer.Value || !IsActivating) return burstPoint;

            // いいオーラとわるいオーラの両方が効果発動条件を満たした
            if (GoodAuraGimmick.IsAddBurstPoint && GoodAuraGimmick.IsInvokedEffect &&
                BadAuraGimmick.IsAddBurstPoint && BadAuraGimmick.IsInvokedEffect)
            {
                if (GoodAuraGimmick.ExecutionEffectFrameCount > BadAuraGimmick.ExecutionEffectFrameCount)
                {
                    burstPoint = GoodAuraGimmick.AddBurstPoint(burstPoint);

                    // わるいオーラは消滅するまで効果が発動する
                    if (!BadAuraGimmick.IsExtinct)
                    {
                        burstPoint = BadAuraGimmick.AddBurstPoint(burstPoint);
                    }
                }
                else
                {
                    // わるいオーラは消滅するまで効果が発動する
                    if (!BadAuraGimmick.IsExtinct)
                    {
                        burstPoint = BadAuraGimmick.AddBurstPoint(burstPoint);
                    }

                    burstPoint = GoodAuraGimmick.AddBurstPoint(burstPoint);
                }
            }
            // いいオーラのみ条件を満たした
            else if (GoodAuraGimmick.IsAddBurstPoint && GoodAuraGimmick.IsInvokedEffect)
            {
                burstPoint = GoodAuraGimmick.AddBurstPoint(burstPoint);
            }
            // わるいオーラのみ条件を満たした
            else if (BadAuraGimmick.IsAddBurstPoint && BadAuraGimmick.IsInvokedEffect && !BadAuraGimmick.IsExtinct)
            {
                burstPoint = BadAuraGimmick.AddBurstPoint(burstPoint);
            }

            return burstPoint;
        }

        /// <summary>
        /// わるいオーラを消滅する
        /// </summary>
        public void ExecuteExtinctionBadAura(int attackCharacterId)
        {
            // The bad aura can be put out only before its effect has been invoked, and only once.
            if (BadAuraGimmick.IsInvokedEffect || BadAuraGimmick.IsExtinct) return;

            string colorName;

            // Only Purple and Red get a title; any other category returns without marking the aura
            // extinct.
            switch (BadAuraGimmick.AuraGimmickMaster.Category)
            {
                case AuraGimmickCategory.Purple:
                    colorName = "パープル";
                    break;

                case AuraGimmickCategory.Red:
                    colorName = "レッド";
                    break;

                default:
                    return;
            }

            // The title goes into a player-side slide-in that carries the attacking character's
            // id, and the slide-in is shown before the extinct flag is set.
            string title = string.Format("オーラ{0}消滅！", colorName);
            // スライドイン表示
            SingletonMonoBehaviour<UIRootManager>.Instance.UiSliceInController.CreateSliceIn(PlayerType.Player, title, null, attackCharacterId, null, true, true, true);

            // After this, every hook skips the bad aura, while the good aura keeps acting.
            BadAuraGimmick.IsExtinct = true;
        }

        /// <summary>
        /// オーラギミックを表示する
        /// </summary>
        public void OnShow()
        {
            // Nothing is shown unless both gimmicks exist, so a partial pair is never displayed.
            if (GoodAuraGimmick == null || BadAuraGimmick == null) return;

            GoodAuraGimmick.Show();
            BadAuraGimmick.Show();
        }

        /// <summary>
        /// 効果発動カウントを増加する
        /// </summary>
        public void IncrementEffectCount(AuraGimmickCategory auraGimmickCategory)
        {
            // This throws KeyNotFoundException for a category missing from AuraEffectCounts; the
            // default dictionary covers all four categories.
            AuraEffectCounts[auraGimmickCategory]++;
        }
        #endregion

        #region Online

        /// <summary>
        /// オーラ表示の準備ができたか
        /// </summary>
        public virtual bool IsPreparingReady { get; set; }

        /// <summary>
        /// オーラ実行を通信相手に送信する
        /// </summary>
        public virtual void SendExecuteAuraGimmick()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// オーラ実行を通信相手から受信する
        /// </summary>
        public virtual void ReceiveExecuteAuraGimmick(AuraGimmickExecution auraGimmickExecution)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// オーラ表示準備完了を通信相手に送信する
        /// </summary>
        public virtual void SendReadyAuraGimmick()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// オーラ表示準備完了を通信相手から受信する
        /// </summary>
        public virtual void ReceiveReadyAuraGimmick(int readyUserId)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// オーラ表示準備完了を通信相手から受信する
        /// </summary>
        public virtual void ReceiveReadyAuraGimmick()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// オーラ表示完了を通信相手に送信する
        /// </summary>
        public virtual void SendCompleteAuraGimmick()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// オーラ表示完了を通信相手から受信する
        /// </summary>
        public virtual void ReceiveCompleteAuraGimmick()
        {
            throw new System.NotImplementedException();
        }
        #endregion
    }
}
