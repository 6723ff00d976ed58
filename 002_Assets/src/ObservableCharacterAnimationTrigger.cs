/*
 * Connects a battle character's animation to the rest of the battle code in two directions.
 * Outgoing, each private handler pushes its value into a UniRx subject that is created on demand.
 * Through these subjects, camera shakes, slow motion, burst and limit cues, background colour
 * changes, shots and attack start or end reach whoever subscribed through the matching
 * AsObservable method. Incoming, the public Execute methods start an action on the nested
 * BattleCharacterAnimation only when it is idle, which records the state and raises an Animator
 * parameter. Run, guard, damage and dying end themselves after AnimationTime seconds, while
 * attack, burst and limit attacks stay active until ExecuteIdle resets everything. When the
 * component is destroyed, every subject that was created is completed.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using static Assets.Scripts.Core.BattleConst;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Const;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// DisallowMultipleComponent stops Unity from adding a second copy to the same GameObject, so one
/// set of subjects serves every handler on that object.
/// </summary>
[DisallowMultipleComponent]
public class ObservableCharacterAnimationTrigger : ObservableTriggerBase
{
    public BattleConstBase.PlayerType PlayerType;

    /// <summary>
    /// Each subject stays null until its AsObservable accessor is first called, and the matching
    /// private handler emits nothing while it is null, so a cue raised before anyone subscribes is
    /// dropped rather than queued.
    /// </summary>
    private Subject<Unit> _onCameraHorizontalFixedShake;
    private Subject<Unit> _onCameraVerticalFixedShake;
    private Subject<AnimationPlayType> _onCameraHorizontalShake;
    private Subject<AnimationPlayType> _onCameraVerticalShake;
    private Subject<CameraAnimation.ShakeType> _onVerticalHorizontalFixedShake;
    private Subject<float> _onSlowStartAnimationEvent;
    private Subject<Unit> _onSlowEndAnimationEvent;
    private Subject<Unit> _onBurstAttackResetCamera;
    private Subject<Unit> _onBurstAttackHomePositionCamera;
    private Subject<Unit> _onBurstAttackForwardCamera;
    private Subject<Unit> _onBurstAttackBackwardCamera;
    private Subject<Unit> _onBurstAttackExecuteAnimationEvent;
    private Subject<Unit> _onBurstAttackEndAnimationEvent;
    private Subject<Unit> _onBurstAttackAuraSeAnimationEvent;
    private Subject<Unit> _onBurstAttackEffectSeAnimationEvent;
    private Subject<Unit> _onLimitAttackEffectSeAnimationEvent;
    private Subject<Unit> _onLimitAttackExecuteAnimationEvent;
    private Subject<Unit> _onLimitAttackEndAnimationEvent;
    private Subject<BackGroundColorType> _onChangeBackGroundColor;
    private Subject<Unit> _onAttackExecuteAnimationEvent;
    private Subject<int> _onAttackEndAnimationEvent;
    private Subject<string> _onShot;
    /// <summary>アニメーションループ秒数</summary>
    [Tooltip("アニメーションループ秒数")]
    public float AnimationTime = 3f;

    private Subject<Unit> _onBurstDamage;

    /// <summary>
    /// Reads through to the nested state machine, so it is true only before any action starts, or
    /// after that action's End method or OnIdle has run.
    /// </summary>
    public bool IsIdle { get { return CharacterAnimation.IsIdle; } }

    /// <summary>
    /// Holds the single state machine that IsIdle and every Execute method dereference, so it must
    /// be set before any of them is called.
    /// </summary>
    private BattleCharacterAnimation CharacterAnimation { get; set; }

    /// <summary>
    /// Like every accessor below, this creates the subject on the first call and returns the same
    /// instance afterwards, so all subscribers share one stream.
    /// </summary>
    public IObservable<string> OnShotAsObservable() { return _onShot ?? (_onShot = new Subject<string>()); }

    // カメラ表示
    // --------------------------------------------------------------

    // 左右固定カメラ揺れ
    public IObservable<Unit> OnCameraHorizontalFixedShakeAsObservable() { return _onCameraHorizontalFixedShake ?? (_onCameraHorizontalFixedShake = new Subject<Unit>()); }
    // 上下固定カメラ揺れ
    public IObservable<Unit> OnCameraVerticalFixedShakeAsObservable() { return _onCameraVerticalFixedShake ?? (_onCameraVerticalFixedShake = new Subject<Unit>()); }
    // 左右カメラ揺れ
    public IObservable<AnimationPlayType> OnCameraHorizontalShakeAsObservable() { return _onCameraHorizontalShake ?? (_onCameraHorizontalShake = new Subject<AnimationPlayType>()); }
    // 上下カメラ揺れ
    public IObservable<AnimationPlayType> OnCameraVerticalShakeAsObservable() { return _onCameraVerticalShake ?? (_onCameraVerticalShake = new Subject<AnimationPlayType>()); }
    // 上下左右固定 カメラ揺れ
    public IObservable<CameraAnimation.ShakeType> OnVerticalHorizontalFixedShakeAsObservable() { return _onVerticalHorizontalFixedShake ?? (_onVerticalHorizontalFixedShake = new Subject<CameraAnimation.ShakeType>()); }

    // 短縮スロー開始
    public IObservable<float> OnSlowStartAnimationEventAsObservable() { return _onSlowStartAnimationEvent ?? (_onSlowStartAnimationEvent = new Subject<float>()); }
    // 短縮スロー終了
    public IObservable<Unit> OnSlowEndAnimationEventAsObservable() { return _onSlowEndAnimationEvent ?? (_onSlowEndAnimationEvent = new Subject<Unit>()); }

    // バースト
    // --------------------------------------------------------------
    // カメラの座標を調整する
    public IObservable<Unit> OnBurstAttackResetCameraAsObservable() { return _onBurstAttackResetCamera ?? (_onBurstAttackResetCamera = new Subject<Unit>()); }
    // カメラをホームポジションへ
    public IObservable<Unit> OnBurstAttackHomePositionCameraAsObservable() { return _onBurstAttackHomePositionCamera ?? (_onBurstAttackHomePositionCamera = new Subject<Unit>()); }
    // カメラを先頭へ
    public IObservable<Unit> OnBurstAttackForwardCameraAsObservable() { return _onBurstAttackForwardCamera ?? (_onBurstAttackForwardCamera = new Subject<Unit>()); }
    // カメラを最後尾へ
    public IObservable<Unit> OnBurstAttackBackwardCameraAsObservable() { return _onBurstAttackBackwardCamera ?? (_onBurstAttackBackwardCamera = new Subject<Unit>()); }
    // バースト攻撃＆アニメーションを実行
    public IObservable<Unit> OnBurstAttackExecuteAnimationEventAsObservable() { return _onBurstAttackExecuteAnimationEvent ?? (_onBurstAttackExecuteAnimationEvent = new Subject<Unit>()); }
    // バースト終了
    public IObservable<Unit> OnBurstAttackEndAnimationEventAsObservable() { return _onBurstAttackEndAnimationEvent ?? (_onBurstAttackEndAnimationEvent = new Subject<Unit>()); }
    // バーストSeAura
    public IObservable<Unit> OnBurstAttackAuraSeAnimationEventAsObservable() { return _onBurstAttackAuraSeAnimationEvent ?? (_onBurstAttackAuraSeAnimationEvent = new Subject<Unit>()); }
    // バーストSeEffect
    public IObservable<Unit> OnBurstAttackEffectSeAnimationEventAsObservable() { return _onBurstAttackEffectSeAnimationEvent ?? (_onBurstAttackEffectSeAnimationEvent = new Subject<Unit>()); }

    // リミット
    // --------------------------------------------------------------
    // リミットSeEffect
    public IObservable<Unit> OnLimitAttackEffectSeAnimationEventAsObservable() { return _onLimitAttackEffectSeAnimationEvent ?? (_onLimitAttackEffectSeAnimationEvent = new Subject<Unit>()); }
    // リミット攻撃＆アニメーションを実行
    public IObservable<Unit> OnLimitAttackExecuteAnimationEventAsObservable() { return _onLimitAttackExecuteAnimationEvent ?? (_onLimitAttackExecuteAnimationEvent = new Subject<Unit>()); }
    // リミット終了
    public IObservable<Unit> OnLimitAttackEndAnimationEventAsObservable() { return _onLimitAttackEndAnimationEvent ?? (_onLimitAttackEndAnimationEvent = new Subject<Unit>()); }

    // 背景色変更
    public IObservable<BackGroundColorType> OnChangeBackGroundColorAsObservable() { return _onChangeBackGroundColor ?? (_onChangeBackGroundColor = new Subject<BackGroundColorType>()); }
    
    // 攻撃
    // --------------------------------------------------------------
    /// <summary>
    /// 攻撃＆アニメーションを実行
    /// </summary>
    public IObservable<Unit> OnAttackExecuteAnimationEventAsObservable()
    {
        return _onAttackExecuteAnimationEvent ?? (_onAttackExecuteAnimationEvent = new Subject<Unit>());
    }

    /// <summary>
    /// 攻撃終了
    /// </summary>
    public IObservable<int> OnAttackEndAnimationEventAsObservable()
    {
        // The int each subscriber receives is the attack count handed to
        // OnAttackEndAnimationEvent.
        return _onAttackEndAnimationEvent ?? (_onAttackEndAnimationEvent = new Subject<int>());
    }

    
    // バーストダメージ
    // --------------------------------------------------------------
    /// <summary>
    /// バーストダメージ開始
    /// </summary>
    public IObservable<Unit> OnBurstDamageAsObservable()
    {
        return _onBurstDamage ?? (_onBurstDamage = new Subject<Unit>());
    }

    /// <summary>
    /// None of the handlers below is called inside this class. Unity can call methods by name, as
    /// it does for animation events. Each handler forwards its argument only if a subscriber has
    /// already created the subject.
    /// </summary>
    private void OnShot(string dirName)
    {
        // The string is passed unchanged to subscribers of OnShotAsObservable.
        if (_onShot != null) _onShot.OnNext(dirName);
    }

    private void OnBurstDamage()
    {
        if (_onBurstDamage != null) _onBurstDamage.OnNext(Unit.Default);
    }

    private void OnCameraHorizontalFixedShake()
    {
        if (_onCameraHorizontalFixedShake != null) _onCameraHorizontalFixedShake.OnNext(Unit.Default);
    }

    private void OnCameraVerticalFixedShake()
    {
        if (_onCameraVerticalFixedShake != null) _onCameraVerticalFixedShake.OnNext(Unit.Default);
    }

    /// <summary>
    /// The int is cast straight to AnimationPlayType with no range check, so a number outside the
    /// enum's named members still reaches subscribers as an unnamed enum value.
    /// </summary>
    private void OnCameraHorizontalShake(int playType)
    {
        if (_onCameraHorizontalShake != null) _onCameraHorizontalShake.OnNext((AnimationPlayType)playType);
    }

    private void OnCameraVerticalShake(int playType)
    {
        if (_onCameraVerticalShake != null) _onCameraVerticalShake.OnNext((AnimationPlayType)playType);
    }

    /// <summary>
    /// Unlike its neighbours, this handler is public, so other code can raise the fixed shake
    /// directly. The int is cast to CameraAnimation.ShakeType without any range check.
    /// </summary>
    public void OnVerticalHorizontalFixedShake(int shakeType)
    {
        if (_onVerticalHorizontalFixedShake != null) _onVerticalHorizontalFixedShake.OnNext((CameraAnimation.ShakeType)shakeType);
    }

    /// <summary>
    /// The speed is forwarded as given. The matching end cue comes separately from
    /// OnSlowEndAnimationEvent, and nothing here pairs the two or checks their order.
    /// </summary>
    private void OnSlowStartAnimationEvent(float speed)
    {
        if (_onSlowStartAnimationEvent != null) _onSlowStartAnimationEvent.OnNext(speed);
    }
    private void OnSlowEndAnimationEvent()
    {
        if (_onSlowEndAnimationEvent != null) _onSlowEndAnimationEvent.OnNext(Unit.Default);
    }
    /// <summary>
    /// This handler and the three below each carry no data; subscribers learn only that the cue
    /// happened.
    /// </summary>
    private void OnBurstAttackResetCamera()
    {
        if (_onBurstAttackResetCamera != null) _onBurstAttackResetCamera.OnNext(Unit.Default);
    }

    private void OnBurstAttackHomePositionCamera()
    {
        if (_onBurstAttackHomePositionCamera != null) _onBurstAttackHomePositionCamera.OnNext(Unit.Default);
    }
    private void OnBurstAttackForwardCamera()
    {
        if (_onBurstAttackForwardCamera != null) _onBurstAttackForwardCamera.OnNext(Unit.Default);
    }
    private void OnBurstAttackBackwardCamera()
    {
        if (_onBurstAttackBackwardCamera != null) _onBurstAttackBackwardCamera.OnNext(Unit.Default);
    }

    /// <summary>
    /// Only raises the cue for subscribers; the state machine's burst state is not changed here and
    /// stays set until OnIdle or OnBurstAttackEnd runs.
    /// </summary>
    private void OnBurstAttackExecuteAnimationEvent()
    {
        if (_onBurstAttackExecuteAnimationEvent != null) _onBurstAttackExecuteAnimationEvent.OnNext(Unit.Default);
    }

    private void OnBurstAttackEndAnimationEvent()
    {
        if (_onBurstAttackEndAnimationEvent != null) _onBurstAttackEndAnimationEvent.OnNext(Unit.Default);
    }

    private void OnBurstAttackAuraSeAnimationEvent()
    {
        if (_onBurstAttackAuraSeAnimationEvent != null) _onBurstAttackAuraSeAnimationEvent.OnNext(Unit.Default);
    }

    private void OnBurstAttackEffectSeAnimationEvent()
    {
        if (_onBurstAttackEffectSeAnimationEvent != null) _onBurstAttackEffectSeAnimationEvent.OnNext(Unit.Default);
    }

    private void OnLimitAttackEffectSeAnimationEvent()
    {
        if (_onLimitAttackEffectSeAnimationEvent != null) _onLimitAttackEffectSeAnimationEvent.OnNext(Unit.Default);
    }

    private void OnLimitAttackExecuteAnimationEvent()
    {
        if (_onLimitAttackExecuteAnimationEvent != null) _onLimitAttackExecuteAnimationEvent.OnNext(Unit.Default);
    }

    private void OnLimitAttackEndAnimationEvent()
    {
        if (_onLimitAttackEndAnimationEvent != null) _onLimitAttackEndAnimationEvent.OnNext(Unit.Default);
    }

    /// <summary>
    /// The int is cast to BackGroundColorType without any range check, the same as the shake
    /// handlers.
    /// </summary>
    private void OnChangeBackGroundColor(int colorType)
    {
        if (_onChangeBackGroundColor != null) _onChangeBackGroundColor.OnNext((BackGroundColorType)colorType);
    }

    private void OnAttackExecuteAnimationEvent()
    {
        if (_onAttackExecuteAnimationEvent != null)
        {
            _onAttackExecuteAnimationEvent.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// attackCount goes unchanged to OnAttackEndAnimationEventAsObservable subscribers. The
    /// Animator's CurrentAttackCount is set separately, in OnAttackStart.
    /// </summary>
    private void OnAttackEndAnimationEvent(int attackCount)
    {
        if (_onAttackEndAnimationEvent != null)
        {
            _onAttackEndAnimationEvent.OnNext(attackCount);
        }
    }

    /// <summary>
    /// ObservableTriggerBase calls this when the component is destroyed. Completing each existing
    /// subject lets subscribers run their OnCompleted and release their subscriptions. Subjects
    /// that were never requested are still null and are skipped.
    /// </summary>
    protected override void RaiseOnCompletedOnDestroy()
    {
        if (_onShot != null) _onShot.OnCompleted();
        if (_onBurstDamage != null) _onBurstDamage.OnCompleted();
        if (_onCameraHorizontalFixedShake != null) _onCameraHorizontalFixedShake.OnCompleted();
        if (_onCameraVerticalFixedShake != null) _onCameraVerticalFixedShake.OnCompleted();
        if (_onCameraHorizontalShake != null) _onCameraHorizontalShake.OnCompleted();
        if (_onCameraVerticalShake != null) _onCameraVerticalShake.OnCompleted();
        if (_onVerticalHorizontalFixedShake != null) _onVerticalHorizontalFixedShake.OnCompleted();
        if (_onSlowStartAnimationEvent != null) _onSlowStartAnimationEvent.OnCompleted();
        if (_onSlowEndAnimationEvent != null) _onSlowEndAnimationEvent.OnCompleted();
        if (_onBurstAttackResetCamera != null) _onBurstAttackResetCamera.OnCompleted();
        if (_onBurstAttackHomePositionCamera != null) _onBurstAttackHomePositionCamera.OnCompleted();
        if (_onBurstAttackForwardCamera != null) _onBurstAttackForwardCamera.OnCompleted();
        if (_onBurstAttackBackwardCamera != null) _onBurstAttackBackwardCamera.OnCompleted();
        if (_onBurstAttackExecuteAnimationEvent != null) _onBurstAttackExecuteAnimationEvent.OnCompleted();
        if (_onBurstAttackEndAnimationEvent != null) _onBurstAttackEndAnimationEvent.OnCompleted();
        if (_onBurstAttackAuraSeAnimationEvent != null) _onBurstAttackAuraSeAnimationEvent.OnCompleted();
        if (_onBurstAttackEffectSeAnimationEvent != null) _onBurstAttackEffectSeAnimationEvent.OnCompleted();
        if (_onLimitAttackEffectSeAnimationEvent != null) _onLimitAttackEffectSeAnimationEvent.OnCompleted();
        if (_onLimitAttackExecuteAnimationEvent != null) _onLimitAttackExecuteAnimationEvent.OnCompleted();
        if (_onLimitAttackEndAnimationEvent != null) _onLimitAttackEndAnimationEvent.OnCompleted();
        if (_onChangeBackGroundColor != null) _onChangeBackGroundColor.OnCompleted();
        if (_onAttackExecuteAnimationEvent != null) _onAttackExecuteAnimationEvent.OnCompleted();
        if (_onAttackEndAnimationEvent != null) _onAttackEndAnimationEvent.OnCompleted();
    }

    /// <summary>
    /// This is not gated on IsIdle, which makes it the one way to interrupt a running action. It
    /// clears every Animator flag, zeroes the attack count and returns the state to Idle.
    /// </summary>
    public void ExecuteIdle()
    {
        CharacterAnimation.OnIdle();
    }

    /// <summary>
    /// The request is ignored silently when another action is running. No timed end is scheduled,
    /// so the state stays Attack until ExecuteIdle runs. Until then, every Execute call except
    /// ExecuteIdle is refused.
    /// </summary>
    public void ExecuteAttack(int currentAttackCount)
    {
        if (!CharacterAnimation.IsIdle) return;

        CharacterAnimation.OnAttackStart(currentAttackCount);
    }

    /// <summary>
    /// Like ExecuteAttack, it has no timed end, so the burst state holds until ExecuteIdle resets
    /// it.
    /// </summary>
    public void ExecuteBurstAttack()
    {
        if (!CharacterAnimation.IsIdle) return;

        CharacterAnimation.OnBurstAttackStart();
    }

    /// <summary>
    /// isMax chooses which of the two limit flags is raised. For example, false raises
    /// IsLimitAttack1 and true raises IsLimitAttack2. The state holds until ExecuteIdle runs.
    /// </summary>
    public void ExecuteLimitAttack(bool isMax)
    {
        if (!CharacterAnimation.IsIdle) return;

        CharacterAnimation.OnLimitAttackStart(isMax);
    }

    /// <summary>
    /// With the default AnimationTime of 3, ExecuteRun at t=0 leaves IsIdle false until about t=3,
    /// when OnRunEnd sets Idle. An ExecuteAttack at t=1 is therefore dropped.
    /// </summary>
    public void ExecuteRun()
    {
        if (!CharacterAnimation.IsIdle) return;

        CharacterAnimation.OnRunStart();

        // The wait and the end callback run as a coroutine owned by this component. Unity stops a
        // component's coroutines when its GameObject is deactivated or destroyed, so in that case
        // the end call does not happen.
        StartCoroutine(MonoBehaviourExtensions.WaitCoroutine(this, BattleYielders.WaitForSeconds(AnimationTime), () => CharacterAnimation.OnRunEnd()));
    }

    /// <summary>
    /// Follows the same pattern as ExecuteRun: gate on idle, raise IsGuard, and clear it after
    /// AnimationTime seconds.
    /// </summary>
    public void ExecuteGuard()
    {
        if (!CharacterAnimation.IsIdle) return;

        CharacterAnimation.OnGuardStart();

        StartCoroutine(MonoBehaviourExtensions.WaitCoroutine(this, BattleYielders.WaitForSeconds(AnimationTime), () => CharacterAnimation.OnGuardEnd()));
    }

    /// <summary>
    /// Follows the same timed pattern, with IsDamage cleared and the state set back to Idle after
    /// AnimationTime seconds.
    /// </summary>
    public void ExecuteDamage()
    {
        if (!CharacterAnimation.IsIdle) return;

        CharacterAnimation.OnDamageStart();

        StartCoroutine(MonoBehaviourExtensions.WaitCoroutine(this, BattleYielders.WaitForSeconds(AnimationTime), () => CharacterAnimation.OnDamageEnd()));
    }

    /// <summary>
    /// Dying also returns to Idle after AnimationTime, just like run, guard and damage. It is not a
    /// permanent state here.
    /// </summary>
    public void ExecuteDying()
    {
        if (!CharacterAnimation.IsIdle) return;

        CharacterAnimation.OnDyingStart();

        StartCoroutine(MonoBehaviourExtensions.WaitCoroutine(this, BattleYielders.WaitForSeconds(AnimationTime), () => CharacterAnimation.OnDyingEnd()));
    }

    /// <summary>
    /// Stores a method name, a display label and arguments for a field. As a PropertyAttribute, it
    /// is the kind Unity hands to a custom property drawer. AllowMultiple lets one field carry
    /// several of these attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public sealed class ButtonAttribute : PropertyAttribute
    {

        public string Function
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public object[] Parameters
        {
            get;
            private set;
        }

        /// <summary>
        /// Because of params, callers can list any number of arguments after the label. With none,
        /// Parameters is an empty array, not null.
        /// </summary>
        public ButtonAttribute(string function, string name, params object[] parameters)
        {
            Function = function;
            Name = name;
            Parameters = parameters;
        }
    }

    /// <summary>
    /// A state machine over one Animator that holds a single StateType. Each Start method sets its
    /// state and raises its flag. Each End method clears that flag and sets Idle, whatever state
    /// was current.
    /// </summary>
    public class BattleCharacterAnimation
    {
        private enum StateType
        {
            Idle = 0,

            BurstAttack = 1,
            Attack = 2,
            Run = 3,
            Damage = 4,
            Guard = 5,
            Dying = 6,
            LimitAttack = 7
        }

        /// <summary>
        /// The only record of the current action; IsIdle reads it, and every Execute gate reads it
        /// through IsIdle.
        /// </summary>
        private StateType _state;
        private readonly Animator _selfAnimator;

        public BattleCharacterAnimation(Animator animator)
        {
            _selfAnimator = animator;
            // Starting in Idle is what lets the first Execute call through the IsIdle gate.
            _state = StateType.Idle;
        }

        public bool IsIdle { get { return _state == StateType.Idle; } }

        #region Animator

        /// <summary>
        /// These names must match the parameters in the Animator controller exactly, because
        /// SetBool and SetInteger look parameters up by name.
        /// </summary>
        private const string IsAttackParameter = "IsAttack";
        private const string CurrentAttackCountParameter = "CurrentAttackCount";
        private const string IsBurstAttackParameter = "IsBurstAttack";
        private const string IsDamageParameter = "IsDamage";
        private const string IsGuardParameter = "IsGuard";
        private const string IsRunParameter = "IsRun";
        private const string IsDyingParameter = "IsDying";
        private const string IsLimitAttack1Parameter = "IsLimitAttack1";
        private const string IsLimitAttack2Parameter = "IsLimitAttack2";

        // バースト
        // --------------------------------------------------------------
        // バースト攻撃開始
        public void OnBurstAttackStart()
        {
            // The state is set before the flag, so IsIdle reads false as soon as this method
            // returns.
            _state = StateType.BurstAttack;
            _selfAnimator.SetBool(IsBurstAttackParameter, true);
        }
        // バースト攻撃終了
        public void OnBurstAttackEnd()
        {
            _state = StateType.Idle;
            _selfAnimator.SetBool(IsBurstAttackParameter, false);
        }

        // 攻撃
        // --------------------------------------------------------------
        // 攻撃開始
        public void OnAttackStart(int currentAttackCount)
        {
            _state = StateType.Attack;
            _selfAnimator.SetBool(IsAttackParameter, true);
            // The count is written together with IsAttack so the controller sees both in the same
            // frame. OnAttackEnd writes it back to 0.
            _selfAnimator.SetInteger(CurrentAttackCountParameter, currentAttackCount);
        }
        // 攻撃終了
        public void OnAttackEnd()
        {
            _state = StateType.Idle;
            _selfAnimator.SetBool(IsAttackParameter, false);
            // Zeroing the count keeps a stale combo value from carrying over into the next
            // OnAttackStart.
            _selfAnimator.SetInteger(CurrentAttackCountParameter, 0);
        }

        // リミット攻撃
        // --------------------------------------------------------------
        // リミット攻撃開始
        public void OnLimitAttackStart(bool isMax)
        {
            _state = StateType.LimitAttack;
            // Only one of the two limit flags is raised per start. For example, isMax true sets
            // IsLimitAttack2 and leaves IsLimitAttack1 as it was.
            _selfAnimator.SetBool(!isMax ? IsLimitAttack1Parameter : IsLimitAttack2Parameter, true);
        }
        // リミット攻撃終了
        public void OnLimitAttackEnd()
        {
            _state = StateType.Idle;
            // Both flags are cleared because this end method does not know which one
            // OnLimitAttackStart raised.
            _selfAnimator.SetBool(IsLimitAttack1Parameter, false);
            _selfAnimator.SetBool(IsLimitAttack2Parameter, false);
        }

        // アイドル状態
        public void OnIdle()
        {
            _state = StateType.Idle;
            // OnAttackEnd also writes 0 to CurrentAttackCount, so this reset clears the attack
            // combo count in the animator. The burst and limit flags are cleared here as well.
            OnBurstAttackEnd();
            OnLimitAttackEnd();
            OnAttackEnd();
            // The remaining End calls clear the run, damage, guard and dying flags. After OnIdle,
            // every Animator flag is therefore false, whichever state was current.
            OnRunEnd();
            OnDamageEnd();
            OnGuardEnd();
            OnDyingEnd();
        }

        // 走る
        // --------------------------------------------------------------
        // 走る開始
        public void OnRunStart()
        {
            _state = StateType.Run;
            // Run is ended by the coroutine in ExecuteRun, or earlier by OnIdle.
            _selfAnimator.SetBool(IsRunParameter, true);
        }
        // 走る終了
        public void OnRunEnd()
        {
            _state = StateType.Idle;
            _selfAnimator.SetBool(IsRunParameter, false);
        }

        // ダメージ
        // --------------------------------------------------------------
        // ダメージ開始
        public void OnDamageStart()
        {
            _state = StateType.Damage;
            // Damage is ended by the coroutine in ExecuteDamage, or earlier by OnIdle.
            _selfAnimator.SetBool(IsDamageParameter, true);
        }
        // ダメージ終了
        public void OnDamageEnd()
        {
            _state = StateType.Idle;
            _selfAnimator.SetBool(IsDamageParameter, false);
        }

        // 守る
        // --------------------------------------------------------------
        // 守る開始
        public void OnGuardStart()
        {
            _state = StateType.Guard;
            // Guard is ended by the coroutine in ExecuteGuard, or earlier by OnIdle.
            _selfAnimator.SetBool(IsGuardParameter, true);
        }
        // 守る終了
        public void OnGuardEnd()
        {
            _state = StateType.Idle;
            _selfAnimator.SetBool(IsGuardParameter, false);
        }

        // 死ぬ
        // --------------------------------------------------------------
        // 死ぬ開始
        public void OnDyingStart()
        {
            _state = StateType.Dying;
            // Dying is ended by the coroutine in ExecuteDying, or earlier by OnIdle.
            _selfAnimator.SetBool(IsDyingParameter, true);
        }
        // 死ぬ終了
        public void OnDyingEnd()
        {
            // Clearing IsDying returns the character to Idle.
            _state = StateType.Idle;
            _selfAnimator.SetBool(IsDyingParameter, false);
        }
        #endregion
    }
}
