/*
 * Runs one battle character's attack movement, damage reactions and death timing from shared
 * per-character state. Init must run after Character, PlayerType and any layers are set, because
 * it reads them to build the parts and subscriptions. The parts it creates (animation, motion,
 * attack, burst attack, skill) are then read by AttackerMain each frame and by the damage
 * handlers. A death animation starts only from a damage call that arrives once ReserveTargetList
 * is empty, so pending hits play out first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One character on the battlefield, player or enemy. Battle.CreateInstance adds the concrete
/// controller to the character object and sets its side, Character, base position and layers;
/// Init builds its animation, motion, attack, burst attack and skill. Each frame AttackerMain runs
/// the queued attacks: run to the attack position, play the motion, run back. The character
/// clip's events arrive through ObservableCharacterAnimationTrigger.
/// </summary>
public abstract class AbstractCharacterController : MonoBehaviour
{
    /// <summary>
    /// Found or added in Init; OnBurstAttackEndAnimationEventAsObservable reads it, so that method
    /// needs Init to have run first.
    /// </summary>
    private ObservableCharacterAnimationTrigger _animationTrigger;

    /// <summary>
    /// 攻撃のために基準位置を離れている間 true
    /// </summary>
    private bool _isAttackMoving;

    /// <summary>
    /// Changed only by SetRendererEnabled; IsVisible combines it with activeInHierarchy.
    /// </summary>
    private bool _isRendererEnabled = true;

    /// <summary>
    /// Holds every subscription made in Init and SubscribeAnimationEvents; OnDestroy disposes them
    /// so no event reaches a destroyed object.
    /// </summary>
    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    #region Property

    /// <summary>
    /// Copied to the animation trigger in Init, so it must be set before Init; it also picks the
    /// camera's backward position during a burst attack.
    /// </summary>
    public BattleConstBase.PlayerType PlayerType { get; set; }

    /// <summary>
    /// Init reads its hit points, motions and skill, so it must be assigned before Init.
    /// </summary>
    public Character Character { get; set; }

    /// <summary>
    /// 基準位置（親オブジェクトの位置）
    /// </summary>
    public Vector3 BasePosition { get; set; }

    /// <summary>
    /// If still null at Init, an empty one is created; a caller that assigns one earlier keeps its
    /// own instance.
    /// </summary>
    public ReactiveProperty<string> SortingLayerName { get; set; }

    /// <summary>
    /// Init subscribes to it and writes each value to this object and all its children, inactive
    /// ones included; ClientConst.DefaultLayer is used when none was given.
    /// </summary>
    public ReactiveProperty<int> Layer { get; set; }

    /// <summary>
    /// Created by BattleActivator in Init and null before it; CharacterMotion and Attack are built
    /// from this instance.
    /// </summary>
    public CharacterAnimation CharacterAnimation { get; protected set; }

    public CharacterMotion CharacterMotion { get; protected set; }

    public Attack Attack { get; protected set; }

    /// <summary>
    /// バーストアタックを持たないキャラクターは null
    /// </summary>
    public BurstAttack BurstAttack { get; protected set; }

    /// <summary>
    /// スキルを持たないキャラクターは null
    /// </summary>
    public Skill Skill { get; protected set; }

    /// <summary>
    /// コマンドUI（プレイヤーのみ、無ければ null）
    /// </summary>
    public UICommandController CommandController { get; set; }

    /// <summary>
    /// ガード中
    /// </summary>
    public bool IsGuard { get; set; }

    /// <summary>
    /// 受けたダメージの合計
    /// </summary>
    public int CurrentTotalDamage { get; set; }

    /// <summary>
    /// 瀕死状態
    /// </summary>
    public ReactiveProperty<bool> IsDying { get; private set; }

    /// <summary>
    /// 死亡演出中
    /// </summary>
    public bool IsDeadAction { get; set; }

    /// <summary>
    /// 死亡演出が終わり非表示になった
    /// </summary>
    public bool IsCompletedDead { get; set; }

    /// <summary>
    /// 攻撃予約（攻撃が当たるまで死亡演出を待つ）
    /// </summary>
    public List<ReserveAttack> ReserveTargetList { get; private set; }

    /// <summary>
    /// 予約された攻撃ごとの予測残りHP（予約順）
    /// </summary>
    public List<PredictRestHitPoint> PredictRestHitPoints { get; private set; }

    /// <summary>
    /// 攻撃終了後に順に実行する処理（ターンの終わりに Turn が流す）
    /// </summary>
    public List<IEnumerator> AttackEndRoutines { get; private set; }

    /// <summary>
    /// HPと最大HPから瀕死かどうかを判定する
    /// </summary>
    public Func<int, Character, bool> IsDyingFunc { get; set; }

    /// <summary>
    /// Looked up on the singleton on every access rather than cached.
    /// </summary>
    protected BattleManager BattleManager
    {
        get { return SingletonMonoBehaviour<BattleManager>.Instance; }
    }

    private static CameraController BattleCamera
    {
        get { return SingletonMonoBehaviour<CameraController>.Instance; }
    }

    /// <summary>
    /// Set by the first Init call; later calls return at once.
    /// </summary>
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// HPが0
    /// </summary>
    public bool IsDied
    {
        get { return !Character.IsAlive.Value; }
    }

    public bool IsIdle
    {
        get { return CharacterAnimation.IsIdle; }
    }

    /// <summary>
    /// Exact comparison of the parent's world position; OnAttackMotionEnd keeps running backward
    /// until it is true.
    /// </summary>
    public bool IsBasePosition
    {
        get { return transform.parent.position == BasePosition; }
    }

    /// <summary>
    /// 攻撃し終えた（攻撃回数を使い切り、モーションも終わった）。倒れている、気絶しているキャラクターは攻撃しない
    /// </summary>
    public bool IsAttackEnd
    {
        get
        {
            // && binds tighter than ||, so being down or paralysed alone ends the attack;
            // otherwise no rest count, no running motion and no movement must all hold. Example:
            // RestCount 0 while the attack still executes gives false.
            return !Character.IsAlive.Value ||
                   Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.麻痺) ||
                   Attack.RestCount.Value <= 0 && !Attack.IsExecuting && !_isAttackMoving;
        }
    }

    /// <summary>
    /// 表示されている
    /// </summary>
    public bool IsVisible
    {
        get { return _isRendererEnabled && gameObject.activeInHierarchy; }
    }

    #endregion

    #region Abstract

    public abstract Vector3 ShieldBreakOffset { get; }

    public abstract Vector3 GuardAttackOffset { get; }

    public abstract GameObject ParentObject { get; }

    public abstract Transform DamagePointTotalParent { get; }

    public abstract Transform DamagePointEachParent { get; }

    public abstract float ShotOffsetX { get; }

    public abstract float Direction { get; }

    /// <summary>
    /// AttackerMain rounds x and y to two decimals and drops z before comparing this with the
    /// parent position.
    /// </summary>
    public abstract Vector3 AttackPosition { get; }

    public abstract Vector3 SkillPosition { get; }

    public abstract void OnBurstChainStart(BurstChainState burstChainState);

    public abstract void OnBurstChainEnd(BurstChainState burstChainState);

    #endregion

    #region Initialize

    /// <summary>
    /// 初期化。Start、または死亡状態で生成された時に一度だけ行う
    /// </summary>
    public void Init()
    {
        // A second call would rebuild the parts and double every subscription.
        if (IsInitialized)
        {
            return;
        }
        IsInitialized = true;

        // The lists exist only after Init, so AddReserveTarget, AddPredictRestHitPoint and
        // OnRevive need Init first.
        ReserveTargetList = new List<ReserveAttack>();
        PredictRestHitPoints = new List<PredictRestHitPoint>();
        AttackEndRoutines = new List<IEnumerator>();
        // Dying means alive but at or below MaxHitPoint times DyingRate; with a rate of 0.2 and
        // max 1000, HP 1 to 200 is dying, while 0 is not, since that is dead.
        IsDyingFunc = (hitPoint, character) => hitPoint > 0 && hitPoint <= character.MaxHitPoint.Get() * BattleConst.DyingRate;
        // Starts from the current HP; the subscription below keeps it current, and it calls
        // IsDyingFunc through the property, so a replaced function applies to later HP changes.
        IsDying = new ReactiveProperty<bool>(IsDyingFunc(Character.HitPoint, Character));
        if (SortingLayerName == null)
        {
            SortingLayerName = new ReactiveProperty<string>();
        }
        if (Layer == null)
        {
            Layer = new ReactiveProperty<int>(ClientConst.DefaultLayer);
        }

        // CharacterAnimation is created first because the motion, attack and burst attack are all
        // built with it.
        var activator = BattleManager.BattleActivator;
        CharacterAnimation = (CharacterAnimation)activator.CreateInstance(BattleActivator.InstanceType.CharacterAnimation, this);
        CharacterMotion = (CharacterMotion)activator.CreateInstance(BattleActivator.InstanceType.CharacterMotion, this, CharacterAnimation);
        Attack = (Attack)activator.CreateInstance(BattleActivator.InstanceType.Attack, this, CharacterAnimation, Character.AttackMotions);
        // BurstAttack and Skill stay null when the character has none, which is why AttackerMain
        // and the event filters check them.
        if (Character.BurstAttackMotion != null)
        {
            BurstAttack = (BurstAttack)activator.CreateInstance(BattleActivator.InstanceType.BurstAttack, this, CharacterAnimation, Character.BurstAttackMotion);
        }
        if (Character.Skill != null)
        {
            Skill = (Skill)activator.CreateInstance(BattleActivator.InstanceType.Skill, this, Character.Skill);
        }

        Character.OnChangeHitPointAsObserverable()
            .Subscribe(hitPoint => IsDying.Value = IsDyingFunc(hitPoint, Character))
            .AddTo(_disposables);

        // A ReactiveProperty emits its current value on subscribe, so the layer is applied at
        // once, not only on the next change.
        Layer.Subscribe(layer =>
            {
                gameObject.layer = layer;
                foreach (var child in gameObject.GetChildren(true))
                {
                    child.layer = layer;
                }
            })
            .AddTo(_disposables);

        // Reuses a trigger already on the object and adds one only when none exists.
        _animationTrigger = GetComponent<ObservableCharacterAnimationTrigger>();
        if (_animationTrigger == null)
        {
            _animationTrigger = gameObject.AddComponent<ObservableCharacterAnimationTrigger>();
        }
        // PlayerType is given to the trigger before any stream is subscribed.
        _animationTrigger.PlayerType = PlayerType;
        SubscribeAnimationEvents(_animationTrigger);
    }

    /// <summary>
    /// クリップのアニメーションイベントを攻撃・カメラ・演出へつなぐ
    /// </summary>
    protected virtual void SubscribeAnimationEvents(ObservableCharacterAnimationTrigger trigger)
    {
        trigger.OnAttackExecuteAnimationEventAsObservable()
            .Subscribe(_ => Attack.OnExecuteAnimationEvent())
            .AddTo(_disposables);
        trigger.OnAttackEndAnimationEventAsObservable()
            .Subscribe(_ => Attack.OnEndAnimationEvent())
            .AddTo(_disposables);
        // Filtered because characters without a burst attack have a null BurstAttack.
        trigger.OnBurstAttackExecuteAnimationEventAsObservable()
            .Where(_ => BurstAttack != null)
            .Subscribe(_ => BurstAttack.OnExecuteAnimationEvent())
            .AddTo(_disposables);
        // Shots fire only while an attack motion with targets is current.
        trigger.OnShotAsObservable()
            .Where(_ => Attack.Motion != null && Attack.Motion.TargetCharacters != null)
            .Subscribe(shotName =>
            {
                // The event names a child transform to shoot from; if no child has that name, the
                // shot starts from this object.
                var shotTransform = transform.Find(shotName) ?? transform;
                foreach (var target in Attack.Motion.TargetCharacters)
                {
                    // One Shot coroutine runs per target of the current motion, all started at
                    // once.
                    StartCoroutine(CharacterMotion.Shot(target, shotTransform));
                }
            })
            .AddTo(_disposables);

        // Camera events are forwarded to the camera singleton; the combined shake passes the
        // event's value on.
        trigger.OnCameraHorizontalFixedShakeAsObservable().Subscribe(_ => BattleCamera.OnHorizontalFixedShake()).AddTo(_disposables);
        trigger.OnCameraVerticalFixedShakeAsObservable().Subscribe(_ => BattleCamera.OnVerticalFixedShake()).AddTo(_disposables);
        trigger.OnVerticalHorizontalFixedShakeAsObservable().Subscribe(x => BattleCamera.OnVerticalHorizontalFixedShake(x)).AddTo(_disposables);
        trigger.OnBurstAttackHomePositionCameraAsObservable().Subscribe(_ => BattleCamera.OnHomePosition()).AddTo(_disposables);
        trigger.OnBurstAttackForwardCameraAsObservable().Subscribe(_ => BattleCamera.OnForwardPosition()).AddTo(_disposables);
        trigger.OnBurstAttackBackwardCameraAsObservable().Subscribe(_ => BattleCamera.OnBackwardPosition(PlayerType)).AddTo(_disposables);
        // Slow motion start passes the event's value to BattleManager; the end event carries none.
        trigger.OnSlowStartAnimationEventAsObservable().Subscribe(x => BattleManager.AnimationSlowStart(x)).AddTo(_disposables);
        trigger.OnSlowEndAnimationEventAsObservable().Subscribe(_ => BattleManager.AnimationSlowEnd()).AddTo(_disposables);
        trigger.OnBurstAttackAuraSeAnimationEventAsObservable()
            .Subscribe(_ => SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayAuraSe())
            .AddTo(_disposables);
        // The sound id comes from the burst attack motion, so this is filtered like the other
        // burst events.
        trigger.OnBurstAttackEffectSeAnimationEventAsObservable()
            .Where(_ => BurstAttack != null)
            .Subscribe(_ => SingletonMonoBehaviour<BattleSoundEffectManager>.Instance.PlayBurstAttackSe(BurstAttack.BurstAttackMotion.SoundEffectId))
            .AddTo(_disposables);
    }

    protected virtual void OnDestroy()
    {
        // Subscriptions stop first; Character can be null when the object is destroyed before it
        // was assigned.
        _disposables.Dispose();
        if (Character != null)
        {
            Character.OnDestroy();
        }
    }

    #endregion

    #region Attack

    /// <summary>
    /// 毎フレームの攻撃処理：バーストアタック、通常攻撃の前進・攻撃・後退
    /// </summary>
    public virtual void AttackerMain()
    {
        // Dead characters and those in their death animation take no part in attacks.
        if (!Character.IsAlive.Value || IsDeadAction)
        {
            return;
        }

        // バーストアタック
        if (BurstAttack != null)
        {
            // A burst motion in progress blocks every other step, normal attacks included.
            if (BurstAttack.Motion != null)
            {
                return;
            }

            // Queued burst motions run before a newly input command.
            if (BurstAttack.MotionExecuteQueue.Count > 0)
            {
                CharacterMotion.BurstAttack();
                return;
            }

            // 通常攻撃中でなければコマンド入力済みのバーストアタックをすぐに実行する
            if (BurstAttack.IsInputCommand && Attack.Motion == null && !CharacterAnimation.IsAttack)
            {
                BurstAttack.Execute();
                return;
            }
        }

        // スキル演出中は動かない
        if (Skill != null && Skill.IsExecuting.Value)
        {
            return;
        }

        // With no current motion, the next queued one is prepared; with an empty queue, a
        // character still away from base heads back.
        if (Attack.Motion == null)
        {
            if (Attack.MotionExecuteQueue.Count > 0)
            {
                Attack.PrepareMotion();
                // Keeps IsAttackEnd false until the character is back at its base position.
                _isAttackMoving = true;
            }
            else
            {
                if (_isAttackMoving)
                {
                    // Called every frame until the base position is reached.
                    OnAttackMotionEnd();
                }
                return;
            }
        }

        // 攻撃アニメーション再生中（イベント待ち）
        if (CharacterAnimation.IsAttack)
        {
            return;
        }

        var attackPosition = AttackPosition;
        // Example: AttackPosition (1.234, -0.5, 2) becomes target (1.23, -0.5, 0); RunForward is
        // called each frame until the parent is exactly there.
        var target = new Vector3((float)Math.Round(attackPosition.x, 2), (float)Math.Round(attackPosition.y, 2));
        if (transform.parent.position != target)
        {
            CharacterMotion.RunForward(target.x, target.y);
            return;
        }

        // Reached only at the target with no attack animation playing.
        CharacterMotion.Attack();
    }

    /// <summary>
    /// 全ての攻撃モーションが終わった後、基準位置へ戻る
    /// </summary>
    protected virtual void OnAttackMotionEnd()
    {
        // Each call moves one step back; the flag clears and the idle animation plays only once
        // the base position matches exactly.
        if (!IsBasePosition)
        {
            CharacterMotion.RunBackward();
            return;
        }

        _isAttackMoving = false;
        CharacterAnimation.Idle();
    }

    /// <summary>
    /// 攻撃予約を追加する
    /// </summary>
    public void AddReserveTarget(bool isBurst, DeckPosition deckPosition, int hitCount)
    {
        // The reservation is stored on the target, so TargetDeckPosition is this character's own
        // position.
        ReserveTargetList.Add(new ReserveAttack
        {
            AttackDeckPosition = deckPosition,
            TargetDeckPosition = Character.DeckPosition,
            AttackCount = hitCount,
            IsBurstAttack = isBurst
        });
    }

    /// <summary>
    /// 攻撃予約を解除する。通常攻撃の場合は同じ攻撃の予測残りHPも取り除く
    /// </summary>
    public void RemoveReserveTarget(bool isBurst, DeckPosition deckPosition, int hitCount)
    {
        // Removes only the first entry matching burst flag, attacker position and hit count, so
        // duplicates need one call each; a missing entry is ignored.
        var index = ReserveTargetList.FindIndex(x => x.IsBurstAttack == isBurst && x.AttackDeckPosition == deckPosition && x.AttackCount == hitCount);
        if (index >= 0)
        {
            ReserveTargetList.RemoveAt(index);
        }

        // Predicted HP entries carry no burst flag and are removed for normal attacks only,
        // matched by attacker and count.
        if (!isBurst)
        {
            var predictIndex = PredictRestHitPoints.FindIndex(x => x.AttackDeckPosition == deckPosition && x.AttackCount == hitCount);
            if (predictIndex >= 0)
            {
                PredictRestHitPoints.RemoveAt(predictIndex);
            }
        }
    }

    /// <summary>
    /// 予約した攻撃の予測残りHPを追加する
    /// </summary>
    public void AddPredictRestHitPoint(DeckPosition deckPosition, int attackCount, int restHitPoint)
    {
        PredictRestHitPoints.Add(new PredictRestHitPoint
        {
            AttackDeckPosition = deckPosition,
            AttackCount = attackCount,
            RestHitPoint = restHitPoint
        });
    }

    /// <summary>
    /// バーストアタック終了のアニメーションイベント
    /// </summary>
    public IObservable<Unit> OnBurstAttackEndAnimationEventAsObservable()
    {
        return _animationTrigger.OnBurstAttackEndAnimationEventAsObservable();
    }

    #endregion

    #region Damage

    /// <summary>
    /// ダメージエフェクトが当たった時：倒れていれば死亡、そうでなければのけぞる
    /// </summary>
    public virtual void OnDamage(AttackResultDto attackResult)
    {
        // Down: the death path, typed by the result's burst flag; alive: a knock back.
        if (!Character.IsAlive.Value)
        {
            OnDeadIfReady(attackResult, attackResult.IsBurstAttack ? BattleConstBase.CharacterAttackType.バーストアタック : BattleConstBase.CharacterAttackType.通常攻撃);
            return;
        }

        CharacterMotion.DamageBackward();
    }

    /// <summary>
    /// バーストアタックのダメージ。最後のヒットで倒れていれば死亡する
    /// </summary>
    /// <param name="isMotion">true: 生存していればのけぞる</param>
    public virtual void OnBurstDamage(AttackResultDto attackResult, bool isLastHit, bool isMotion)
    {
        if (!Character.IsAlive.Value)
        {
            // Earlier hits on a downed target do nothing, so death waits for the last hit.
            if (isLastHit)
            {
                OnDeadIfReady(attackResult, BattleConstBase.CharacterAttackType.バーストアタック);
            }
            return;
        }

        if (isMotion)
        {
            CharacterMotion.DamageBackward();
        }
    }

    /// <summary>
    /// 予約された攻撃が残っていなければ死亡演出を始める
    /// </summary>
    private void OnDeadIfReady(AttackResultDto attackResult, BattleConstBase.CharacterAttackType attackType)
    {
        // Death starts once: not after the died animation or during the death action, and not
        // while any reserved attack is still to land.
        if (CharacterAnimation.IsDied || IsDeadAction || ReserveTargetList.Any())
        {
            return;
        }

        // The attacker is resolved from the result's DeckPosition and handed to the death motion.
        var attacker = BattleManager.GetAttackCharacterController(attackResult.DeckPosition);
        CharacterMotion.Died(attacker, attackType, true);
    }

    /// <summary>
    /// バーストチェインのダメージ後：倒れていれば死亡、そうでなければのけぞる
    /// </summary>
    protected void OnBurstChainDamage()
    {
        if (!Character.IsAlive.Value)
        {
            // A burst chain has no single attacker and skips the reservation check.
            if (!CharacterAnimation.IsDied && !IsDeadAction)
            {
                CharacterMotion.Died(null, BattleConstBase.CharacterAttackType.バーストチェイン, true);
            }
            return;
        }

        CharacterMotion.BurstChainDamageBackward();
    }

    /// <summary>
    /// ガードで攻撃を防いだ
    /// </summary>
    public virtual void OnShield(DeckPosition attackDeckPosition, BattleConstBase.CharacterAttackType attackType)
    {
        CharacterMotion.Shield();
    }

    /// <summary>
    /// シールドブレイク状態から回復する
    /// </summary>
    public void OnHealShieldBreak()
    {
        // Clears the break flag, resets its rate and hides the text, in that order.
        Character.IsShieldBreak.Value = false;
        Character.ResetShieldBreakRate();
        CharacterMotion.HideShieldBreakText();
    }

    /// <summary>
    /// 蘇生する
    /// </summary>
    public void OnRevive(bool isContinued = false, UnityAction completeAction = null)
    {
        // Clears death flags, reservations and predictions so earlier attacks don't hold back the
        // revived character's next death.
        IsDeadAction = false;
        IsCompletedDead = false;
        ReserveTargetList.Clear();
        PredictRestHitPoints.Clear();
        CharacterMotion.Revive(isContinued, completeAction);
    }

    #endregion

    #region Drop

    /// <summary>
    /// The drop methods do nothing here; subclasses override them.
    /// </summary>
    public virtual void DropSoul(bool isRare)
    {
    }

    public virtual void DropTreasure(bool isRare)
    {
    }

    public virtual void DropGold(int coin)
    {
    }

    public virtual void DropHeart(int heartCount)
    {
    }

    #endregion

    #region Animation

    /// <summary>
    /// カメラを揺らす（CameraAnimation.ShakeType の値）
    /// </summary>
    public void OnVerticalHorizontalFixedShake(int shakeType)
    {
        // The int from the event is cast to CameraAnimation.ShakeType.
        BattleCamera.OnVerticalHorizontalFixedShake((CameraAnimation.ShakeType)shakeType);
    }

    public void OnAnimationPause()
    {
        CharacterAnimation.Pause();
    }

    public void OnAnimationResume()
    {
        CharacterAnimation.Resume();
    }

    public void OnEnableRenderer()
    {
        SetRendererEnabled(true);
    }

    public void OnDisableRenderer()
    {
        SetRendererEnabled(false);
    }

    private void SetRendererEnabled(bool isEnabled)
    {
        _isRendererEnabled = isEnabled;
        // Inactive children are included, so renderers shown later keep the same state.
        foreach (var r in GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = isEnabled;
        }
    }

    #endregion
}
