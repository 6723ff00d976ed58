/*
 * Runs a raid boss's limit gimmick: a damage gauge cycles the boss through Normal, Boost and Rest
 * modes, and a cast-turn countdown fires a limit attack. Damage goes in through
 * IncrementCurretGauge. Each round the caller must run OnChangePalyerTurn, then
 * OnDecrementCurrentCastTurn, then OnChangeEnemyTurn, because they share the _isUpdatedCastTurn
 * and CanIncrementCurretGauge flags. When the countdown fires, enemy actions are blocked through
 * BattleManager.Battle.LimitGimmick, orbs fly from the raid gauge to the boss, and a cut-in plays.
 * The subclass's effect then runs Fire, and its completion callback lets the coroutine finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Raid;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.EasingFunctions;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using LimitGimmickModeType = Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType;
using CharacterAttackType = Burst.Shared.Dto.Battle.Const.BattleConstBase.CharacterAttackType;
using PlayerType = Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType;

namespace Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks
{
    public abstract class AbstractLimitGimmick
    {
        protected const double BoostBuff = 0.25;
        protected readonly Vector3 AttackPositionOffset = new Vector3(0.6f, 0.0f);
        protected readonly RaidLimitGimmickMasterDto LimitGimmickMaster;
        protected readonly BattleManager BattleManager;
        protected readonly UIRootManager UiRootManager;
        protected readonly AbstractCharacterController BossController;
        protected readonly int BoostAttackEffectId;
        protected readonly int SuperBoostAttackEffectId;

        private readonly RectTransform _raidGaugeRectTransform;
        private readonly Dictionary<int, RectTransform> _dotRectTransforms = new Dictionary<int, RectTransform>();

        /// <summary>
        /// Keys 1 to 3 match the left, center and right gauge dots. Each offset is added to that
        /// dot's position to give the peak the orb rises to before it flies to the boss.
        /// </summary>
        private readonly Dictionary<int, Vector3> RampTopPositionOffsets = new Dictionary<int, Vector3>() {
            { 1, new Vector3(0.6f, 1.0f) },
            { 2, new Vector3(0.8f, 0.8f) },
            { 3, new Vector3(1.0f, 0.6f) },
        };

        private readonly Camera _uiCamera;

        /// <summary>
        /// The gauge amount that changes the mode. It is also used as MaxGaugeValue, so the gauge
        /// fills at exactly the switching point.
        /// </summary>
        public readonly int BorderDamage;
        public readonly ReactiveProperty<int> CurrentCastTurn;
        public readonly ReactiveProperty<int> CurrentGaugeValue;
        public readonly int MaxGaugeValue;
        /// <summary>
        /// Set when this round's player phase already lowered the countdown. OnChangeEnemyTurn then
        /// skips, so the countdown cannot both drop and fire in the same round. OnChangePalyerTurn
        /// clears it.
        /// </summary>
        private bool _isUpdatedCastTurn;

        protected AbstractLimitGimmick(
            RaidLimitGimmickMasterDto limitGimmickMaster,
            AbstractCharacterController bossConroller,
            LimitGimmickModeType currentMode,
            int currentGaugeValue,
            int currentCastTurn)
        {
            this.LimitGimmickMaster = limitGimmickMaster;
            this.BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;

            this.UiRootManager = SingletonMonoBehaviour<UIRootManager>.Instance;
            // World positions from the main camera are converted into this camera's space so
            // effects can be placed over the boss.
            this._uiCamera = this.UiRootManager.GetComponent<Canvas>().worldCamera;

            this._raidGaugeRectTransform = this.UiRootManager.UiRaidGaugeController.GetComponent<RectTransform>();

            // The loop index is the key, so dots 0, 1 and 2 must exist for InhaleOrbLimitAttack to
            // find them.
            for (int i = 0; i < this.UiRootManager.UiRaidGaugeController.LimitDotImages.Length; i++)
            {
                this._dotRectTransforms.Add(i, this.UiRootManager.UiRaidGaugeController.LimitDotImages[i].GetComponent<RectTransform>());
            }

            this.BossController = bossConroller;

            this.CanIncrementCurretGauge = true;

            // 20 percent of the enemies' combined base max HP, in integer math with the multiply
            // first. For example, a total of 50001 gives 1000020 / 100 = 10000.
            this.BorderDamage = BattleManager.Enemies.Sum(x => x.Character.BaseMaxHitPoint.Get()) * 20 / 100;
            this.MaxGaugeValue = this.BorderDamage;
            // A saved cast turn of 0 is read as a fresh start, so the countdown begins at 4.
            this.CurrentCastTurn = new ReactiveProperty<int>(currentCastTurn == 0 ? 4 : currentCastTurn);
            this.CurrentGaugeValue = new ReactiveProperty<int>(currentGaugeValue);
            this.CurrentMode = currentMode;

            // If no effect master has DetailId 1 (or 2 below), that effect id keeps its default of
            // 0.
            var boostEffectMaster = this.LimitGimmickMaster.EffectMasters.FirstOrDefault(x => x.DetailId == 1);
            if (boostEffectMaster != null)
            {
                this.BoostAttackEffectId = boostEffectMaster.EffectId;
            }

            var superBoostEffectMaster = this.LimitGimmickMaster.EffectMasters.FirstOrDefault(x => x.DetailId == 2);
            if (superBoostEffectMaster != null)
            {
                this.SuperBoostAttackEffectId = superBoostEffectMaster.EffectId;
            }
        }

        public LimitGimmickModeType CurrentMode { get; private set; }
        public bool IsExecuting { get; private set; }
        /// <summary>
        /// The gimmick stays active only while the boss is alive.
        /// </summary>
        public virtual bool IsActivating
        {
            get
            {
                return this.BossController.Character.IsAlive.Value;
            }
        }

        protected bool IsCompletedBoostAttack { get; set; }
        /// <summary>
        /// The countdown is frozen while the boss is dead or in Rest mode, so no limit attack can
        /// fire in those states.
        /// </summary>
        protected virtual bool CanDecrementCurrentCastTurn
        {
            get
            {
                return this.BossController.Character.IsAlive.Value && this.CurrentMode != LimitGimmickModeType.Rest;
            }
        }

        private bool CanIncrementCurretGauge { get; set; }
        private bool ShouldShowBuffEffect { get; set; }

        /// <summary>
        /// Starts each player turn by letting enemies act again and clearing the countdown flag,
        /// which undoes the blocks set while a limit attack ran.
        /// </summary>
        public IEnumerator OnChangePalyerTurn()
        {
            this.BattleManager.Battle.LimitGimmick.CanExecuteEnemyAttack = true;
            this.BattleManager.Battle.LimitGimmick.CanExecuteEnemyBurstAttack = true;
            this.BattleManager.Battle.LimitGimmick.CanExecuteEnemySkill = true;
            this._isUpdatedCastTurn = false;
            yield break;
        }

        /// <summary>
        /// Turns gauge input back on, even when the countdown itself does not move.
        /// </summary>
        public IEnumerator OnDecrementCurrentCastTurn()
        {
            this.CanIncrementCurretGauge = true;

            if (!this.CanDecrementCurrentCastTurn)
            {
                yield break;
            }
            
            // The countdown stops at 1 and never reaches 0 here. From 2 it drops to 1 and sets the
            // flag. At 1 it stays put with the flag clear, and OnChangeEnemyTurn fires the attack
            // on that enemy turn.
            if (this.CurrentCastTurn.Value - 1 != 0)
            {
                this.CurrentCastTurn.Value -= 1;
                this._isUpdatedCastTurn = true;
            }
        }

        public IEnumerator OnChangeEnemyTurn()
        {
            // A mode change into Boost or Rest shows a single buff effect at the start of the next
            // enemy turn. Boost uses the boost buff effect and Rest uses the status-back effect.
            if (this.CurrentMode != LimitGimmickModeType.Normal && this.ShouldShowBuffEffect)
            {
                int buffEffectId = this.CurrentMode == LimitGimmickModeType.Boost ? BattleConst.LimitBoostBuffEffectId : BattleConst.LimitRestStatusBackEffectId;
                SingletonMonoBehaviour<LimitGimmickSpawner>.Instance.Spawn(buffEffectId, this.BossController.BasePosition);
                yield return BattleYielders.WaitForSeconds(3.0f);
                this.ShouldShowBuffEffect = false;
            }

            if (!this.CanDecrementCurrentCastTurn || this._isUpdatedCastTurn)
            {
                yield break;
            }
            

            // The attack fires only when the countdown is at 1. Any higher value just passes this
            // enemy turn.
            if (this.CurrentCastTurn.Value - 1 != 0)
            {
                yield break;
            }

            yield return BattleYielders.WaitForSeconds(1.0f);

            // Blocks normal enemy attacks, burst attacks and skills, and clears queued enemy
            // motions, so the limit attack runs alone. OnChangePalyerTurn lifts the block.
            this.IsExecuting = true;
            this.BattleManager.Battle.LimitGimmick.CanExecuteEnemyAttack = false;
            this.BattleManager.Battle.LimitGimmick.CanExecuteEnemyBurstAttack = false;
            this.BattleManager.Battle.LimitGimmick.CanExecuteEnemySkill = false;
            var enemies = this.BattleManager.Enemies.Where(x => x.Character.IsAlive.Value).ToArray();

            for (int j = 0; j < enemies.Length; j++)
            {
                enemies[j].Attack.ResetMotionQueue();
            }

            // The countdown is reset before the attack plays, so subscribers already see 4 during
            // the animation.
            this.CurrentCastTurn.Value = 4;

            // Boost mode picks the super title and the max attack type. Normal uses the regular
            // ones.
            var attackName = this.CurrentMode == LimitGimmickModeType.Boost
                ? this.LimitGimmickMaster.SuperLimitAttackSliceTitle
                : this.LimitGimmickMaster.LimitAttackSliceTitle;

            var attackType = this.CurrentMode == LimitGimmickModeType.Boost
                ? CharacterAttackType.リミットアタックmax
                : CharacterAttackType.リミットアタック;

            yield return this.BattleManager.StartCoroutine(this.InhaleOrbLimitAttack(attackType));

            yield return BattleYielders.WaitForSeconds(1.2f);

            this.BattleManager.BurstAttackState.BurstAttackCutIns[PlayerType.Enemy].SetCharacter(
                this.BossController.Character,
                this.BossController.Character.DeckPosition,
                attackName,
                attackType);

            // Waits for the enemy cut-in. TakeUntil on the first end animation event completes the
            // sequence and lets the coroutine go on.
            yield return this.BattleManager.BurstAttackState.BurstAttackCutIns[PlayerType.Enemy].OnCutInStartAnimationEventAsObservable()
                .Do(_ => this.BattleManager.AnimationPause())
                .TakeUntil(this.BattleManager.BurstAttackState.BurstAttackCutIns[PlayerType.Enemy].OnCutInEndAnimationEventAsObservable()
                .First())
                .Do(_ => this.BattleManager.AnimationResume()).StartAsCoroutine();

            yield return BattleYielders.WaitForSeconds(0.2f);

            this.ExecuteLimitAnimation();
            SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogLimitAttack(BossController.Character.CharacterName,
                attackName, this.CurrentMode == LimitGimmickModeType.Boost ? "リミットアタックマックス" : "リミットアタック");

            // Polls each frame until the completion callback passed to Spawn in
            // ExecuteLimitAnimation sets IsCompletedBoostAttack. The flag is then cleared for the
            // next attack.
            while(!this.IsCompletedBoostAttack)
            {
                yield return null;
            }

            this.IsCompletedBoostAttack = false;
            this.IsExecuting = false;
        }

        /// <summary>
        /// Adds damage to the gauge until it reaches BorderDamage. For example, with a border of
        /// 10000, a gauge of 9000 and 1500 added, the mode advances (Normal to Boost, Boost to
        /// Rest, Rest to Normal) and the extra 500 is dropped.
        /// </summary>
        public void IncrementCurretGauge(int addDamage)
        {
            if (!this.CanIncrementCurretGauge)
            {
                return;
            }

            if (this.CurrentGaugeValue.Value + addDamage >= this.BorderDamage)
            {
                switch (this.CurrentMode)
                {
                    case LimitGimmickModeType.Normal:
                        this.SetCurrentMode(LimitGimmickModeType.Boost);
                        break;
                    case LimitGimmickModeType.Boost:
                        this.SetCurrentMode(LimitGimmickModeType.Rest);
                        break;
                    case LimitGimmickModeType.Rest:
                        this.SetCurrentMode(LimitGimmickModeType.Normal);
                        break;
                }

                // Once the border is reached, further damage is ignored until
                // OnDecrementCurrentCastTurn turns input back on. This allows at most one mode
                // change per round.
                this.CanIncrementCurretGauge = false;
                // Subscribers get a full-gauge value first and then the reset to 0.
                this.CurrentGaugeValue.Value = this.BorderDamage;
                this.CurrentGaugeValue.Value = 0;
            }
            else
            {
                this.CurrentGaugeValue.Value += addDamage;
            }
        }

        /// <summary>
        /// Sets the mode and gauge value directly, without the border check. A mode change here
        /// still logs and can still queue the buff effect.
        /// </summary>
        public void SetCurrentGauge(LimitGimmickModeType modeType, int currentGaugeValue)
        {
            this.SetCurrentMode(modeType);
            this.CurrentGaugeValue.Value = currentGaugeValue;
        }

        /// <summary>
        /// Logs only on a real change and queues the buff effect only for Boost or Rest. Setting
        /// the same mode again changes nothing else.
        /// </summary>
        private void SetCurrentMode(LimitGimmickModeType modeType)
        {
            if (this.CurrentMode != modeType)
            {
                this.ShouldShowBuffEffect = this.CurrentMode != modeType && modeType != LimitGimmickModeType.Normal;
                SingletonMonoBehaviour<UIRootManager>.Instance.BattleLog.CreateLogLimitMode(this.LimitGimmickMaster.Name, modeType.ToString());
            }

            this.CurrentMode = modeType;
        }

        /// <summary>
        /// Converts through viewport coordinates, so a point at the boss's spot on screen lands at
        /// the same spot on the UI camera.
        /// </summary>
        private Vector3 MainCameraWorldPositionToUiCameraWorldPosition(Vector3 worldPositionForMainCamera)
        {
            var viewprotPointerOfMainCamera = Camera.main.WorldToViewportPoint(worldPositionForMainCamera);
            return this._uiCamera.ViewportToWorldPoint(viewprotPointerOfMainCamera);
        }

        /// <summary>
        /// Only the two limit attack types play orbs. For any other type the coroutine ends at
        /// once.
        /// </summary>
        protected IEnumerator InhaleOrbLimitAttack(CharacterAttackType limitAttackType)
        {
            if (limitAttackType != CharacterAttackType.リミットアタック && limitAttackType != CharacterAttackType.リミットアタックmax)
            {
                yield break;
            }

            // Three ramp orbs are spawned hidden on gauge dots 0, 1 and 2. Each stays hidden until
            // its own delay in OrbAnimationAsync has passed. Building a new Vector3 from x and y
            // sets z to 0.
            var leftWorldPoisition = this._dotRectTransforms[0].transform.position;
            var rampLeftPosition = new Vector3(leftWorldPoisition.x, this._dotRectTransforms[0].transform.position.y);
            var rampLeft = SingletonMonoBehaviour<LimitGimmickSpawner>.Instance.Spawn(BattleConst.LimitRampOrbEffectId, rampLeftPosition);
            rampLeft.gameObject.SetActive(false);

            var centerWorldPosition = this._dotRectTransforms[1].transform.position;
            var rampCenterPosition = new Vector3(centerWorldPosition.x, this._dotRectTransforms[1].transform.position.y);
            var rampCenter = SingletonMonoBehaviour<LimitGimmickSpawner>.Instance.Spawn(BattleConst.LimitRampOrbEffectId, rampCenterPosition);
            rampCenter.gameObject.SetActive(false);

            var rightWorldPosition = this._dotRectTransforms[2].transform.position;
            var rampRightPosition = new Vector3(rightWorldPosition.x, this._dotRectTransforms[2].transform.position.y);
            var rampRight = SingletonMonoBehaviour<LimitGimmickSpawner>.Instance.Spawn(BattleConst.LimitRampOrbEffectId, rampRightPosition);
            rampRight.gameObject.SetActive(false);

            // The boss anchor sits 0.7 units above its base position and is mapped into UI camera
            // space for the attack text.
            var bossPosition = MainCameraWorldPositionToUiCameraWorldPosition(this.BossController.BasePosition + new Vector3(0.0f, 0.7f));
            var textEffectId = limitAttackType == CharacterAttackType.リミットアタック ? BattleConst.LimitAttackTextEffectId : BattleConst.LimitMaxTextEffectId;
            var text = SingletonMonoBehaviour<LimitGimmickSpawner>.Instance.Spawn(textEffectId, bossPosition);
            text.gameObject.SetActive(true);

            // FromCoroutine is lazy, so none of the three orb animations starts until WhenAll
            // subscribes. Their delays of 0, 0.1 and 0.2 seconds stagger them from left to right.
            var left = Observable.FromCoroutine<Unit>(
                observer => this.OrbAnimationAsync(observer, rampLeft.gameObject, rampLeftPosition + this.RampTopPositionOffsets[1], 0.0f));

            var center = Observable.FromCoroutine<Unit>(
                observer => this.OrbAnimationAsync(observer, rampCenter.gameObject, rampCenterPosition + this.RampTopPositionOffsets[2], 0.1f));

            var right = Observable.FromCoroutine<Unit>(
                observer => this.OrbAnimationAsync(observer, rampRight.gameObject, rampRightPosition + this.RampTopPositionOffsets[3], 0.2f));

            IObservable<Unit>[] observables;

            if (limitAttackType == CharacterAttackType.リミットアタック)
            {
                observables = new IObservable<Unit>[] { left, center, right };
            }
            else
            {
                // The max attack also plays a gauge effect and adds a fourth orb from the raid
                // gauge. Its 1.2 second delay makes it arrive after the three dot orbs.
                var gaugePosition = this._raidGaugeRectTransform.transform.position;
                var gaugeOrbPosition = new Vector3(gaugePosition.x, this._raidGaugeRectTransform.transform.position.y);
                SingletonMonoBehaviour<LimitGimmickSpawner>.Instance.Spawn(BattleConst.LimitMaxGaugeEffectId, gaugeOrbPosition);
                var gaugeOrb = SingletonMonoBehaviour<LimitGimmickSpawner>.Instance.Spawn(BattleConst.LimitGaugeOrbEffectId, gaugeOrbPosition);
                gaugeOrb.gameObject.SetActive(false);

                var gauge = Observable.FromCoroutine<Unit>(
                    observer => this.OrbAnimationAsync(observer, gaugeOrb.gameObject, gaugeOrbPosition + new Vector3(0.2f, 1.4f), 1.2f));

                observables = new IObservable<Unit>[] { left, center, right, gauge };
            }

            // Completes when every orb animation has sent OnCompleted. An OnError from any orb
            // ends the wait early.
            yield return Observable.WhenAll(observables).StartAsCoroutine();
        }

        /// <summary>
        /// Moves one orb in two eased phases. It first rises to topPosition over 0.2475 seconds,
        /// then flies to the boss over 0.0825 seconds. It signals the observer once at the end.
        /// </summary>
        private IEnumerator OrbAnimationAsync(IObserver<Unit> observer, GameObject effect, Vector3 topPosition, float delay)
        {
            yield return BattleYielders.WaitForSeconds(delay);

            effect.SetActive(true);
            yield return null;

            // The boss target is read once, after the orb appears. Boss movement during the flight
            // is not followed.
            var enemyPosition = MainCameraWorldPositionToUiCameraWorldPosition(this.BossController.BasePosition + new Vector3(0.0f, 0.7f));

            float startTime = Time.time;
            float currentTime = Time.time;

            float duration = 0.2475f;

            IEasingFunction startFunctionX = EasingFunctionFactory.Create(EaseType.EaseOutSine);
            IEasingFunction startFunctionY = EasingFunctionFactory.Create(EaseType.EaseInQuad);

            Vector3 startPosition = effect.transform.position;
            Vector3 endPosition = topPosition;

            while (currentTime < startTime + duration)
            {
                try
                {
                    // Progress comes from the time summed from Time.deltaTime over the duration.
                    // For example, 0.099 seconds in gives 0.4, used for both axes with different
                    // easings.
                    var percentage = (currentTime - startTime) / duration;

                    var positionX = startFunctionX.Calculate(startPosition.x, endPosition.x, percentage);
                    var positionY = startFunctionY.Calculate(startPosition.y, endPosition.y, percentage);

                    effect.transform.position = new Vector3(positionX, positionY);

                    currentTime += Time.deltaTime;
                }
                catch (Exception ex)
                {
                    // Errors go to the observer instead of being thrown, so WhenAll in
                    // InhaleOrbLimitAttack receives them.
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            // The second phase starts from wherever the first phase left the orb.
            startTime = Time.time;
            currentTime = Time.time;

            duration = 0.0825f;

            IEasingFunction endFunctionX = EasingFunctionFactory.Create(EaseType.EaseOutCirc);
            IEasingFunction endFunctionY = EasingFunctionFactory.Create(EaseType.Linear);

            startPosition = effect.transform.position;
            endPosition = enemyPosition;

            while (currentTime < startTime + duration)
            {
                try
                {
                    var percentage = (currentTime - startTime) / duration;

                    var positionX = endFunctionX.Calculate(startPosition.x, endPosition.x, percentage);
                    var positionY = endFunctionY.Calculate(startPosition.y, endPosition.y, percentage);

                    effect.transform.position = new Vector3(positionX, positionY);

                    currentTime += Time.deltaTime;
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                    yield break;
                }

                yield return null;
            }

            // OnCompleted after OnNext is what lets WhenAll finish.
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>
        /// Called by the spawned limit effect, so each subclass decides what its attack does.
        /// </summary>
        protected abstract void Fire();

        /// <summary>
        /// Boost mode uses the super boost effect and every other mode uses the boost effect. The
        /// completion callback releases the wait loop in OnChangeEnemyTurn.
        /// </summary>
        protected virtual void ExecuteLimitAnimation()
        {
            var effectId = this.CurrentMode == LimitGimmickModeType.Boost
                ? this.SuperBoostAttackEffectId
                : this.BoostAttackEffectId;

            SingletonMonoBehaviour<LimitGimmickSpawner>.Instance.Spawn(
                effectId,
                this.LimitAttackEffectPosition,
                this.Fire,
                () =>
                {
                    this.IsCompletedBoostAttack = true;
                });
        }

        public abstract Action<BattleArithmeticParameter> AttackCalculateAction { get; protected set; }
        public abstract Vector3 LimitAttackEffectPosition { get; }
        public virtual void OnLimitAttackExecuteAnimationEvent(){}
        public virtual void OnLimitAttackEndAnimationEvent(){ }
        public virtual void OnLimitAttackEffectSeAnimationEvent() { }
    }
}
