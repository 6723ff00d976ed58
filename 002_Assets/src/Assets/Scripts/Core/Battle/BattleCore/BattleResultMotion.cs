/*
 * Runs the end-of-battle win and lose presentation and the continue-or-retire flow that follows a
 * defeat. Initialize must run first: it spawns the Win and Lose animation controllers, hides both
 * and hooks LoseAction to the end of the lose animation. ExecuteLose shows that animation after
 * one second. When it ends, LoseAction charges AP or a ticket and then opens the game-over notice
 * or retires. The notices call into each other: game-over OK goes to the continue API, game-over
 * cancel goes to the retire confirmation, and cancelling that returns to game-over. A successful
 * continue plays the animator's continued state, resumes the battle and puts LoseAction back.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.Events;        

namespace Assets.Scripts.Core.Battle.BattleCore
{
    /// <summary>
    /// バトルリザルト演出
    /// </summary>
    public class BattleResultMotion
    {
        /// <summary>
        /// バトルマネージャ
        /// </summary>
        protected readonly BattleManager BattleManager;

        /// <summary>
        /// リザルトカットイン演出クラス
        /// </summary>
        public readonly BattleResultCutInController BattleResultCutInController;
        /// <summary>
        /// 詳細テキスト
        /// </summary>
        protected readonly string DetailText;

        /// <summary>
        /// Installed on Lose by Initialize. ContinueSucceedAction swaps it out while a continue
        /// plays and restores it once the battle resumes.
        /// </summary>
        protected UnityAction LoseAction { get; set; }

        /// <summary>
        /// コンテニュー確認中か
        /// </summary>
        public bool IsConfirmingContinue { get; set; }

        /// <summary>
        ///　勝利アニメーションのコントローラー
        /// </summary>
        protected BattleResultAnimationController Win { get; private set; }

        /// <summary>
        /// 　敗北アニメーションのコントローラー
        /// </summary>
        protected BattleResultAnimationController Lose { get; private set; }

        /// <summary>
        /// 選択時のコールバック
        /// </summary>
        protected virtual Action WinCompleteAction
        {
            // Each get returns a new delegate. Here it only hides Win, and subclasses can override
            // it to do more when the win animation ends.
            get
            {
                return () =>
                {
                    Win.gameObject.SetActive(false);
                };
            }
        }

        /// <summary>
        /// コンテニュー確認コールバック
        /// </summary>
        protected virtual UnityAction ContinueConfirmAction
        {
            get
            {
                return () =>
                {
                    // OK calls Retire and cancel calls GameOverAction, so the player keeps moving
                    // between the retire prompt and the continue offer until one of them is
                    // accepted.
                    const string title = "リタイア確認";
                    string message =
                        string.Join(Environment.NewLine,
                            new[]
                        {
                            "バトルを放棄しホーム画面に戻ります",
                            "<color=red>バトル中に入手したものは全て失われます</color>",
                            Environment.NewLine,
                            "本当によろしいですか？"
                        });
                    NoticeManager.Instance.CreateNoticeShort(title, message, "OK", Retire, "キャンセル", GameOverAction);
                };
            }
        }

        /// <summary>
        /// コンテニュー成功コールバック
        /// </summary>
        protected virtual UnityAction ContinueSucceedAction
        {
            get
            {
                return () =>
                {
                    // Runs after the continue API reports success. The heart is reset first, then
                    // the lose animator is switched to its continued state.
                    BattleManager.Heart.Reset();
                    var battleResultAnimator = Lose.GetComponent<Animator>();
                    battleResultAnimator.SetBool("IsContinued", true);
                    // The completion handler is replaced so that the end of the continued
                    // animation resumes the battle instead of running the defeat flow again.
                    Lose.CompleteAction = () =>
                    {
                        IsConfirmingContinue = false;
                        battleResultAnimator.SetBool("IsContinued", false);
                        Lose.gameObject.SetActive(false);

                        BattleManager.ContinueBattle();
                        // Restored last so that a later defeat in the same battle goes through
                        // LoseAction again.
                        Lose.CompleteAction = LoseAction;
                    };
                };
            }
        }

        /// <summary>
        /// ゲームオーバーコールバック
        /// </summary>
        protected virtual UnityAction GameOverAction
        {
            get
            {
                return () =>
                {
                    const string title = "ゲームオーバー";
                    // The diamond count is read each time the notice opens, so it shows the
                    // current balance.
                    string message = string.Format("{0}（ダイヤ所持数：<color=yellow>{1}</color>個）",
                        DetailText, SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond);
                    NoticeManager.Instance.CreateNoticeShort(title, message, "OK",
                        () =>
                        {
                            // OK passes ContinueSucceedAction and ContinueConfirmAction to the
                            // continue API controller.
                            BattleManager.BattleContinueApiController.OnLoad(ContinueSucceedAction, ContinueConfirmAction);
                        },
                        "キャンセル", ContinueConfirmAction);
                };
            }
        }

        public BattleResultMotion(BattleResultCutInController battleResultCutInController)
        {
            BattleResultCutInController = battleResultCutInController;
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            // The cost of 3 here matches the Diamond >= 3 check in LoseAction. The first newline
            // breaks the question in two, and the trailing one puts the diamond count in
            // GameOverAction on its own line.
            DetailText = string.Format("ダイヤを{0}個消費して{1}コンティニューしますか？{2}", 3, Environment.NewLine, Environment.NewLine);

            LoseAction = () =>
            {
                BattleManager.Turn.IsShow = false;
                BattleManager.Turn.IsAttackStart = true;
                
                // AP or a ticket is charged, depending on the quest flag, before anything is
                // offered. The continue decision runs only inside the callback.
                BattleManager.UseApOrTicket(BattleManager.Quest.ShouldUseApOrTicketByJudgedBattle, () =>
                {
                    // コンティニューが可能か?
                    var userInfo = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo;
                    var isTutorial = SingletonMonoBehaviour<GlobalObject>.Instance.IsTutorial;
                    // For example, a continuable non-tutorial quest with 2 diamonds goes to
                    // Retire, while the same quest with 3 opens the offer. The tutorial always
                    // gets the offer.
                    if (isTutorial || (BattleManager.QuestMaster.CanContinue && userInfo.Diamond >= 3))
                    {
                        // Stays true until the continued lose animation finishes in
                        // ContinueSucceedAction.
                        IsConfirmingContinue = true;
                        GameOverAction.Invoke();
                    }
                    else
                    {
                        Retire();
                    }
                });
            };
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public virtual void Initialize()
        {
            var battleResourceManager = SingletonMonoBehaviour<BattleResourceManager>.Instance;
            Win = battleResourceManager.Spawn<BattleResultAnimationController>(battleResourceManager.WinPrefab,
                battleResourceManager.GameResultRearPanel);
            Win.gameObject.SetActive(false);
            Lose = battleResourceManager.Spawn<BattleResultAnimationController>(battleResourceManager.LosePrefab,
                battleResourceManager.GameResultFrontPanel);
            // Moved to first sibling so that anything else under the front panel draws above it.
            Lose.transform.SetAsFirstSibling();
            Lose.gameObject.SetActive(false);

            Lose.CompleteAction = LoseAction;
        }

        /// <summary>
        /// 勝利の実行
        /// </summary>
        public void ExecuteWin()
        {
            // Set before the last-battle return, so the final battle still gets a completion
            // handler. CanChange lets the battle move on.
            Win.CompleteAction = () =>
            {
                BattleManager.Battle.CanChange = true;
                if (WinCompleteAction != null)
                    WinCompleteAction.Invoke();
            };

            // 最終戦はコルーチンを開始させたくないので hack
            if (BattleManager.Battle.IsLast) return;

            // Reached only when this is not the last battle.
            BattleManager.AllCharacterControllers.ForEach(x => x.CharacterMotion.HideShieldBreakText());
            // Hands three coroutines to the cut-in controller: heart absorption, a one-second wait
            // that then shows Win, and WinningRun on the Win object.
            BattleResultCutInController.StartCoroutineContinue(new IEnumerator[]
                {
                    BattleManager.Heart.OnAbsorbeHeart(),
                    BattleResultCutInController.WaitCoroutine(BattleYielders.WaitForSeconds(1f), () => Win.gameObject.SetActive(true)),
                    BattleManager.Battle.WinningRun(Win.gameObject)
                }, null);
        }

        /// <summary>
        /// 勝利アニメーションを消す
        /// </summary>
        public void DisabledWin()
        {
            // Deactivates only if active, so calling it repeatedly has no effect.
            if (Win.gameObject.activeSelf)
                Win.gameObject.SetActive(false);
        }

        /// <summary>
        /// 敗北の実行
        /// </summary>
        public virtual void ExecuteLose()
        {
            // Unity cannot start a coroutine on an inactive GameObject, so the cut-in controller
            // is activated first.
            if (!BattleResultCutInController.gameObject.activeInHierarchy)
            {
                BattleResultCutInController.gameObject.SetActive(true);
            }
            BattleResultCutInController.StartCoroutine(BattleResultCutInController.WaitCoroutine(BattleYielders.WaitForSeconds(1f), () => Lose.gameObject.SetActive(true)));
        }

        /// <summary>
        /// リタイアする
        /// </summary>
        protected virtual void Retire()
        {
            // Charges AP or a ticket, then hides the cut-in and loads HomeScene from inside the
            // callback.
            BattleManager.UseApOrTicket(BattleManager.Quest.ShouldUseApOrTicketByJudgedBattle, () =>
            {
                BattleResultCutInController.gameObject.SetActive(false);
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
            });
        }

        /// <summary>
        /// 続きは次回：攻撃ターンを使い切ったときの演出。聖戦本戦だけが行う
        /// </summary>
        public virtual void ExecuteToBeContinued()
        {
        }

        public virtual void SendContinue()
        {
            throw new NotImplementedException();
        }

        public virtual void ReceiveContinue()
        {
            throw new NotImplementedException();
        }
    }
}
