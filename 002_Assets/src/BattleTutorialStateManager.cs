using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Tutorial;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using static Burst.Shared.Common.AppCode;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Time = UnityEngine.Time;
using Burst.Shared.Dto.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Battle.Const;

public partial class BattleTutorialStateManager : SingletonMonoBehaviour<BattleTutorialStateManager>
{
    // 各猶予を入れる変数
    private readonly TimeSpan _skipDelay = TimeSpan.FromSeconds(1.0);
    
    /// <summary>
    /// Cached battle controller. TryAddBurstGauge, TryExecuteAttack, AddHitPoint and the
    /// EventSystem toggles all dereference it, so it must be set before any of them runs.
    /// </summary>
    private BattleManager _battleManager;
    /// <summary>
    /// Supplies BurstFlickCursor, which ExecuteBurstAttack disables while the first burst attack is
    /// awaited.
    /// </summary>
    private UIRootManager _uiRootManager;
    /// <summary>
    /// Owns the BalloonController and FrameController that every Process* explanation step writes
    /// to.
    /// </summary>
    private TutorialStateManager _tutorialManager;

    /// <summary>
    /// Command buttons keyed by deck position. ChangeEnableButton visits every entry and looks each
    /// key up in the dictionary it is given.
    /// </summary>
    private Dictionary<DeckPosition, UICommandController> _commandButtons;
    private IObservable<Unit> _click;

    /// <summary>クリア条件参照用StateのEnum</summary>
    public enum BattleTutorialState
    {
        /// <summary>最初</summary>
        最初,
        /// <summary>上画面説明</summary>
        上画面説明,
        /// <summary>下画面説明</summary>
        下画面説明,
        /// <summary>キャラクターコマンド説明</summary>
        キャラクターコマンド説明,
        /// <summary>キャラクター動かす</summary>
        キャラクター動かす,

        /// <summary>初攻撃コマンド押下待機中</summary>
        初攻撃コマンド押下待機中,
        /// <summary>初攻撃コマンド押下</summary>
        初攻撃コマンド押下,

        /// <summary>シールド説明</summary>
        シールド説明,

        /// <summary>シールドブレイク待機中</summary>
        シールドブレイク待機中,
        /// <summary>シールドブレイク成功</summary>
        シールドブレイク成功,

        /// <summary>Enemyターンチェンジ待機中</summary>
        Enemyターンチェンジ待機中,
        /// <summary>Enemyターンチェンジ</summary>
        Enemyターンチェンジ,

        /// <summary>Playerターンチェンジ待機中</summary>
        Playerターンチェンジ待機中,
        /// <summary>ターン数増加</summary>
        ターン数増加,

        /// <summary>二回目のバトル開始待機中</summary>
        二回目のバトル開始待機中,
        /// <summary>二回目のバトル開始</summary>
        二回目のバトル開始,

        /// <summary>ガード待機中</summary>
        ガード待機中,
        /// <summary>ガード</summary>
        ガード,

        /// <summary>三回目のバトル開始待機中</summary>
        三回目のバトル開始待機中,
        /// <summary>三回目のバトル開始</summary>
        三回目のバトル開始,

        /// <summary>バーストゲージ一回目満タンになるまで待機中</summary>
        バーストゲージ一回目満タンになるまで待機中,
        /// <summary>バーストゲージ一回目満タン</summary>
        バーストゲージ一回目満タン,

        /// <summary>バーストアタック一回目発動待機中</summary>
        バーストアタック一回目発動待機中,
        /// <summary>バーストアタック一回目カットイン終了</summary>
        バーストアタック一回目カットイン終了,

        /// <summary>バーストゲージ二回目満タンになるまで待機中</summary>
        バーストゲージ二回目満タンになるまで待機中,
        /// <summary>バーストゲージ二回目満タン</summary>
        バーストゲージ二回目満タン,

        /// <summary>バーストアタック二回目発動待機中</summary>
        バーストアタック二回目発動待機中,
        /// <summary>バーストアタック二回目発動</summary>
        バーストアタック二回目発動,
        /// <summary>バーストアタック二回目終了</summary>
        バーストアタック二回目終了,

        /// <summary>バーストチェイン発動待機中</summary>
        バーストチェイン発動待機中,
        /// <summary>バーストチェイン発動</summary>
        バーストチェイン発動,
        /// <summary>バーストチェイン結果表示</summary>
        バーストチェイン結果表示,
        /// <summary>バーストチェイン終了</summary>
        バーストチェイン終了,

        /// <summary>バトルチュートリアル終了</summary>
        バトルチュートリアル終了,
    }

    private BattleTutorialState State { get; set; }

    /// <summary>
    /// 渡されたコマンドのEnableを更新する
    /// </summary>
    /// <param name="commandEnableds"></param>
    private void ChangeEnableButton(Dictionary<DeckPosition, bool> commandEnableds)
    {
        // コマンドのEnableを更新する
        _commandButtons.ForEach(x => { x.Value.UiCommandMotion.ChangeEnabledButtonEvent(commandEnableds[x.Key]); });

        // ボタンの押下状態を更新する
        _commandButtons.ForEach(x =>
        {
            // Enableなコマンドは
            if (commandEnableds[x.Key])
            {
                // シールド状態じゃない攻撃可能キャラの時はコマンドを押してない状態にする
                if (!x.Value.UiCommandMotion.IsShield || x.Value.UiCommandMotion.AttackNum != 0)
                {
                    // This is the second pass, and it runs after every button's enabled flag is
                    // set. An enabled button is reset to its unpressed look unless it is shielded
                    // with AttackNum 0. A shielded button with AttackNum 2 is reset; a shielded
                    // one with 0 keeps its look. Every key of _commandButtons must exist in
                    // commandEnableds, because the dictionary indexer throws KeyNotFoundException
                    // for a missing key.
                    x.Value.UiCommandMotion.ChangeCommandEnabled(false);
                }
            }
            // Enableではないコマンドは
            else
            {
                // 非アクティブの攻撃済み状態にする
                x.Value.UiCommandMotion.ChangeCommandDisabled(false);
            }
        });
    }

    /// <summary>
    /// ガードフリックを禁止できるか返す
    /// </summary>
    public bool CanDisabledGuardFlick
    {
        get
        {
            // False only in ガード待機中, the one state where the guard flick must not be disabled.
            return State != BattleTutorialState.ガード待機中;
        }
    }

    /// <summary>
    /// バーストアタックフリックを禁止できるか返す
    /// </summary>
    public bool CanDisabledBurstFlick
    {
        get
        {
            // False only in the two バーストアタック…発動待機中 states. In every other state the burst flick
            // may be disabled.
            return State != BattleTutorialState.バーストアタック一回目発動待機中 &&
                   State != BattleTutorialState.バーストアタック二回目発動待機中;
        }
    }

    /// <summary>
    /// 必殺技フリックを表示できるか返す
    /// </summary>
    public bool CanShowBurstFlickCursor
    {
        get
        {
            // Returns false in four states: バーストゲージ一回目満タンになるまで待機中, バーストゲージ一回目満タン and both
            // バーストアタック…発動待機中 states.
            switch (State)
            {
                /// <summary>バーストゲージ一回目満タンになるまで待機中</summary>
                case BattleTutorialState.バーストゲージ一回目満タンになるまで待機中:
                /// <summary>バーストゲージ一回目満タン</summary>
                case BattleTutorialState.バーストゲージ一回目満タン:
                /// <summary>バーストアタック一回目発動待機中</summary>
                case BattleTutorialState.バーストアタック一回目発動待機中:
                /// <summary>バーストアタック二回目発動待機中</summary>
                case BattleTutorialState.バーストアタック二回目発動待機中:
                {
                    return false;
                }
                    
                /// <summary>バーストアタック一回目カットイン終了</summary>
                case BattleTutorialState.バーストアタック一回目カットイン終了:
                /// <summary>バーストゲージ二回目満タン</summary>
                case BattleTutorialState.バーストゲージ二回目満タン:
                // The two labels above share default's branch. So バーストアタック一回目カットイン終了 and
                // バーストゲージ二回目満タン show the cursor, like every unlisted state.
                default:
                {
                    return true;
                }
            }
        }
    }

    /// <summary>
    /// ガードフリックを表示できるか返す
    /// </summary>
    public bool CanShowGuardFlickCursor
    {
        get
        {
            // Hides the guard cursor in all sixteen states from 最初 through 二回目のバトル開始, in ガード待機中,
            // and in the four early burst states listed. It shows in ガード and in every later state
            // not listed, such as 三回目のバトル開始待機中.
            switch (State)
            {
                /// <summary>最初</summary>
                case BattleTutorialState.最初:
                /// <summary>上画面説明</summary>
                case BattleTutorialState.上画面説明:
                /// <summary>下画面説明</summary>
                case BattleTutorialState.下画面説明:
                /// <summary>キャラクターコマンド説明</summary>
                case BattleTutorialState.キャラクターコマンド説明:
                /// <summary>キャラクター動かす</summary>
                case BattleTutorialState.キャラクター動かす:
                
                /// <summary>初攻撃コマンド押下待機中</summary>
                case BattleTutorialState.初攻撃コマンド押下待機中:
                /// <summary>初攻撃コマンド押下</summary>
                case BattleTutorialState.初攻撃コマンド押下:
                
                /// <summary>シールド説明</summary>
                case BattleTutorialState.シールド説明:
                
                /// <summary>シールドブレイク待機中</summary>
                case BattleTutorialState.シールドブレイク待機中:
                /// <summary>シールドブレイク成功</summary>
                case BattleTutorialState.シールドブレイク成功:
                
                /// <summary>Enemyターンチェンジ待機中</summary>
                case BattleTutorialState.Enemyターンチェンジ待機中:
                /// <summary>Enemyターンチェンジ</summary>
                case BattleTutorialState.Enemyターンチェンジ:

                /// <summary>Playerターンチェンジ待機中</summary>
                case BattleTutorialState.Playerターンチェンジ待機中:
                /// <summary>ターン数増加</summary>
                case BattleTutorialState.ターン数増加:

                /// <summary>二回目のバトル開始待機中</summary>
                case BattleTutorialState.二回目のバトル開始待機中:
                /// <summary>二回目のバトル開始</summary>
                case BattleTutorialState.二回目のバトル開始:

                /// <summary>ガード待機中</summary>
                case BattleTutorialState.ガード待機中:
                /// <summary>バーストゲージ一回目満タンになるまで待機中</summary>
                case BattleTutorialState.バーストゲージ一回目満タンになるまで待機中:
                /// <summary>バーストゲージ一回目満タン</summary>
                case BattleTutorialState.バーストゲージ一回目満タン:
                    
                /// <summary>バーストアタック一回目発動待機中</summary>
                case BattleTutorialState.バーストアタック一回目発動待機中:

                /// <summary>バーストアタック二回目発動待機中</summary>
                case BattleTutorialState.バーストアタック二回目発動待機中:
                {
                    return false;
                }
                    /// <summary>ガード</summary>
                case BattleTutorialState.ガード:
                // ガード falls through to default. The cursor therefore appears once TryExeucteGuard
                // has accepted the awaited guard.
                default:
                {
                    return true;
                }
            }
        }
    }

    /// <summary>
    /// バーストゲージを増やせるか返す
    /// </summary>
    /// <param name="burstPoint"></param>
    /// <param name="addBurstPoint"></param>
    /// <returns></returns>
    public bool TryAddBurstGauge(float addBurstPoint, out float burstPoint)
    {
        // Hands the gauge value to apply back through burstPoint. It returns false only in the
        // first case group below, and only when the change is positive.
        switch (State)
        {
            /// <summary>バーストゲージ一回目満タン</summary>
            case BattleTutorialState.バーストゲージ一回目満タン:
            /// <summary>バーストアタック一回目発動待機中</summary>
            case BattleTutorialState.バーストアタック一回目発動待機中:
            /// <summary>バーストアタック一回目カットイン終了</summary>
            case BattleTutorialState.バーストアタック一回目カットイン終了:
            {
                // バーストゲージが増える時は終了
                if (addBurstPoint > 0)
                {
                    // Positive gains are refused in these three states. burstPoint is set to 0
                    // here because an out parameter must be assigned on every path.
                    burstPoint = 0;
                    return false;
                }

                // A zero or negative change still applies, with no clamping in this branch. A
                // gauge at 80 given -5 yields 75 and returns true.
                burstPoint = _battleManager.BurstAttackState.BurstGauge.BurstPoint.Value + addBurstPoint;
                return true;
            }
            
            // Any positive gain is replaced with exactly 20, and the result is clamped between 0
            // and MaxBurstGauge.
            case BattleTutorialState.バーストゲージ一回目満タンになるまで待機中:
            {
                // 増える時は一気に20増やす
                if (addBurstPoint > 0)
                {
                    // Example: a gauge at 30 receiving +3 is raised by 20, so burstPoint is 50
                    // unless that reaches MaxBurstGauge. Negative changes keep their own value.
                    addBurstPoint = 20;
                }

                var burstGauge = SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.BurstGauge;

                // Both bounds are tested against the live BurstPoint value. If the sum is 0 or
                // less, the lower bound is applied first.
                if (burstGauge.BurstPoint.Value + addBurstPoint <= 0)
                {
                    // 0以下になるなら、0になる様にする
                    burstPoint = 0;
                }
                else if (burstGauge.BurstPoint.Value + addBurstPoint >= BattleConst.MaxBurstGauge)
                {
                    // 100以上になるなら、100になる様にして次へ
                    burstPoint = BattleConst.MaxBurstGauge;
                    // Reaching the cap ends this waiting state. In the state passed here, the
                    // first case group refuses any further positive gain.
                    UpdateCheckPoint(BattleTutorialState.バーストゲージ一回目満タン);
                }
                else
                {
                    burstPoint = burstGauge.BurstPoint.Value + addBurstPoint;
                }

                return true;
            }
            
            // In these three states the gauge is pinned at MaxBurstGauge whatever the change,
            // negative ones included, and the call returns true.
            case BattleTutorialState.バーストゲージ二回目満タンになるまで待機中:
            /// <summary>バーストゲージ二回目満タン</summary>
            case BattleTutorialState.バーストゲージ二回目満タン:
            /// <summary>バーストアタック二回目発動待機中</summary>
            case BattleTutorialState.バーストアタック二回目発動待機中:
            {
                burstPoint = BattleConst.MaxBurstGauge;
                return true;
            }
            default:
            {
                // Every other state clamps the result to the range 0 to 90, not to MaxBurstGauge.
                var burstGauge = SingletonMonoBehaviour<BattleManager>.Instance.BurstAttackState.BurstGauge;

                if (burstGauge.BurstPoint.Value + addBurstPoint <= 0)
                {
                    // 0以下になるなら、0になる様にする
                    burstPoint = 0;
                }
                else if (burstGauge.BurstPoint.Value + addBurstPoint >= 90)
                {
                    // Example: a gauge at 75 given +20 reaches 95 and is capped at 90. A gauge at
                    // 10 given -15 gives -5 and becomes 0 through the branch above.
                    burstPoint = 90;
                }
                else
                {
                    burstPoint = burstGauge.BurstPoint.Value + addBurstPoint;
                }

                return true;
            }
        }
    }

    /// <summary>
    /// シールドブレイクゲージを減らせるか返す
    /// </summary>
    /// <param name="attackPosition"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    public bool TryDecrementShieldBreakRate(DeckPosition attackPosition, out bool result)
    {
        // シールドブレイク待機中までは特定ポジションの攻撃だけ減らす
        if (State <= BattleTutorialState.シールドブレイク待機中)
        {
            {
                // States are compared in declaration order, so this branch covers 最初 through
                // シールドブレイク待機中. An attack from Position2 in 初攻撃コマンド押下 returns true with result
                // false; one from Position1 returns true with result true.
                result = attackPosition == DeckPosition.Position1;
                return true;
            }
        }

        // For every state after シールドブレイク待機中, the call returns false and result is false.
        result = false;
        return false;
    }

    /// <summary>
    /// シールドブレイクを表示出来るか返す
    /// </summary>
    /// <returns></returns>
    public bool TryShowShieldBreak()
    {
        // Always returns true. It advances only when the tutorial is in シールドブレイク待機中, moving on to
        // シールドブレイク成功.
        if (State == BattleTutorialState.シールドブレイク待機中)
        {
            UpdateCheckPoint(BattleTutorialState.シールドブレイク成功);
        }

        return true;
    }

    /// <summary>
    /// 攻撃を実行できるか返す
    /// </summary>
    /// <param name="deckPosition"></param>
    /// <returns></returns>
    public bool TryExecuteAttack(DeckPosition deckPosition)
    {
        // Attacks are allowed in 初攻撃コマンド押下待機中, in シールドブレイク待機中, in the waiting states listed and in
        // バトルチュートリアル終了. Every other state returns false, including 初攻撃コマンド押下 and シールド説明.
        switch (State)
        {
            /// <summary>初攻撃コマンド押下待機中</summary>
            case BattleTutorialState.初攻撃コマンド押下待機中:
            {
                // The first permitted attack advances the tutorial to 初攻撃コマンド押下.
                UpdateCheckPoint(BattleTutorialState.初攻撃コマンド押下);
                return true;
            }
            case BattleTutorialState.シールドブレイク待機中:
            {
                // Looks up the character standing at the current target position.
                var target = _battleManager.GetTargetCharacterController(_battleManager.TargetDeckPosition.Value);
                // If that target is not yet shield-broken, or already has reserved targets,
                // targeting switches to the first other character. First throws
                // InvalidOperationException when no other controller matches. Either way, the
                // attack is allowed.
                if (!target.Character.IsShieldBreak.Value || target.ReserveTargetList.Count > 0)
                {
                    var controller = _battleManager.GetTargetCharacterController(x => x != target).First();
                    _battleManager.TrySetTargetDeckPosition(controller.Character.DeckPosition);
                }
                
                return true;
            }
            
            /// <summary>Enemyターンチェンジ待機中</summary>
            case BattleTutorialState.Enemyターンチェンジ待機中:
            
            /// <summary>Playerターンチェンジ待機中</summary>
            case BattleTutorialState.Playerターンチェンジ待機中:
            
            /// <summary>二回目のバトル開始待機中</summary>
            case BattleTutorialState.二回目のバトル開始待機中:
            /// <summary>三回目のバトル開始待機中</summary>
            case BattleTutorialState.三回目のバトル開始待機中:
            
            /// <summary>バーストゲージ一回目満タンになるまで待機中</summary>
            case BattleTutorialState.バーストゲージ一回目満タンになるまで待機中:
            
            /// <summary>バトルチュートリアル終了</summary>
            case BattleTutorialState.バトルチュートリアル終了:
            {
                // These waiting states let the attack through without changing State.
                return true;
            }
            default:
            {
                return false;
            }
        }
    }

    /// <summary>
    /// バーストアタックの発動ボタンが押せるか
    /// </summary>
    /// <returns></returns>
    public bool TryBurstAttackStartButton()
    {
        // Always allows the button. A press during バーストゲージ二回目満タンになるまで待機中 also advances to
        // バーストゲージ二回目満タン.
        if (State == BattleTutorialState.バーストゲージ二回目満タンになるまで待機中)
        {
            UpdateCheckPoint(BattleTutorialState.バーストゲージ二回目満タン);
        }

        return true;
    }

    /// <summary>
    /// シールド状態になれるか返す
    /// </summary>
    /// <returns></returns>
    public bool TryShowShield(DeckPosition deckPosition)
    {
        // Shielding is allowed in 初攻撃コマンド押下, which also advances to シールド説明, and in the waiting
        // states listed. Every other state returns false.
        switch (State)
        {
            /// <summary>初攻撃コマンド押下</summary>
            case BattleTutorialState.初攻撃コマンド押下:
            {
                UpdateCheckPoint(BattleTutorialState.シールド説明);
                return true;
            }
            
            /// <summary>シールドブレイク待機中</summary>
            case BattleTutorialState.シールドブレイク待機中:
            
            /// <summary>Enemyターンチェンジ待機中</summary>
            case BattleTutorialState.Enemyターンチェンジ待機中:
            
            /// <summary>Playerターンチェンジ待機中</summary>
            case BattleTutorialState.Playerターンチェンジ待機中:
            
            /// <summary>二回目のバトル開始待機中</summary>
            case BattleTutorialState.二回目のバトル開始待機中:
            
            /// <summary>三回目のバトル開始待機中</summary>
            case BattleTutorialState.三回目のバトル開始待機中:
            
            /// <summary>バーストゲージ一回目満タンになるまで待機中</summary>
            case BattleTutorialState.バーストゲージ一回目満タンになるまで待機中:
            {
                // These states allow the shield and leave State as it is.
                return true;
            }
            default:
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 敵ターンにできるか返す
    /// </summary>
    /// <returns></returns>
    public bool TryChangeEnemyTurn()
    {
        // Always true. Only in Enemyターンチェンジ待機中 does the turn change also advance the tutorial, to
        // Enemyターンチェンジ.
        if (State == BattleTutorialState.Enemyターンチェンジ待機中)
        {
            UpdateCheckPoint(BattleTutorialState.Enemyターンチェンジ);
        }

        return true;
    }

    /// <summary>
    /// ターン数カウントを増やせるか返す
    /// </summary>
    /// <returns></returns>
    public bool TryIncrementTurnCount()
    {
        // Always true. When the turn count rises during Playerターンチェンジ待機中, the tutorial advances to
        // ターン数増加.
        if (State == BattleTutorialState.Playerターンチェンジ待機中)
        {
            UpdateCheckPoint(BattleTutorialState.ターン数増加);
        }

        return true;
    }

    /// <summary>
    /// 2回目のバトルを開始できるか
    /// </summary>
    /// <returns></returns>
    public void ExecuteNextBattleStart()
    {
        // Moves either battle-start waiting state on to its matching start state. With no default,
        // every other state is left unchanged.
        switch (State)
        {
            case BattleTutorialState.二回目のバトル開始待機中:
            {
                UpdateCheckPoint(BattleTutorialState.二回目のバトル開始);
                break;
            }
            case BattleTutorialState.三回目のバトル開始待機中:
            {
                UpdateCheckPoint(BattleTutorialState.三回目のバトル開始);
                break;
            }
        }
    }

    /// <summary>
    /// ガードできるか返す
    /// </summary>
    /// <returns></returns>
    public bool TryExeucteGuard()
    {
        // Guarding is refused in the listed states. ガード待機中 allows it and advances. Unlisted states
        // fall to default and allow it, including 最初 through キャラクターコマンド説明, ガード, and the later
        // states not named here.
        switch (State)
        {
            case BattleTutorialState.キャラクター動かす:
            /// <summary>初攻撃コマンド押下待機中</summary>
            case BattleTutorialState.初攻撃コマンド押下待機中:
            /// <summary>初攻撃コマンド押下</summary>
            case BattleTutorialState.初攻撃コマンド押下:
            /// <summary>シールド説明</summary>
            case BattleTutorialState.シールド説明:
            /// <summary>シールドブレイク待機中</summary>
            case BattleTutorialState.シールドブレイク待機中:
            /// <summary>シールドブレイク成功</summary>
            case BattleTutorialState.シールドブレイク成功:
            /// <summary>Enemyターンチェンジ待機中</summary>
            case BattleTutorialState.Enemyターンチェンジ待機中:
            /// <summary>Enemyターンチェンジ</summary>
            case BattleTutorialState.Enemyターンチェンジ:
            /// <summary>Playerターンチェンジ待機中</summary>
            case BattleTutorialState.Playerターンチェンジ待機中:
            /// <summary>ターン数増加</summary>
            case BattleTutorialState.ターン数増加:
            /// <summary>二回目のバトル開始待機中</summary>
            case BattleTutorialState.二回目のバトル開始待機中:
            /// <summary>二回目のバトル開始</summary>
            case BattleTutorialState.二回目のバトル開始:
            /// <summary>バーストゲージ一回目満タンになるまで待機中</summary>
            case BattleTutorialState.バーストゲージ一回目満タンになるまで待機中:
            /// <summary>バーストゲージ一回目満タン</summary>
            case BattleTutorialState.バーストゲージ一回目満タン:

            /// <summary>バーストアタック一回目発動待機中</summary>
            case BattleTutorialState.バーストアタック一回目発動待機中:
            /// <summary>バーストアタック二回目発動待機中</summary>
            case BattleTutorialState.バーストアタック二回目発動待機中:
            {
                return false;
            }
            
            /// <summary>ガード待機中</summary>
            case BattleTutorialState.ガード待機中:
            {
                // The guard the tutorial is waiting for; it moves the state to ガード.
                UpdateCheckPoint(BattleTutorialState.ガード);
                return true;
            }
            default:
            {
                return true;
            }
        }
    }

    /// <summary>
    /// バーストアタック制限を解除する
    /// </summary>
    public void ExecuteBurstAttack()
    {
        // While the first burst attack is awaited, this disables the burst flick cursor and leaves
        // State unchanged.
        if (State == BattleTutorialState.バーストアタック一回目発動待機中)
        {
            _uiRootManager.BurstFlickCursor.OnDisabledFlick(true);
        }

        // While the second burst attack is awaited, this advances to バーストアタック二回目発動. The two checks
        // run in sequence, so the second one reads State as it stands after the first block.
        if (State == BattleTutorialState.バーストアタック二回目発動待機中)
        {
            UpdateCheckPoint(BattleTutorialState.バーストアタック二回目発動);
        }
    }

    /// <summary>
    /// バーストチェインを発動できるか返す
    /// </summary>
    /// <returns></returns>
    public bool TryExecuteBurstChain()
    {
        // Refuses the chain in バーストアタック二回目終了 and allows it everywhere else. When the chain arrives
        // in バーストチェイン発動待機中, it also advances to バーストチェイン発動.
        switch (State)
        {
            case BattleTutorialState.バーストアタック二回目終了:
            {
                // またバーストアタックさせないと行けないムービーであれば、発動でいなくする
                return false;
            }
            case BattleTutorialState.バーストチェイン発動待機中:
            {
                UpdateCheckPoint(BattleTutorialState.バーストチェイン発動);
                return true;
            }
            default:
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Filters one character's hit point change, negative for damage, and returns the value to
    /// apply. Player characters are handled first, whatever the state. For all others the result
    /// depends on State.
    /// </summary>
    public int AddHitPoint(Character character, int addHitPoint)
    {
        // プレイヤーキャラクターはダメージを受けない
        if (character.PlayerType == BattleConstBase.PlayerType.Player)
        {
            // Negative changes become 0 and positive ones pass unchanged. So -30 returns 0 and +10
            // returns 10.
            if (addHitPoint < 0) addHitPoint = 0;
                
            return addHitPoint;
        }
        
        // Only non-player characters reach this switch.
        switch (State)
        {
            // ここからは敵扱い
            /// <summary>Enemyターンチェンジ待機中</summary>
            case BattleTutorialState.Enemyターンチェンジ待機中:
            /// <summary>バーストチェイン結果表示</summary>
            case BattleTutorialState.バーストチェイン結果表示:
            /// <summary>バーストチェイン終了</summary>
            case BattleTutorialState.バーストチェイン終了:
            {
                // 最後の1人の場合だけ例外で0
                if (_battleManager.Enemies.Count(x => x.Character.IsAlive.Value) == 1)
                {
                    // Counts the enemies in _battleManager.Enemies whose IsAlive is true. When
                    // exactly one is alive, any change, healing as well as damage, is replaced
                    // with 0 in these three states. With two or more alive, the value passes
                    // through.
                    addHitPoint = 0;
                }

                return addHitPoint;
            }
            
            /// <summary>初攻撃コマンド押下</summary>
            case BattleTutorialState.初攻撃コマンド押下:
            {
                // ダメージを軽減する事でマイナスする値を抑えたい
                if (addHitPoint < 0) addHitPoint = 0;
                
                // Only 初攻撃コマンド押下 uses this clamp. Damage becomes 0 and healing passes unchanged.
                return addHitPoint;
            }

            /// <summary>シールドブレイク待機中</summary>
            case BattleTutorialState.シールドブレイク待機中:
            /// <summary>バーストゲージ一回目満タン</summary>
            case BattleTutorialState.バーストゲージ一回目満タン:
            /// <summary>バーストゲージ二回目満タン</summary>
            case BattleTutorialState.バーストゲージ二回目満タン:
            
            /// <summary>三回目のバトル開始</summary>
            case BattleTutorialState.三回目のバトル開始:
            
            /// <summary>バーストゲージ一回目満タンになるまで待機中</summary>
            case BattleTutorialState.バーストゲージ一回目満タンになるまで待機中:
            /// <summary>バーストアタック一回目発動待機中</summary>
            case BattleTutorialState.バーストアタック一回目発動待機中:
            /// <summary>バーストアタック一回目カットイン終了</summary>
            case BattleTutorialState.バーストアタック一回目カットイン終了:
            /// <summary>バーストゲージ二回目満タンになるまで待機中</summary>
            case BattleTutorialState.バーストゲージ二回目満タンになるまで待機中:
            /// <summary>バーストアタック二回目発動待機中</summary>
            case BattleTutorialState.バーストアタック二回目発動待機中:
            /// <summary>バーストアタック二回目発動</summary>
            case BattleTutorialState.バーストアタック二回目発動:
            /// <summary>バーストアタック二回目終了</summary>
            case BattleTutorialState.バーストアタック二回目終了:
            /// <summary>バーストチェイン発動待機中</summary>
            case BattleTutorialState.バーストチェイン発動待機中:
            /// <summary>バーストチェイン発動</summary>
            case BattleTutorialState.バーストチェイン発動:
            {
                // In these states, damage is limited so that the character is left with at least 1
                // HP.
                var hp = character.HitPoint;
                // This applies only when the change would take HP to 0 or below. HP 5 with -8
                // gives -3, so the change becomes -5 + 1 = -4 and HP ends at 1. HP 1 with -3
                // becomes 0. HP 5 with -2 passes unchanged.
                if (hp + addHitPoint <= 0)
                {
                    if (hp == 1)
                    {
                        // 【処理】
                        // すでにHPが1しかない場合はダメージを0にして、死なせない
                        addHitPoint = 0;
                    }
                    else
                    {
                        // 【処理】
                        // 1になるようにだけ　ダメージを減らす
                        addHitPoint = -hp + 1;
                    }
                }

                return addHitPoint;
            }
            
            default:
            {
                // States not listed apply the change as given, so enemies can be defeated normally
                // there.
                return addHitPoint;
            }
        }
    }

    /// <summary>
    /// バーストチェインの結果が出た時
    /// </summary>
    public void OnBurstChainEnd()
    {
        // A burst chain result finishes the tutorial only in バーストチェイン終了. In every other state this
        // call does nothing.
        if (State == BattleTutorialState.バーストチェイン終了)
        {
            UpdateCheckPoint(BattleTutorialState.バトルチュートリアル終了);
        }
    }
    
    #region EventSystem.Playメソッドたち
    #region EventSystem(操作系)メソッド
    // 全操作ができる説明用メソッド
    private void OnEnableEventSystem()
    {
        // 【処理】
        // あるフレーム時間経ってから、
        // EventSystemをOnにする
        this.StartCoroutineContinue(
            // 待機して、
            this.WaitCoroutine(BattleYielders.WaitForSeconds(0.2f)),
            // その後、EventSystemをOnにする
            this.ConvertToCoroutine(() => { _battleManager.EventSystem.enabled = true; }));
    }

    // 全操作ができない説明用メソッド
    private void OnDisableEventSystem()
    {
        // 【処理】
        // EventSystemをOffにする
        _battleManager.EventSystem.enabled = false;
    }

    /// 時間停止用メソッド
    private void OnStopTime()
    {
        // Setting the scale to 0 makes Time.deltaTime 0, which pauses anything driven by scaled
        // time. Update callbacks still run. Many explanation steps call this before showing their
        // balloon.
        Time.timeScale = 0;
    }

    /// 時間停止解除用メソッド
    private void OnResumeTime()
    {
        // Sets the scale back to 1, not to a saved earlier value. Any other scale that was active
        // before OnStopTime is not restored.
        Time.timeScale = 1;
    }
    #endregion

    #region 総合説明用メソッド
    /// <summary>
    /// チュートリアルバトルを開始しますの説明
    /// </summary>
    private void Processｰチュートリアルバトルを開始します()
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.チュートリアルバトルを開始します);
    }

    /// <summary>
    /// チュートリアルバトルを開始しますの説明を押したら、
    /// 上画面の説明
    /// </summary>
    private void Processｰ上画面説明へ(Unit x)
    {
        // Only the balloon moves on to its next voice; State is not touched here.
        _tutorialManager.BalloonController.OnNextToVoice();
    }
    #endregion

    #region 上画面説明用メソッド
    /// <summary>
    /// 上画面説明を大きく表示する
    /// </summary>
    private void ProcessｰShowX上画面説明(Unit x)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.上画面右側があなたのパーティで左側が相手のパーティです);

        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.上画面右側があなたのパーティで左側が相手のパーティです);
    }

    /// <summary>
    /// 上画面説明を押したら、
    /// 下画面説明
    /// </summary>
    private void Processｰ下画面説明へ(Unit x)
    {
        // Advances the voice only. The state change comes later, from ProcessｰOK上画面説明 or its NG
        // twin.
        _tutorialManager.BalloonController.OnNextToVoice();
    }
    
    /// <summary>
    /// OK:上画面説明に進める
    /// </summary>
    private void ProcessｰOK上画面説明(Unit x)
    {
        // Clears the description cursor that ProcessｰShowX上画面説明 set, before leaving this step.
        _tutorialManager.FrameController.Init();
        // The OK and NG handlers both go to 下画面説明, so progress is the same whichever one runs.
        UpdateCheckPoint(BattleTutorialState.下画面説明);
    }
    
    /// <summary>
    /// NG:上画面説明に進めない
    /// </summary>
    private void ProcessｰNG上画面説明(Exception ex)
    {
        // The exception is not inspected. The error path resets the cursor and advances exactly as
        // the OK path does.
        _tutorialManager.FrameController.Init();
        UpdateCheckPoint(BattleTutorialState.下画面説明);
    }
    #endregion

    #region 下画面説明用メソッド
    /// <summary>
    /// 下画面を説明する
    /// </summary>
    private void ProcessｰShowX下画面説明()
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.下画面のキャラクターコマンドをタップする事でそのキャラクターが);

        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.下画面のキャラクターコマンドをタップする事でそのキャラクターが);
    }

    /// <summary>
    /// 下画面説明を押したら、
    /// キャラ操作説明
    /// </summary>
    private void Processｰキャラクターコマンド説明へ(Unit x)
    {
        // Moves the balloon on; the tutorial stays in its current state.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:下画面説明に進める
    /// </summary>
    private void ProcessｰOK下画面説明(Unit x)
    {
        // Removes the lower-screen description cursor.
        _tutorialManager.FrameController.Init();
        // Goes to キャラクターコマンド説明. The NG handler below does the same.
        UpdateCheckPoint(BattleTutorialState.キャラクターコマンド説明);
    }

    /// <summary>
    /// NG:下画面説明に進めない
    /// </summary>
    private void ProcessｰNG下画面説明(Exception ex)
    {
        // The error path repeats the cursor reset, so no stale cursor stays on screen.
        _tutorialManager.FrameController.Init();
        UpdateCheckPoint(BattleTutorialState.キャラクターコマンド説明);
    }
    #endregion

    #region キャラ操作説明用メソッド
    /// <summary>
    /// キャラクターコマンドを説明する
    /// </summary>
    private void ProcessｰShowXキャラクターコマンド説明()
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.キャラクターコマンドの左にある白いバーはキャラクターの);
        
        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.キャラクターコマンドの左にある白いバーはキャラクターの);
    }

    /// <summary>
    /// キャラコマンド説明を押したら、
    /// キャラ操作説明
    /// </summary>
    private void Processｰキャラクターの攻撃はターン毎に1人1回しか実行できず(Unit x)
    {
        // Voice advance only; no cursor or state change.
        _tutorialManager.BalloonController.OnNextToVoice();
    }
    
    /// <summary>
    /// OK:キャラクターコマンド説明に進める
    /// </summary>
    private void ProcessｰOKキャラ操作説明(Unit a)
    {
        // Clears the command description cursor.
        _tutorialManager.FrameController.Init();
        // Goes to キャラクター動かす. From here TryExeucteGuard starts refusing guards, because that state
        // is in its refusal list.
        UpdateCheckPoint(BattleTutorialState.キャラクター動かす);
    }
    
    /// <summary>
    /// NG:キャラクターコマンド説明に進めない
    /// </summary>
    private void ProcessｰNGキャラ操作説明(Exception ex)
    {
        // Same reset and destination as the OK handler; the exception is ignored.
        _tutorialManager.FrameController.Init();
        UpdateCheckPoint(BattleTutorialState.キャラクター動かす);
    }
    
    /// <summary>
    /// 実際にコマンドを１つ動かしてみましょうの説明
    /// </summary>
    private void Processｰキャラの動かし方()
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.それでは実際に1キャラクターだけ動かしてみましょう);
    }
    
    /// <summary>
    /// 実際にコマンドを１つ動かしましたの説明を押したら、
    /// コマンド動かす
    /// </summary>
    private void Processｰキャラ動かす説明(Unit x)
    {
        // Advances the voice. The state change waits for the コマンド実行 OK/NG pair.
        _tutorialManager.BalloonController.OnNextToVoice();
    }
    #endregion

    #region コマンド実行用メソッド
    /// <summary>
    /// OK:コマンド実行に進める
    /// </summary>
    private void ProcessｰOKコマンド実行(Unit a)
    {
        // Goes to 初攻撃コマンド押下待機中, where TryExecuteAttack accepts the first attack and advances.
        // Unlike the earlier pairs, neither handler here calls FrameController.Init.
        UpdateCheckPoint(BattleTutorialState.初攻撃コマンド押下待機中);
    }

    /// <summary>
    /// NG:コマンド実行に進めない
    /// </summary>
    private void ProcessｰNGコマンド実行(Exception ex)
    {
        // The error path reaches the same waiting state.
        UpdateCheckPoint(BattleTutorialState.初攻撃コマンド押下待機中);
    }
    #endregion

    #region シールド説明用メソッド
    /// <summary>
    /// シールド状態を説明する
    /// </summary>
    private void ProcessｰShowXシールド状態説明(Unit x)
    {
        // 【時間停止】
        OnStopTime();
        
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.キャラクターにはディフェンスシールドが展開されており);
    
        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetEnemyCursor(_battleManager.TargetDeckPosition.Value);
    }

    /// <summary>
    /// ディフェンスシールドが展開されての説明を押したら、
    /// 解除方法の説明
    /// </summary>
    private void Processｰ解除方法の説明(Unit x)
    {
        // Moves the balloon from the shield introduction to the next voice.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// 解除方法の説明
    /// </summary>
    private void Processｰ解除方法(Unit x)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.解除するには沢山のクリティカルを重ねてシールド状態を);
    }

    /// <summary>
    /// 相手キャラのディフェンスシールド状態を解除するには沢山のクリティカルを重ねてシールド状態をブレイクさせるのでの説明を押したら、
    /// マジック攻撃無視の説明
    /// </summary>
    private void Processｰマジック攻撃無視の説明へ(Unit x)
    {
        // Voice advance only. The enemy cursor set by ProcessｰShowXシールド状態説明 stays in place until
        // the OK/NG pair clears it.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// マジック攻撃を無視できるの説明
    /// </summary>
    private void Processｰマジック攻撃無視の説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.魔法攻撃の場合はそれを無視してブレイクさせる事ができます);
    }

    /// <summary>
    /// 魔法攻撃の場合はそれを無視してブレイクさせる事ができますの説明を押したら、
    /// 攻撃説明
    /// </summary>
    private void Processｰ攻撃説明(Unit x)
    {
        // Last voice step of the shield explanation; State is still unchanged here.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:シールド状態説明に進める（ブレイク待機に飛ばす）
    /// </summary>
    private void ProcessｰOKシールド状態説明(Unit x)
    {
        // Clears the enemy cursor placed on the target position.
        _tutorialManager.FrameController.Init();
        // Goes to シールドブレイク待機中. There TryDecrementShieldBreakRate still limits gauge reduction to
        // Position1, and AddHitPoint keeps enemies at 1 HP or more.
        UpdateCheckPoint(BattleTutorialState.シールドブレイク待機中);
    }

    /// <summary>
    /// NG:シールド説明に進めない
    /// </summary>
    private void ProcessｰNGシールド状態説明(Exception ex)
    {
        // The error path resets the cursor and enters the same waiting state.
        _tutorialManager.FrameController.Init();
        UpdateCheckPoint(BattleTutorialState.シールドブレイク待機中);
    }
    #endregion

    #region シールドブレイク説明用メソッド
    /// <summary>
    /// シールド状態を解除出来ましたの説明
    /// </summary>
    private void ProcessｰShowXシールド条件クリア(Unit x)
    {
        // 【時間停止】
        OnStopTime();

        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.相手のシールドをブレイクさせる事に成功しました);
    }

    /// <summary>
    /// 相手のディフェンスシールドをブレイクさせる事に成功しましたを押したら、
    /// ダメージ説明
    /// </summary>
    private void Processダメージ説明へ(Unit x)
    {
        // Moves from the break-success balloon to its next voice.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// より多くのダメージが与えられるの説明
    /// </summary>
    private void Processダメージ説明(Unit x)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.ここからはより多くのダメージを与える事ができさらにコンボのカウントも始まります);
    }

    /// <summary>
    /// ここからはより多くのダメージを与える事ができさらにコンボのカウントも始まりますの説明を押したら、
    /// ディフェンスシールド状態を解除の説明
    /// </summary>
    private void Processディフェンスシールド解除の説明へ(Unit x)
    {
        // Voice advance only; the state is unchanged.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// ディフェンスシールド状態を解除の説明
    /// </summary>
    private void Processディフェンスシールド解除の説明(Unit x)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.それでは残りのキャラクターも全てタップして攻撃してみましょう);

        // 【説明対象カーソル非表示】
        _tutorialManager.FrameController.Init();
    }

    /// <summary>
    /// それでは残りのキャラクターも全てタップして攻撃してみましょうの説明を押したら、
    /// ターン終了時の説明
    /// </summary>
    private void Processターン終了時の説明へ(Unit x)
    {
        // Final voice step of this explanation, before the シールドブレイク OK/NG pair.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:シールドブレイク待機に進める
    /// </summary>
    private void ProcessｰOKシールドブレイク(Unit x)
    {
        // Goes to Enemyターンチェンジ待機中. There TryChangeEnemyTurn advances on the next enemy turn, and
        // AddHitPoint zeroes changes to the last living enemy.
        UpdateCheckPoint(BattleTutorialState.Enemyターンチェンジ待機中);
    }
    
    /// <summary>
    /// NG:シールドブレイク待機に進めない
    /// </summary>
    private void ProcessｰNGシールドブレイク(Exception ex)
    {
        // Same destination on the error path.
        UpdateCheckPoint(BattleTutorialState.Enemyターンチェンジ待機中);
    }
    #endregion

    #region Enemyターンチェンジ説明用メソッド
    /// <summary>
    /// ターン終了時は自動的に相手のターンに移行しますの説明
    /// </summary>
    private void ProcessｰShowXターン終了時は相手のターンに移行(Unit a)
    {
        // 【時間停止】
        OnStopTime();

        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.こちらの攻撃可能キャラクターがいなくなったら相手の攻撃ターンに移ります);
    }

    /// <summary>
    /// こちらの攻撃可能キャラクターがいなくなったら相手の攻撃ターンに移りますの説明を押したら、
    /// キャラクターの動作や攻撃については次のターンにリセットされます
    /// </summary>
    private void Processキャラクターの動作や攻撃については次のターンにリセットされて(Unit x)
    {
        // Voice advance only; the turn-change balloon moves on.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:Enemyターンチェンジ待機中に進める
    /// </summary>
    private void ProcessｰOKEnemyターンチェンジ待機へ(Unit x)
    {
        // Goes to Playerターンチェンジ待機中. TryIncrementTurnCount advances to ターン数増加 once the turn count
        // rises.
        UpdateCheckPoint(BattleTutorialState.Playerターンチェンジ待機中);
    }

    /// <summary>
    /// NG:Enemyターンチェンジ待機中に進めない
    /// </summary>
    private void ProcessｰNGEnemyターンチェンジ待機へ(Exception ex)
    {
        // Same destination whichever handler runs.
        UpdateCheckPoint(BattleTutorialState.Playerターンチェンジ待機中);
    }
    #endregion

    #region Playerターンチェンジ説明用メソッド
    /// <summary>
    /// ターンは1とカウントされますの説明
    /// </summary>
    private void ProcessｰShowXターンは1とカウントされます(Unit a)
    {
        // 【時間停止】
        OnStopTime();

        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.ターンはあなたと相手の攻撃が終わった時点で1とカウントされます);
    }

    /// <summary>
    /// ターンはあなたと相手の攻撃が終わった時点で1とカウントされますの説明を押したら、
    /// ターンの進行の流れを説明した後に２回目のバトルを開始します
    /// </summary>
    private void Processターンの進行の流れを説明した後に２回目のバトルを開始します(Unit x)
    {
        // Voice advance before the second battle is set up.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:Playerターンチェンジ待機中に進める
    /// </summary>
    private void ProcessｰOKPlayerターンチェンジ待機へ(Unit x)
    {
        // Goes to 二回目のバトル開始待機中. ExecuteNextBattleStart then moves it to 二回目のバトル開始.
        UpdateCheckPoint(BattleTutorialState.二回目のバトル開始待機中);
    }

    /// <summary>
    /// NG:Playerターンチェンジ待機中に進めない
    /// </summary>
    private void ProcessｰNGPlayerターンチェンジ待機へ(Exception ex)
    {
        // The error path enters the same waiting state.
        UpdateCheckPoint(BattleTutorialState.二回目のバトル開始待機中);
    }
    #endregion

    #region 二回目のバトル開始説明用メソッド
    /// <summary>
    /// 説明：ガードの説明をする
    /// </summary>
    private void Processｰガードの説明をする(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.キャラクターコマンドを左右どちらかにフリックする事でガード状態になります);

        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.キャラクターコマンドを左右どちらかにフリックする事でガード状態になります);
    }

    /// <summary>
    /// キャラクターコマンドを左右どちらかにフリックする事でガード状態になりますの説明を押したら、
    /// ガード状態の説明
    /// </summary>
    private void Processｰガード状態の説明へ(Unit x)
    {
        // Moves the guard explanation on to its next voice.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// ガード状態の説明
    /// </summary>
    private void Processｰガード状態の解除の説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.ガードはターンの開始時のみ行う事が可能です);
    }

    /// <summary>
    /// ガードはターンの開始時のみ行う事が可能ですの説明を押したら、
    /// ガード操作の説明
    /// </summary>
    private void Processｰガード操作の説明へ(Unit x)
    {
        // Voice advance only; guards are still refused in the current state.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// ガード操作の説明
    /// </summary>
    private void Processｰガード操作の説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.それでは中央のキャラクターを左右どちらかにフリックしてガードをしてみましょう);
    }

    /// <summary>
    /// それでは中央のキャラクターを左右どちらかにフリックしてガードをしてみましょうの説明を押したら、
    /// ガード操作
    /// </summary>
    private void Processｰガード操作へ(Unit x)
    {
        // Final voice step before the guard input is awaited.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:二回目のバトル開始待機中に進める
    /// </summary>
    private void ProcessｰOK二回目のバトル開始待機(Unit a)
    {
        // Removes the guard description cursor.
        _tutorialManager.FrameController.Init();
        // Goes to ガード待機中. It is the only state where CanDisabledGuardFlick is false, and there
        // TryExeucteGuard advances to ガード.
        UpdateCheckPoint(BattleTutorialState.ガード待機中);
    }

    /// <summary>
    /// NG:二回目のバトル開始待機中に進めない
    /// </summary>
    private void ProcessｰNG二回目のバトル開始待機(Exception ex)
    {
        // The error path reaches ガード待機中 with the cursor cleared as well.
        _tutorialManager.FrameController.Init();
        UpdateCheckPoint(BattleTutorialState.ガード待機中);
    }
    #endregion

    #region ガード説明用メソッド
    /// <summary>
    /// ガード画像の説明
    /// </summary>
    private void Processガード画像の説明(Unit x)
    {
        // 【時間停止】
        OnStopTime();
        
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.ガード中はダメージを大幅に軽減する事ができますがそのターンは攻撃に参加できなくなります);
        
        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.ガード中はダメージを大幅に軽減する事ができますがそのターンは攻撃に参加できなくなります);
    }

    /// <summary>
    /// ガード中はダメージを大幅に軽減する事ができますがそのターンは攻撃に参加できなくなりますの説明を押したら、
    /// ガード状態を解除する方法の説明
    /// </summary>
    private void Processガード状態を解除する方法の説明へ(Unit x)
    {
        // Moves the guard result explanation on.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// ガード状態を解除する方法の説明
    /// </summary>
    private void Processガード状態を解除する方法の説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.それではキャラクターコマンドをタップして相手を全滅させてみましょう);
    }

    /// <summary>
    /// それではキャラクターコマンドをタップして相手を全滅させてみましょうの説明を押したら、
    /// 三回目のバトル開始待機へ
    /// </summary>
    private void Process三回目のバトル開始待機へ(Unit x)
    {
        // Voice advance before the third battle wait.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:三回目のバトル開始待機中に進める
    /// </summary>
    private void ProcessｰOK三回目のバトル開始待機(Unit a)
    {
        // Clears the guard image cursor.
        _tutorialManager.FrameController.Init();
        // Goes to 三回目のバトル開始待機中, which ExecuteNextBattleStart turns into 三回目のバトル開始.
        UpdateCheckPoint(BattleTutorialState.三回目のバトル開始待機中);
    }

    /// <summary>
    /// NG:三回目のバトル開始待機中に進めない
    /// </summary>
    private void ProcessｰNG三回目のバトル開始待機(Exception ex)
    {
        // Same reset and destination on the error path.
        _tutorialManager.FrameController.Init();
        UpdateCheckPoint(BattleTutorialState.三回目のバトル開始待機中);
    }
    #endregion

    #region バーストゲージ一回目満タンになるまで待機中用メソッド
    /// <summary>
    /// 特殊攻撃操作の説明
    /// </summary>
    private void Processｰバーストアタック操作の説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.このバトルでは必殺技であるバーストアタックについて説明します);
    }

    /// <summary>
    /// 特殊攻撃操作の説明を押したら、
    /// ゲージのMaxの説明
    /// </summary>
    private void Processゲージの最後に到達した時の説明へ(Unit x)
    {
        // Voice advance within the burst attack introduction.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// ゲージのMaxの説明
    /// </summary>
    private void ProcessゲージのMAX状態説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.画面中央にある矢印ゲージはHIT数やブレイククリティカル等);

        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.画面中央にある矢印ゲージはHIT数やブレイククリティカル等);
    }

    /// <summary>
    /// 画面中央にある矢印ゲージはHIT数やブレイククリティカル等この技を当てる事が出来ると加算されていきますの説明を押したら、
    /// バーストアタックについての説明
    /// </summary>
    private void Processバーストアタックについての説明(Unit x)
    {
        // Moves on from the arrow gauge description; its cursor stays until a later step replaces
        // it.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// バーストアタックについての説明
    /// </summary>
    private void ProcessArrowGaugeMaxの説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.これが100まで満たされると必殺技の発動可能状態になります);
    }

    /// <summary>
    /// これが100まで満たされると必殺技の発動可能状態になりますの説明を押したら、
    /// 必殺技ゲージを直接溜めるの説明
    /// </summary>
    private void Process必殺技ゲージを直接溜めるの説明へ(Unit x)
    {
        // Voice advance only.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// 必殺技ゲージを直接溜めるの説明
    /// </summary>
    private void Process必殺技ゲージを直接溜めるの説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.今回は一気に溜まる様に調整していますのでまずはキャラクターをタップして攻撃してみましょう);
    }

    /// <summary>
    /// 今回は一気に溜まる様に調整していますのでまずはキャラクターをタップして攻撃してみましょうの説明を押したら、
    /// ゲージをたくさん貯める説明
    /// </summary>
    private void Processゲージをたくさん貯める説明へ(Unit x)
    {
        // Last voice step before the first gauge-fill wait.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:バーストゲージ一回目満タンになるまで待機中に進める
    /// </summary>
    private void ProcessｰOKバーストゲージ一回目満タンになるまで待機中(Unit a)
    {
        // Goes to the first gauge-fill wait. There TryAddBurstGauge turns every positive gain into
        // 20 and advances once MaxBurstGauge is reached.
        UpdateCheckPoint(BattleTutorialState.バーストゲージ一回目満タンになるまで待機中);
    }

    /// <summary>
    /// NG:バーストゲージ一回目満タンになるまで待機中　に進めない
    /// </summary>
    private void ProcessｰNGバーストゲージ一回目満タンになるまで待機中(Exception ex)
    {
        // The error path starts the same wait.
        UpdateCheckPoint(BattleTutorialState.バーストゲージ一回目満タンになるまで待機中);
    }
    #endregion

    #region バーストゲージ一回目満タンになった時用メソッド
    /// <summary>
    /// 必殺技ゲージ100の画像の説明
    /// </summary>
    private void Processｰ必殺技ゲージ１００の説明(Unit a)
    {
        // 【時間停止】
        OnStopTime();

        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.バーストゲージが100溜まった状態になりました);

        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.バーストゲージが100溜まった状態になりました);
    }

    /// <summary>
    /// バーストゲージが100溜まった状態になりましたの説明を押したら、
    /// バーストアタック状態説明
    /// </summary>
    private void Processバーストアタック発動説明(Unit x)
    {
        // Moves on from the full-gauge balloon.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// 必殺技ゲージが１００になった状態の説明
    /// </summary>
    private void ProcessバーストアタックをConditionClear(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.この状態でバーストアタックを打たせたいキャラクターの);

        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.この状態でバーストアタックを打たせたいキャラクターの);
    }

    /// <summary>
    /// この状態でバーストアタックを打たせたいキャラクターの方向にフリックしましょうの説明を押したら、
    /// 打ち消しの説明
    /// </summary>
    private void Process打ち消しの説明(Unit x)
    {
        // Voice advance; the burst attack description cursor remains.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// 打ち消し方法の説明
    /// </summary>
    private void Process打ち消し方法の説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.尚通常では中央の帯を下方向にフリックするか発動せずに);

        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.尚通常では中央の帯を下方向にフリックするか発動せずに);
    }

    /// <summary>
    /// 尚、通常では中央の帯を下方向にフリックするか発動せずに時間が経つことでこのゲージを収める事ができますが今回はチュートリアルなのでそのまま発動を優先しますの説明を押したら、
    /// チュートリアルで早送りの説明
    /// </summary>
    private void Processチュートリアルで早送りの説明へ(Unit x)
    {
        // Voice advance after the cancel explanation.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// チュートリアルで早送りの説明
    /// </summary>
    private void Processチュートリアルで早送りの説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.それでは中央のキャラクターを上方向にフリックしてみましょう);

        // 【説明対象カーソル非表示】
        _tutorialManager.FrameController.Init();
    }

    /// <summary>
    /// それでは中央のキャラクターを上方向にフリックしてみましょうの説明を押したら、
    /// 特殊攻撃操作の指示
    /// </summary>
    private void Process特殊攻撃操作の指示へ(Unit x)
    {
        // Final voice step before the first burst attack is awaited.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:バーストゲージ一回目満タンに進める
    /// </summary>
    private void ProcessｰOKバーストゲージ一回目満タン(Unit x)
    {
        // Goes to バーストアタック一回目発動待機中. There CanDisabledBurstFlick is false, both flick cursors stay
        // hidden, and ExecuteBurstAttack disables the burst flick cursor.
        UpdateCheckPoint(BattleTutorialState.バーストアタック一回目発動待機中);
    }

    /// <summary>
    /// NG:バーストゲージ一回目満タン　に進めない
    /// </summary>
    private void ProcessｰNGバーストゲージ一回目満タン(Exception ex)
    {
        // Same destination on the error path.
        UpdateCheckPoint(BattleTutorialState.バーストアタック一回目発動待機中);
    }
    #endregion

    #region バーストアタック一回目の説明用メソッド
    /// <summary>
    /// バーストアタック一回目のカットインが終わった時
    /// </summary>
    private void Processバーストアタック一回目カットイン終了(Unit x)
    {
        // Goes to バーストアタック一回目カットイン終了, where TryAddBurstGauge still refuses positive gains.
        UpdateCheckPoint(BattleTutorialState.バーストアタック一回目カットイン終了);
    }

    /// <summary>
    /// バーストアタックゲージの説明
    /// </summary>
    private void Processバーストアタックゲージの説明(Unit x)
    {
        // 【時間停止】
        OnStopTime();
    
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.このようにバーストアタックを打つと100あるバーストゲージが徐々に減少していきます);

        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.このようにバーストアタックを打つと100あるバーストゲージが徐々に減少していきます);
    }

    /// <summary>
    /// 発動したバーストアタックの終了後の動作一回目を押したら、
    /// バーストアタックの説明へ
    /// </summary>
    private void Processバーストアタックの説明へ(Unit x)
    {
        // Moves on from the gauge-decrease balloon.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// バーストアタック効果の説明
    /// </summary>
    private void Processバーストアタック効果の説明(Unit x)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.今発動しているバーストアタックによりもう一度100までたまれば2キャラクター目の);
    }

    /// <summary>
    /// バーストアタック効果の説明を押したら、
    /// ポジによって発動条件が異なる説明へ
    /// </summary>
    private void Processポジションによって発動条件が異なる説明へ(Unit x)
    {
        // Last voice step before the second gauge-fill wait.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:バーストゲージ二回目満タンになるまで待機中に進める
    /// </summary>
    private void ProcessｰOKバーストアタック発動待機1(Unit x)
    {
        // Goes to バーストゲージ二回目満タンになるまで待機中. There TryAddBurstGauge pins the gauge at MaxBurstGauge
        // and TryBurstAttackStartButton advances.
        UpdateCheckPoint(BattleTutorialState.バーストゲージ二回目満タンになるまで待機中);
    }

    /// <summary>
    /// NG:バーストゲージ二回目満タンになるまで待機中　に進めない
    /// </summary>
    private void ProcessｰNGバーストアタック発動待機1(Exception ex)
    {
        // The error path enters the same wait.
        UpdateCheckPoint(BattleTutorialState.バーストゲージ二回目満タンになるまで待機中);
    }
    #endregion

    #region バーストゲージ二回目満タンになった時用メソッド
    /// <summary>
    /// バーストゲージ発動後の説明
    /// </summary>
    private void Processバーストゲージ発動後の説明(Unit a)
    {
        // 【時間停止】
        OnStopTime();
    
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.人目のバーストアタックで再度ゲージが100まで溜まりましたので他のキャラクターの);

        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.人目のバーストアタックで再度ゲージが100まで溜まりましたので他のキャラクターの);
    }

    /// <summary>
    /// １人目のバーストアタックで再度ゲージが100までたまりましたので、他のキャラクターのターゲットにして、キャラクターコマンドを上方向にフリックしましょうの説明を押したら、
    /// キャラクターをバーストターゲットに指定の説明
    /// </summary>
    private void Processバーストゲージ連続発動の説明へ(Unit x)
    {
        // Voice advance within the second full-gauge explanation.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// キャラクターコマンドを上方向にフリックする説明
    /// </summary>
    private void Processキャラクターをバーストターゲットに指定の説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.キャラクターコマンドを上方向にフリックしましょう);

        // 【説明対象カーソルセット】
        _tutorialManager.FrameController.SetDescCursor(Voice.人目のバーストアタックで再度ゲージが100まで溜まりましたので他のキャラクターの);
    }

    /// <summary>
    /// キャラクターコマンドを上方向にフリックしましょうの説明を押したら、
    /// バーストアタック二回目発動待機へ
    /// </summary>
    private void Processバーストアタック二回目発動待機へ(Unit x)
    {
        // Final voice step before the second burst attack.
        _tutorialManager.BalloonController.OnNextToVoice();
    }
    
    /// <summary>
    /// OK:バーストゲージ二回目満タンになるまで待機中に進める
    /// </summary>
    private void ProcessｰOKバーストゲージ二回目満タンになるまで待機中(Unit x)
    {
        // Goes to バーストアタック二回目発動待機中, where ExecuteBurstAttack advances to バーストアタック二回目発動.
        UpdateCheckPoint(BattleTutorialState.バーストアタック二回目発動待機中);
    }

    /// <summary>
    /// NG:バーストゲージ二回目満タンになるまで待機中　に進めない
    /// </summary>
    private void ProcessｰNGバーストゲージ二回目満タンになるまで待機中(Exception ex)
    {
        // Same destination on the error path.
        UpdateCheckPoint(BattleTutorialState.バーストアタック二回目発動待機中);
    }
    #endregion

    #region バーストアタック二回目の説明用メソッド
    /// <summary>
    /// まだ発動可能
    /// </summary>
    private void Processまだ発動可能(bool x)
    {
        // Whatever the bool's value, the call goes to バーストアタック二回目終了, where TryExecuteBurstChain
        // refuses a chain.
        UpdateCheckPoint(BattleTutorialState.バーストアタック二回目終了);
    }

    /// <summary>
    /// バーストアタック終了時の説明
    /// </summary>
    private void Processバーストアタック終了時の説明(Unit a)
    {
        // 【時間停止】
        OnStopTime();

        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.バーストアタックを連発させればさせる程その時のゲージ減少幅は大きくなります);
    }

    /// <summary>
    /// バーストアタックを連発させればさせる程その時のゲージ減少幅は大きくなりますの説明を押したら、
    /// そのタイミングをよく計って下さいの説明へ
    /// </summary>
    private void Processバーストアタック発動のリスクの説明へ(Unit x)
    {
        // Moves on from the repeated-burst explanation.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// そのタイミングをよく計って下さいの説明
    /// </summary>
    private void Processそのタイミングをよく計って下さいの説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.今回のバーストアタックでは100まで溜まらなかったので技を発動出来るのはここまでです);
    }

    /// <summary>
    /// 今回のバーストアタックでは100まで溜まらなかったので技を発動出来るのはここまでですの説明を押したら、
    /// 発動できるのはここまで説明へ
    /// </summary>
    private void Process発動できるのはここまで説明へ(Unit x)
    {
        // Last voice step before the chain wait.
        _tutorialManager.BalloonController.OnNextToVoice();
    }
    
    /// <summary>
    /// OK:バーストチェイン発動待機中に進める
    /// </summary>
    private void ProcessｰOKバーストアタック発動待機2(Unit x)
    {
        // Goes to バーストチェイン発動待機中. TryExecuteBurstChain then allows the chain and advances to
        // バーストチェイン発動.
        UpdateCheckPoint(BattleTutorialState.バーストチェイン発動待機中);
    }

    /// <summary>
    /// NG:バーストチェイン発動待機中　に進めない
    /// </summary>
    private void ProcessｰNGバーストアタック発動待機2(Exception ex)
    {
        // The error path reaches the same waiting state.
        UpdateCheckPoint(BattleTutorialState.バーストチェイン発動待機中);
    }
    #endregion

    #region バーストチェイン発動時の説明メソッド
    /// <summary>
    /// 必殺技チェイン発動の説明
    /// </summary>
    private void Processバーストチェイン発動の説明(Unit a)
    {
        // 【時間停止】
        OnStopTime();

        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.キャラクター2人のバーストアタックを続けて打つことができたのでバーストチェインが発生しました);
    }

    /// <summary>
    /// キャラクター2人のバーストアタックを続けて打つことができたのでバーストチェインが発生しましたの説明を押したら、
    /// タップ回数の説明へ
    /// </summary>
    private void Processタップ回数の説明へ(Unit x)
    {
        // Voice advance within the chain explanation.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// チェイン数カウントにタップ数が入るの説明
    /// </summary>
    private void Processチェイン数カウントにタップ数が入るの説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.チェイン数分のカウント内にできるだけ多くの連続タップを行います);
    }

    /// <summary>
    /// チェイン数分のカウント内にできるだけ多くの連続タップを行いますを押したら、
    /// 連続タップ実施の説明へ
    /// </summary>
    private void Processミス判定の説明へ(Unit x)
    {
        // Moves on to the tapping instruction balloon.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// 下画面を沢山タップする説明
    /// </summary>
    private void Processタップミスは不利になるのでタップの際には注意しましょうの説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.それでは下画面を沢山タップしてみましょう);
    }

    /// <summary>
    /// それでは下画面を沢山タップしてみましょうの説明を押したら、
    /// 連続タップ実施の説明へ
    /// </summary>
    private void Process連続タップ実施の説明へ(Unit x)
    {
        // Final voice step of the chain explanation; the state stays unchanged.
        _tutorialManager.BalloonController.OnNextToVoice();
    }
    #endregion

    #region バーストチェイン発動時の終了時の説明メソッド
    /// <summary>
    /// 必殺技が出来る事についての説明
    /// </summary>
    private void Process必殺技が出来る事についての説明(Unit a)
    {
        // 【時間停止】
        OnStopTime();

        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.バーストアタックの種類によって技の発動でどれだけバーストゲージを溜められるかが異なります);
    }

    /// <summary>
    /// バーストアタックの種類によって技の発動でどれだけバーストゲージを溜められるかが異なりますの説明を押したら、
    /// パーティ編成についての説明へ
    /// </summary>
    private void Processパーティ編成についての説明へ(Unit x)
    {
        // Moves on from the burst type explanation.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// パーティ編成についての説明
    /// </summary>
    private void Processパーティ編成についての説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.全員のバーストチェインが発動可能になるパーティ編成を目指してみてください);
    }

    /// <summary>
    /// 全員のバーストチェインが発動可能になるパーティ編成を目指してみてくださいの説明を押したら、
    /// それではの説明へ
    /// </summary>
    private void Processそれではの説明へ(Unit x)
    {
        // Voice advance only.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// それでは相手を全滅させましょうの説明
    /// </summary>
    private void Processそれではの説明(Unit a)
    {
        // 【吹き出しセット】
        _tutorialManager.BalloonController.SetBattleBalloonTransform(Voice.それでは相手を全滅させましょう);
    }

    /// <summary>
    /// それでは相手を全滅させましょうの説明を押したら、
    /// マルチプレイの説明へ
    /// </summary>
    private void Processマルチプレイの説明へ(Unit x)
    {
        // Last voice step before the OK/NG pair closes the chain explanation.
        _tutorialManager.BalloonController.OnNextToVoice();
    }

    /// <summary>
    /// OK:バーストチェイン発動待機中に進める
    /// </summary>
    private void ProcessｰOKバーストチェイン発動待機(Unit x)
    {
        // Goes to バーストチェイン終了. There AddHitPoint zeroes changes to the last living enemy, and
        // OnBurstChainEnd can finish the tutorial.
        UpdateCheckPoint(BattleTutorialState.バーストチェイン終了);
    }

    /// <summary>
    /// NG:バーストチェイン発動待機中に進めない
    /// </summary>
    private void ProcessｰNGバーストチェイン発動待機(Exception ex)
    {
        // Same destination on the error path.
        UpdateCheckPoint(BattleTutorialState.バーストチェイン終了);
    }
    #endregion

    #region バーストチェイン終了時用メソッド
    /// <summary>
    /// 必殺技による４体撃破はあえて今はやらない
    /// </summary>
    private void Processあえて今はやらない(Unit x)
    {
        // バーストチェインは行わない
        UpdateCheckPoint(BattleTutorialState.バーストチェイン結果表示);
    }

    /// <summary>
    /// バーストチェイン結果表示に進める
    /// </summary>
    private void Processバーストチェイン結果表示へ(Unit x)
    {
        // Same target state as Processあえて今はやらない. In バーストチェイン結果表示, AddHitPoint also zeroes changes
        // to the last living enemy.
        UpdateCheckPoint(BattleTutorialState.バーストチェイン結果表示);
    }
    #endregion
    #endregion
}
