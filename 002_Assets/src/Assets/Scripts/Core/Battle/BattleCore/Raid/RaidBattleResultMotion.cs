/*
 * Handles how a raid battle ends when the player loses, gives up or runs out of time, and where
 * navigation goes next. The constructor activates the cut-in object and sets LoseAction, which
 * branches on the diamond balance. GameOverAction and ContinueConfirmAction build notice dialogs
 * that lead to each other, to sending the turn result, or to scene loads. Most exits switch to the
 * home BGM and load RaidModeScene or HomeScene. OnSuccessLose splits a RaidBattleLoseDto into win,
 * time-up or neither.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Raid;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    /// <summary>
    /// バトルの進行上の演出の制御をする。
    /// インゲームにしか存在しえない。
    /// </summary>
    public sealed partial class RaidBattleResultMotion : BattleResultMotion
    {
        public RaidBattleResultMotion(BattleResultCutInController battleResultCutInController)
            : base(battleResultCutInController)
        {
            // 負けた時
            if (!BattleResultCutInController.gameObject.activeInHierarchy)
            {
                BattleResultCutInController.gameObject.SetActive(true);
            }

            // LoseAction is read inside its own body only when it runs, which is after this
            // assignment, so OnLoadLose receives this same lambda as its second argument.
            LoseAction =
                () =>
                    {
                        // With 3 or more diamonds the first callback opens the game-over dialog;
                        // with fewer it opens a shortage notice that offers the shop.
                        if (SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond >= 3)
                        {
                            OnLoadLose(() => { GameOverAction(); }, LoseAction);
                        }
                        else
                        {
                            OnLoadLose(() =>
                                {
                                    // The notice shows the current balance, and both buttons
                                    // switch to the home BGM before leaving, to ShopScene or back
                                    // to RaidModeScene.
                                    NoticeManager.Instance.CreateNoticeShort(
                                        "ダイヤ不足",
                                        string.Join(
                                            Environment.NewLine,
                                            new[]
                                                {
                                                    "ダイヤが不足しています。",
                                                    "ダイヤ購入ショップへ移動しますか？",
                                                    string.Empty,
                                                    string.Format(
                                                        "（ダイヤ所持数：{0} 個）",
                                                        SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond)
                                                }),
                                        "ショップへ",
                                        () =>
                                            {
                                                BgmController.Play(BGM.ホームテーマ);
                                                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("ShopScene");
                                            },
                                        "キャンセル",
                                        () =>
                                            {
                                                BgmController.Play(BGM.ホームテーマ);
                                                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("RaidModeScene");
                                            },
                                        null,
                                        null);
                                }, LoseAction);
                        }
                    };
        }

        /// <summary>
        /// Each read builds a new lambda. Running it opens a two-button dialog where 中断 runs
        /// BreakBattle and 撤退 runs ExecuteRaidRetire.
        /// </summary>
        protected override UnityAction ContinueConfirmAction
        {
            get
            {
                return () => NoticeManager.Instance.CreateNoticeLong("戦闘離脱",
                    string.Join(Environment.NewLine, new[]
                        {
                            "<color=yellow>撤退</color>を選択すると",
                            "このバトルへの",
                            "参加権や攻略成功時の",
                            "報酬を得る事ができなくなります。",

                            Environment.NewLine,

                            "<color=yellow>中断</color>をすると攻略成功時の",
                            "報酬を獲得出来る他、",
                            "任意のタイミングでダイヤを使用し、",
                            "戦線に復帰する事が出来ます。"
                        }),
                    "中断", BreakBattle, "撤退", ExecuteRaidRetire);
            }
        }

        protected override UnityAction GameOverAction
        {
            get
            {
                // OK sends the turn result with true and calls ContinueSucceedAction only from
                // that send's completion callback. キャンセル reopens the ContinueConfirmAction dialog,
                // so the two dialogs can alternate.
                return () => NoticeManager.Instance.CreateNoticeShort(
                    "ゲームオーバー",
                    string.Format(
                        "{0}（ダイヤ所持数：<color=yellow>{1}</color>個）",
                        DetailText,
                        SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Diamond),
                    "OK",
                    () => BattleManager.Turn.SendTurnResult(
                        () =>
                        {
                            ContinueSucceedAction();
                        }, true),
                    "キャンセル",
                    ContinueConfirmAction);
            }
        }


        /// <summary>
        /// Unlike BreakBattle, this hides the cut-in before loading RaidModeScene; the BGM starts
        /// after the load is requested.
        /// </summary>
        protected override void Retire()
        {
            BattleResultCutInController.gameObject.SetActive(false);
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("RaidModeScene");
            BgmController.Play(BGM.ホームテーマ);
        }

        /// <summary>
        /// Returns to RaidModeScene and leaves the cut-in object as it is.
        /// </summary>
        private void BreakBattle()
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("RaidModeScene");
            BgmController.Play(BGM.ホームテーマ);
        }

        /// <summary>
        /// Goes to HomeScene rather than RaidModeScene, and as a static method it uses no instance
        /// state.
        /// </summary>
        private static void OnSuccessRetire()
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
            BgmController.Play(BGM.ホームテーマ);
        }

        /// <summary>
        /// IsWon is tested first, so a dto with both IsWon and IsTimeUp set takes the result path.
        /// A win builds a result parameter from the current quest and passes it to OnLoadResult,
        /// which for RaidQuest posts it to the raid result API. Time-up shows a failure notice
        /// whose OK returns to RaidModeScene. Only the remaining case runs succeedAction, and
        /// nothing happens if it is null.
        /// </summary>
        private static void OnSuccessLose(RaidBattleLoseDto dto, Action succeedAction)
        {
            if (dto.IsWon)
            {
                var quest = SingletonMonoBehaviour<BattleManager>.Instance.Quest;
                var parameter = quest.CreateQuestResultParameter();
                quest.OnLoadResult(parameter);
            }
            else if (dto.IsTimeUp)
            {
                NoticeManager.Instance.CreateNoticeShort("攻略失敗",
                    string.Format("時間内に討伐出来なかったので、{0}終了致しました。", Environment.NewLine),
                    "OK",
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("RaidModeScene");
                        BgmController.Play(BGM.ホームテーマ);
                    },
                    string.Empty);
            }
            else
            {
                if (succeedAction != null)
                {
                    succeedAction();
                }
            }
        }

        /// <summary>
        /// message is not read; a non-null failedAction is run, and a null one makes this a no-op.
        /// </summary>
        private static void OnHandledErrorLose(string message, UnityAction failedAction)
        {
            if (failedAction != null)
            {
                failedAction();
            }
        }
    }
}
