/*
 * Handles the loss flow of a first-round GvG battle. The constructor activates the cut-in object
 * and sets LoseAction, which posts the Lose API through OnLoadLose in both of its branches. If the
 * battle goes on, it either opens GameOverAction when the user has at least 3 diamonds or offers
 * the shop otherwise. GameOverAction's OK sends the turn result before ContinueSucceedAction, and
 * its cancel opens ContinueConfirmAction, which leads to BreakBattle or ExecuteRetire. BreakBattle
 * and Retire return to GvGTopScene, while a successful ExecuteRetire returns home.
 */
using Burst.Shared.Dto.GvG;
using UnityEngine.Events;
using UniRx;
using Assets.Scripts.Core.Utility;
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.EnumValues;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstBattleResultMotion : BattleResultMotion
    {
        public GvGFirstBattleResultMotion(BattleResultCutInController battleResultCutInController) : base(battleResultCutInController)
        {
            if (!BattleResultCutInController.gameObject.activeInHierarchy)
            {
                BattleResultCutInController.gameObject.SetActive(true);
            }
            LoseAction = new UnityAction(() =>
            {
                // The diamond count is read before the API call: with 3 or more the continue offer
                // follows, with 2 the shortage notice does. Either way LoseAction itself is passed
                // as the handled-error action.
                if (GlobalObject.Instance.UserInfo.Diamond >= 3)
                {
                    OnLoadLose(() =>
                    {
                        GameOverAction();
                    }, LoseAction);
                }
                else
                {
                    OnLoadLose(() =>
                    {
                        NoticeManager.Instance.CreateNoticeShort("ダイヤ不足",
                            string.Join(Environment.NewLine, "ダイヤが不足しています。", "ダイヤ購入ショップへ移動しますか？", string.Empty, $"（ダイヤ所持数：{GlobalObject.Instance.UserInfo.Diamond} 個）"),
                            "ショップへ", () =>
                            {
                                BgmController.Play(BGM.ホームテーマ);
                                GlobalNavigatorController.Instance.LoadScene("ShopScene");
                            }, "キャンセル", () =>
                            {
                                BgmController.Play(BGM.聖戦ホームテーマ);
                                GlobalNavigatorController.Instance.LoadScene("GvGTopScene");
                            });
                    }, LoseAction);
                }
            });
        }


        /// <summary>
        /// The first button runs BreakBattle and the second runs ExecuteRetire.
        /// </summary>
        protected override UnityAction ContinueConfirmAction => () => NoticeManager.Instance.CreateNoticeLong("戦闘離脱",
            string.Join(Environment.NewLine,
                "<color=yellow>撤退</color>を選択すると",
                "このバトルへの",
                "参加権や攻略成功時の",
                "報酬を得る事ができなくなります。", Environment.NewLine,
                "<color=yellow>中断</color>をすると攻略成功時の",
                "報酬を獲得出来る他、",
                "任意のタイミングでダイヤを使用し、",
                "戦線に復帰する事が出来ます。"), "中断", BreakBattle, "撤退", ExecuteRetire, false);
        /// <summary>
        /// OK sends the turn result with true and calls ContinueSucceedAction from its callback;
        /// cancel falls back to the leaving dialog.
        /// </summary>
        protected override UnityAction GameOverAction => () => NoticeManager.Instance.CreateNoticeShort("ゲームオーバー", $"{DetailText}（ダイヤ所持数：<color=yellow>{GlobalObject.Instance.UserInfo.Diamond}</color>個）", "OK",
            () => BattleManager.Turn.SendTurnResult(() => ContinueSucceedAction(), true), "キャンセル", ContinueConfirmAction);

        protected override void Retire()
        {
            // Unlike BreakBattle, Retire also hides the cut-in object before leaving.
            BattleResultCutInController.gameObject.SetActive(false);
            GlobalNavigatorController.Instance.LoadScene("GvGTopScene");
            BgmController.Play(BGM.聖戦ホームテーマ);
        }

        private void BreakBattle()
        {
            GlobalNavigatorController.Instance.LoadScene("GvGTopScene");
            BgmController.Play(BGM.聖戦ホームテーマ);
        }

        private static void OnSuccessRetire()
        {
            GlobalNavigatorController.Instance.LoadScene("HomeScene");
            BgmController.Play(BGM.ホームテーマ);
        }

        /// <summary>
        /// 討伐フェーズリザルトAPI
        /// </summary>
        private static void OnSuccessLose(GvGFirstRoundBattleLoseDto dto, Action succeedAction)
        {
            // Three outcomes: a win opens the quest result, a time-up shows a notice and then
            // returns to GvGTopScene, and anything else hands control back to succeedAction.
            if (dto.IsWon)
            {
                // 成功：クエストリザルト画面
                var quest = BattleManager.Instance.Quest;
                var parameter = quest.CreateQuestResultParameter();
                quest.OnLoadResult(parameter);
            }
            else if (dto.IsTimeUp)
            {
                // 失敗（ダイヤ使用可能枠クリア後、かつタイムアウト）
                NoticeManager.Instance.CreateNoticeShort("攻略失敗", $"時間内に討伐出来なかったので、{Environment.NewLine}終了致しました。", "OK", () =>
                {
                    GlobalNavigatorController.Instance.LoadScene("GvGTopScene");
                    BgmController.Play(BGM.聖戦ホームテーマ);
                });
            }
            else
            {
                // 失敗（ここに来る時点でパーティを削除している）
                succeedAction?.Invoke();
            }
        }

        private static void OnHandledErrorLose(string message, UnityAction failedAction)
        {
            // The server's message is not shown; the failed action simply runs, which for
            // LoseAction restarts the whole lose flow.
            failedAction?.Invoke();
        }

        /// <summary>
        /// 敗戦処理API。結果はOnSuccessLoseへ、サーバが扱ったエラーはOnHandledErrorLoseへ渡す
        /// </summary>
        private void OnLoadLose(Action succeedAction, UnityAction failedAction)
        {
            var parameter = new GvGFirstRoundBattleLoseParameter { FirstBattleId = BattleDataHolder.Instance.BattleId };
            ObservableAPI.PostApiAsync<GvGFirstRoundBattleLoseParameter, GvGFirstRoundBattleLoseDto>("api/GvGFirstRoundBattleApi/Lose", parameter)
                .Subscribe(
                    dto => OnSuccessLose(dto, succeedAction),
                    ex =>
                    {
                        // Server-handled errors go to OnHandledErrorLose; any other error goes to
                        // ApiUtil.OnFail with a retry that re-posts with the same callbacks.
                        if (ex is ApiHandledErrorException)
                        {
                            OnHandledErrorLose(ex.Message, failedAction);
                            return;
                        }
                        ApiUtil.OnFail(ex, () => OnLoadLose(succeedAction, failedAction));
                    });
        }

        /// <summary>
        /// 撤退：サーバへリタイアを伝えてからホームへ戻る
        /// </summary>
        private void ExecuteRetire()
        {
            // EndLoading is wired only to completion. On error, including the 10 second timeout,
            // ApiUtil.OnFail receives ExecuteRetire itself as the retry.
            GlobalNavigatorController.Instance.StartLoading(false);
            var parameter = new RetireGvGFirstRoundBattleParameter { FirstBattleId = BattleDataHolder.Instance.BattleId };
            ObservableAPI.PostApiAsync("api/GvGFirstRoundBattleApi/Retire", parameter)
                .Timeout(TimeSpan.FromSeconds(10))
                .Subscribe(
                    _ => OnSuccessRetire(),
                    ex => ApiUtil.OnFail(ex, ExecuteRetire),
                    GlobalNavigatorController.Instance.EndLoading);
        }
    }
}
