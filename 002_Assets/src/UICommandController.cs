/*
 * Binds one player-side command panel to the battle character at its DeckPosition and keeps the
 * panel's HP gauge, cast-turn label, burst effect and enabled state in step with that character.
 * Start polls once per frame until the UI root, the battle manager, the battle and the matching
 * initialized player controller all exist. It then creates the animation and motion helpers and
 * subscribes to hit point, alive state, burst cast turns and the shared burst-executable flag.
 * Pointer, drag and click input and the public OnChange methods go to the UICommandMotion
 * instance, and most of them do nothing until Start has created it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Battle.BattleCore;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Character = Assets.Scripts.Core.Battle.BattleCore.Character;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;


/// <summary>
/// バースト・スキルのman側の情報を管理するコントローラー
/// </summary>
public class UICommandController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Hidden again whenever the combined burst subscription in Start runs outside the player's own
    /// turn.
    /// </summary>
    public GameObject BurstEffectGameObject;
    /// <summary>
    /// Shown while the burst attack has cast turns left, and by OnChangeState for the burst-seal
    /// group of states.
    /// </summary>
    public GameObject CastTurnGameObject;

    // スキルセルのデッキポジション
    public DeckPosition DeckPosition;

    // シールド
    public GameObject ShieldGameObject;

    // キャラクター立ち絵
    public Image CharacterImage;

    // ステータスアイコン
    public Image StatusImage;

    // 属性アイコン
    public ElementIcon ElementImage;

    // 体力ゲージ
    public Slider HitPointSlider;

    /// <summary>
    /// The default array holds three empty slots; the Inspector supplies the sliders, and Start
    /// reads each one's fillRect.
    /// </summary>
    public Slider[] AttackCountSliders = new Slider[3];

    /// <summary>
    /// Keyed by slider index 0 to Length-1 and filled once in Start with the Image on each slider's
    /// fillRect; null until then.
    /// </summary>
    public Dictionary<int, Image> AttackSliderForeGroundImages { get; private set; }

    public Text CastTurnLabel;

    // キャラクター画像
    public Sprite CharacterSprite { get; private set; }

    /// <summary>
    /// Assigned in Start to the first player whose Character.DeckPosition equals this panel's
    /// DeckPosition.
    /// </summary>
    public AbstractCharacterController CharacterController { get; private set; }

    public Character Character { get; private set; }

    // カバー画像等のアニメーション処理クラス
    public UICommandAnimation UiAnimation{ get; set; }

    // 操作処理クラス
    /// <summary>
    /// UICommandMotion
    /// </summary>
    public UICommandMotion UiCommandMotion { get; private set; }

    /// <summary>
    /// ボタン
    /// </summary>
    public Button SelfButton { get; private set; }
    /// <summary>
    /// Both managers are found with FindObjectOfType inside Start and stay null until found.
    /// </summary>
    private BattleManager _battleManager;
    private UIRootManager _uiRootManager;

    /// <summary>
    /// バースト攻撃が現在実行可能か判定(絶トリガー)
    /// </summary>
    public bool CanExecuteBurstAttack
    {
        get
        {
            // Character is checked first because it is assigned only after CharacterController and
            // _battleManager are set, so before Start gets that far the getter returns false
            // instead of throwing. All other conditions must also hold: the burst attack exists
            // and can execute, the battle-wide state allows execution, this panel is not already
            // executing a burst, and no burst cancel is pending.
            return Character != null &&
                   CharacterController.BurstAttack != null &&
                   CharacterController.BurstAttack.CanExecute &&
                   _battleManager.BurstAttackState.CanExecute.Value &&
                   !IsExecutingBurst && 
                   ! _battleManager.BurstAttackState.IsCancelBurstAttack.Value;
        }
    }

    // UI操作時にスキルとバーストどちらの表示にするかを決めるフラグ(true:スキル false:バースト)
    public IReadOnlyReactiveProperty<bool> IsSkill { get; set; }

    /// <summary>
    /// Set to true as the last step of Start; OnChangeStateCoroutine waits on it.
    /// </summary>
    [HideInInspector]
    public bool IsReady;

    /// <summary>
    /// Cleared when the burst cast turns reach zero and whenever the combined subscription runs
    /// outside the player's turn.
    /// </summary>
    public bool IsExecutingBurst { get; set; }
    /// <summary>
    /// Tracks whether the last burst cast-turn count seen was above zero; OnChangeState reads it
    /// when a seal state is removed.
    /// </summary>
    public bool IsCastTime { get; set; }

    public int AttackMaxCount { get; private set; }

    /// <summary>
    /// Awake
    /// バトルデータ初期化処理
    /// </summary>
    protected void Awake()
    {
        // Start adds the click listener to this Button, so the GameObject needs a Button
        // component.
        SelfButton = GetComponent<Button>();
        // Starts as false; the setter is public, so other code can replace the property.
        IsSkill = new ReactiveProperty<bool>(false);
    }

    /// <summary>
    /// Start
    /// </summary>
    private IEnumerator Start()
    {
        // Each wait loop polls once per frame; the root must be both found and report IsReady
        // before the battle manager is searched for.
        while (_uiRootManager == null || !_uiRootManager.IsReady)
        {
            _uiRootManager = FindObjectOfType<UIRootManager>();
            yield return null;
        }
        // バトルマネージャーの初期化
        while (_battleManager == null)
        {
            _battleManager = FindObjectOfType<BattleManager>();
            yield return null;
        }
        // Players is read below, so both the battle and the players must be ready first.
        while (_battleManager.Battle == null || !_battleManager.IsReadyPlayers)
        {
            yield return null;
        }

        // キャラクターコントローラーの生成待ち
        {
            // The loop also waits until the matching player is initialized, because its Attack and
            // BurstAttack are read right after.
            var deckPosition = DeckPosition;
            // The player's controller of this deck position, once its Start has set up its attacks.
            while (_battleManager.Players.FirstOrDefault(x => x.Character.DeckPosition == deckPosition && x.IsInitialized) == null)
            {
                yield return null;
            }
        }
        CharacterController = _battleManager.Players.First(x => x.Character.DeckPosition == DeckPosition);
        Character = CharacterController.Character;
        // Registers this panel on the character controller so that side can call back into it.
        CharacterController.CommandController = this;
        // Copied once; later changes to Attack.MaxCount are not reflected here.
        AttackMaxCount = CharacterController.Attack.MaxCount;
        // Example: three sliders give keys 0, 1 and 2 mapped to their fill images.
        AttackSliderForeGroundImages = Enumerable.Range(0, AttackCountSliders.Length).ToDictionary(i => i, i => AttackCountSliders[i].fillRect.GetComponent<Image>());

        // ボタン、アニメーション管理クラスを初期化
        UiAnimation = new UICommandAnimation(this);
        // The battle's activator builds the motion object from this panel and the animation
        // helper, and the result is cast to UICommandMotion, which throws if the activator returns
        // another type.
        UiCommandMotion = (UICommandMotion)_battleManager.BattleActivator.CreateInstance(BattleActivator.InstanceType.UICommandMotion, this, UiAnimation);
        // Clicks go straight to the motion object; the pointer and drag handlers below forward the
        // rest.
        SelfButton.onClick.AddListener(UiCommandMotion.OnClick);

        // 画像 (a character dead at start shows the dead look of the animation below)
        CharacterSprite = UiCommandMotion.TryGetIconAsset();
        CharacterImage.sprite = CharacterSprite;
        CharacterImage.preserveAspect = false;

        // 通信対戦時の相手キャラクターのボタンは無効化
        UiCommandMotion.Start();

        // HP
        HitPointSlider.maxValue = Character.MaxHitPoint.Get();
        // HitPointSlider.value holds the last HP shown, which the damage check below compares
        // against.
        HitPointSlider.value = Character.HitPoint;

        // HP減算
        Character.OnChangeHitPointAsObserverable()
            .Select(x => x)
            .Subscribe(hitPoint =>
            {
                // The comparison uses the slider's old value, so it must run before the assignment
                // below. Example: with the slider at 500 and a new HP of 420, Damage plays and
                // then 420 is shown; a heal from 420 to 450 only moves the gauge. No damage
                // animation plays while the shield is up.
                if (hitPoint < HitPointSlider.value && !UiCommandMotion.IsShield)
                {
                    UiAnimation.Damage();
                }
                HitPointSlider.value = hitPoint;
            }, ex => { }).AddTo(this);

        // 生存判定
        Character.IsAlive.Select(x => x).Subscribe(isAlive =>
        {
            // Checking UiAnimation.IsDead makes death and revive run once per transition instead
            // of on every emission. On death, any burst is ended and the command disabled before
            // the dead look is applied.
            if (!isAlive && !UiAnimation.IsDead)
            {
                UiCommandMotion.BurstAttackEnd();
                OnChangeCommandDisabled(false);
                UiCommandMotion.Dead();
            }
            else if (isAlive && UiAnimation.IsDead)
            {
                UiCommandMotion.Revive();
            }
        }, ex => { }).AddTo(this);

        // キャストタイム表示 (the burst attack's cast turns)
        var castTime = CharacterController.BurstAttack != null ? CharacterController.BurstAttack.CastTurn : new ReactiveProperty<int>();
        // With no burst attack, a fresh ReactiveProperty<int> is used; it emits 0, so the
        // cast-turn display stays hidden and both flags stay false.
        castTime.Select(x => x).Subscribe(castTime =>
        {
            if (castTime > 0)
            {
                CastTurnGameObject.SetActive(true);
                // Counts up to 100 are printed and larger ones give an empty label; for example, 3
                // shows "3" and 101 shows nothing.
                CastTurnLabel.text = castTime <= 100
                        ? castTime + ""
                        : string.Empty;
                IsCastTime = true;
            }
            else
            {
                CastTurnGameObject.SetActive(false);
                IsCastTime = false;
                // A burst whose cast turns have run out is no longer treated as executing.
                IsExecutingBurst = false;
            }
        }, ex => { }).AddTo(this);

        // スキルのキャストターン判定
        var notCastTurnObservable = castTime
            .Select(x => !CharacterController.Skill.IsCastTurn);

        // バースト攻撃の実行可否
        var canExecuteObservable = _battleManager.BurstAttackState.CanExecute
            .Select(x => x);

        // AsUnitObservable drops the combined true/false value, so the handler runs on every
        // emission of either source and decides what to do from current state alone. Emissions
        // come from castTime changes and from the battle-wide CanExecute flag.
        Observable.CombineLatest(notCastTurnObservable, canExecuteObservable)
            .Select(x => x.All(y => y))
            .AsUnitObservable()
            .Subscribe(_ =>
            {
                // Once the battle has ended, no panel state changes.
                if (_uiRootManager.IsEndFlg)
                {
                    return;
                }
                // 自身のターンの場合
                if (_uiRootManager.IsPlayerTurnFlg)
                {
                    // 生存していない場合は処理を抜ける
                    if (!Character.IsAlive.Value)
                    {
                        return;
                    }

                    // シールド発動中は処理を抜ける
                    if (UiCommandMotion.IsShield)
                    {
                        return;
                    }

                    // バースト攻撃エフェクトを終了させたい時に判定に入ってしまっている時は処理を抜ける
                    if (_uiRootManager.IsBurstCancelFlg && UiAnimation.IsBurstEffect)
                    {
                        return;
                    }

                    // バーストコマンドの場合
                    if (CanExecuteBurstAttack)
                    {
                        // バーストが実行可能で 実行中で無い場合もしくは、実行中でエフェクトを消す必要がある場合は処理を抜ける
                        if (UiAnimation.IsBurstEffect == !IsExecutingBurst)
                        {
                            // Returns when the effect shows without a burst executing, or when a
                            // burst is executing with no effect shown; both cases leave the state
                            // as it is.
                            return;
                        }

                        // Otherwise the state toggles: an executing burst with its effect shown is
                        // ended and the command disabled, and an idle panel with no effect starts
                        // the burst and enables the command.
                        if (IsExecutingBurst)
                        {
                            UiCommandMotion.BurstAttackEnd();
                            OnChangeCommandDisabled(false);
                        }
                        else
                        {
                            UiCommandMotion.BurstAttackStart();
                            OnChangeCommandEnabled(false);
                        }
                    }
                    // スキルコマンドの場合
                    else
                    {
                        // 連撃が発動中で発動タイミングではない場合は(取消は不要なので)処理を抜ける
                        if (_uiRootManager.IsExecutingFlg && _uiRootManager.BurstAtkPostion == DeckPosition)
                        {
                            // While a chain attack runs from this panel's deck position, nothing
                            // is cancelled.
                            return;
                        }

                        // 攻撃回数が0になっていた時はバーストコマンドを無効にする
                        if (UiCommandMotion.AttackNum == 0)
                        {
                            // A panel with no attacks left is disabled.
                            OnChangeCommandDisabled(false);
                        }

                        // バースト攻撃が実行可能になった時にオートバーストにしているパネルのバースト攻撃を取消なくしたい時(連撃が消えている時)
                        if (UiAnimation.IsBurstEffect)
                        {
                            // A burst effect still showing after the burst can no longer execute
                            // is ended here.
                            UiCommandMotion.BurstAttackEnd();
                        }
                    }
                }
                // 自身のターンではない場合
                else
                {
                    // Outside the player's turn, the burst flag, the effect animation and the
                    // effect object are all reset.
                    IsExecutingBurst = false;
                    UiAnimation.BurstEffectEnd();
                    if (BurstEffectGameObject.activeSelf)
                    {
                        BurstEffectGameObject.SetActive(false);
                    }
                }
            }, ex =>
            {
                // In UniRx a subscription ends after OnError, so this recovery runs at most once.
                // It reads the turn from _battleManager.Turn.IsPlayer instead of the UI root flag,
                // and it enables or disables the command from AttackNum alone.
                if (_uiRootManager.IsEndFlg)
                {
                    return;
                }
                // 自身のターンの場合
                if (_battleManager.Turn.IsPlayer.Value)
                {
                    // 生存していない場合は処理を抜ける
                    if (!Character.IsAlive.Value)
                    {
                        return;
                    }

                    // シールド発動中は処理を抜ける
                    if (UiCommandMotion.IsShield)
                    {
                        return;
                    }

                    // バースト攻撃エフェクトを終了させたい時に判定に入ってしまっている時は処理を抜ける
                    if (_uiRootManager.IsBurstCancelFlg && UiAnimation.IsBurstEffect)
                    {
                        return;
                    }
                    if (UiCommandMotion.AttackNum == 0)
                    {
                        OnChangeCommandDisabled(false);
                    }
                    else
                    {
                        OnChangeCommandEnabled(false);
                    }

                    // バースト攻撃が実行可能になった時にオートバーストにしているパネルのバースト攻撃を取消なくしたい時(連撃が消えている時)
                    if (UiAnimation.IsBurstEffect)
                    {
                        UiCommandMotion.BurstAttackEnd();
                    }
                }
                // 自身のターンではない場合
                else
                {
                    IsExecutingBurst = false;
                    UiAnimation.BurstEffectEnd();
                    if (BurstEffectGameObject.activeSelf)
                    {
                        BurstEffectGameObject.SetActive(false);
                    }
                }
            }).AddTo(gameObject);
        // Set only after every subscription exists, which releases any waiting
        // OnChangeStateCoroutine.
        IsReady = true;
    }


    #region OnChange操作

    /// <summary>
    /// スキルボタンのon情報へ変更
    /// </summary>
    /// <param name="isForced">強制的に変更するかのフラグ</param>
    public void OnChangeCommandEnabled(bool isForced = false)
    {
        // Calls made before Start has created UiCommandMotion are ignored rather than throwing.
        if (UiCommandMotion == null)
        {
            return;
        }

        UiCommandMotion.ChangeCommandEnabled(isForced);
    }

    /// <summary>
    /// スキルボタンのoff情報へ変更
    /// </summary>
    /// <param name="isForced">強制的に変更するかのフラグ</param>
    public void OnChangeCommandDisabled(bool isForced = false)
    {
        if (UiCommandMotion == null)
        {
            return;
        }
        UiCommandMotion.ChangeCommandDisabled(isForced);
    }

    /// <summary>
    /// ターン初回に描画を復帰させる
    /// </summary>
    public void OnInitTurn()
    {
        // Has no null check, so it must not be called before Start has created UiCommandMotion.
        UiCommandMotion.InitTurn();
    }


    /// <summary>
    /// 状態異常変更
    /// </summary>
    /// <param name="abnormalState">状態異常の定義</param>
    /// <param name="addFlg">状態異常追加・削除のフラグ</param>
    /// <returns></returns>
    public IEnumerator OnChangeStateCoroutine(BattleConstBase.CharacterAbnormalState abnormalState, bool addFlg)
    {
        // Lets callers queue a state change before setup finishes; it is applied in the first
        // frame after IsReady turns true.
        while (!IsReady)
        {
            yield return null;
        }
        OnChangeState(abnormalState, addFlg);
    }

    /// <summary>
    /// 状態異常変更
    /// </summary>
    /// <param name="abnormalState">状態異常の定義</param>
    /// <param name="addFlg">状態異常追加・削除のフラグ</param>
    public void OnChangeState(BattleConstBase.CharacterAbnormalState abnormalState, bool addFlg)
    {
        // Only two groups of states are handled; any other state is ignored.
        if (abnormalState == BattleConstBase.CharacterAbnormalState.毒 || 
            abnormalState == BattleConstBase.CharacterAbnormalState.麻痺)
        {
            if (addFlg)
            {
                // The first group is forwarded to the motion object for both add and remove.
                UiCommandMotion.EnabledCharacterState(abnormalState);
            }
            else
            {
                UiCommandMotion.DisabledCharacterState(abnormalState);
            }
        }
        else if (abnormalState == BattleConstBase.CharacterAbnormalState.バースト封印 || abnormalState == BattleConstBase.CharacterAbnormalState.沈黙)
        {
            if (addFlg)
            {
                // Adding a seal state always shows the cast-turn object. The label shows the burst
                // cast turns up to 100 and is blank otherwise, including when there is no burst
                // attack; for example, a cast turn of 0 shows "0".
                CastTurnGameObject.SetActive(true);
                CastTurnLabel.text =
                    CharacterController.BurstAttack != null && CharacterController.BurstAttack.CastTurn.Value <= 100
                        ? CharacterController.BurstAttack.CastTurn.Value + ""
                        : string.Empty;
            }
            else if (IsCastTime && CharacterController.BurstAttack != null && CharacterController.BurstAttack.CastTurn.Value > 0)
            {
                // On removal, the display stays only while a burst cast is still counting down;
                // for example, 2 turns left keeps showing "2".
                CastTurnGameObject.SetActive(true);
                CastTurnLabel.text =
                    CharacterController.BurstAttack.CastTurn.Value <= 100
                        ? CharacterController.BurstAttack.CastTurn.Value + ""
                        : string.Empty;
            }
            else
            {
                // With no cast countdown, the display is hidden and cleared.
                CastTurnGameObject.SetActive(false);
                CastTurnLabel.text = string.Empty;
            }
        }
    }
    #endregion

    #region 独自イベント操作

    /// <summary>
    /// コマンド押下
    /// </summary>
    /// <param name="eventData">イベント情報</param>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Every pointer and drag handler here swallows exceptions from the motion object, so input
        // errors never leave these methods.
        try
        {
            if (UiCommandMotion == null || eventData == null)
            {
                return;
            }

            // The motion's press handling is a coroutine run on this MonoBehaviour, so it stops if
            // this component is disabled or destroyed.
            StartCoroutine(UiCommandMotion.OnPointerDown());
        }
        catch (Exception)
        {
            // 何もしない
        }
    }

    /// <summary>
    /// コマンド離した
    /// </summary>
    /// <param name="eventData">イベント情報</param>
    public void OnPointerUp(PointerEventData eventData)
    {
        try
        {
            if (UiCommandMotion == null)
            {
                return;
            }

            // Unlike the other handlers, this one does not check eventData, because it is not
            // passed on.
            UiCommandMotion.OnPointerUp();
        }
        catch (Exception)
        {
            // 何もしない
        }
    }

    /// <summary>
    /// ドラッグ開始
    /// </summary>
    /// <param name="eventData">イベント情報</param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        try
        {
            if (UiCommandMotion == null || eventData == null)
            {
                return;
            }

            // The event data is passed on so the motion object can read the drag.
            UiCommandMotion.OnBeginDrag(eventData);
        }
        catch (Exception)
        {
            // 何もしない
        }
    }

    /// <summary>
    /// ドラッグ中
    /// </summary>
    /// <param name="eventData">イベント情報</param>
    public void OnDrag(PointerEventData eventData)
    {
        // 何もしない
    }

    /// <summary>
    /// ドラッグ終了
    /// </summary>
    /// <param name="eventData">イベント情報</param>
    public void OnEndDrag(PointerEventData eventData)
    {
        try
        {
            if (UiCommandMotion == null || eventData == null)
            {
                return;
            }

            UiCommandMotion.OnEndDrag(eventData);
        }
        catch (Exception)
        {
            // 何もしない
        }
    }

    public void OnDecrementMotionGauge(int attackCount)
    {
        // No null check: calling before Start has created UiCommandMotion throws. The gauge
        // coroutine runs on this component.
        StartCoroutine(UiCommandMotion.DecrementMotionGauge(attackCount));
    }

    #endregion
}
