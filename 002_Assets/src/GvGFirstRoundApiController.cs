/*
 * Drives the client side of the GvG preliminary round. Each public OnLoad… method posts a
 * parameter built from GlobalObject to the server and waits at most ten seconds. It then hands the
 * reply to a private handler, which shows a notice and then either reloads the preliminary screen
 * or moves to another scene. OnLoad is the only call that fills FirstRoundDto, which
 * JoinGvGFirstBattleDto filters and OnLoadEntry reads, so it has to succeed before either is used.
 * Every request except OnLoad with showLoading off starts the global loading display before
 * posting. Failures go through ApiUtil.OnFail, some with a retry or a scene change as the
 * follow-up action.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using BattleApiErrorCode = Burst.Shared.Common.AppCode.BattleApiErrorCode;

public class GvGFirstRoundApiController : MonoBehaviour
{
    /// <summary>
    /// Set only by OnSuccess, when the reply has no error and is not a reload that finds the
    /// second-round entry already done; otherwise it keeps its old value, which can still be null.
    /// </summary>
    public UserGvGFirstRoundDto FirstRoundDto { get; private set; }

    public UserGvGFirstBattleDto[] JoinGvGFirstBattleDto
    {
        get
        {
            // Shifted one minute ahead so battles whose time limit runs out within the next minute
            // are already left out; e.g. at 12:00:00 a battle with TimeLimit 12:00:40 is dropped
            // and one with 12:01:30 is kept.
            var nowDate = NtpDateTime.Instance.Now.AddMinutes(1);

            // Returns null, not an empty array, when nothing has been loaded or the reply had no
            // battle list, so callers have to check for null.
            if (FirstRoundDto == null || FirstRoundDto.TeamGvGBattleDtos == null)
            {
                return null;
            }

            // Keeps battles that are neither cleared nor retired, are hosted by someone other than
            // the current Uid, and still have more than a minute left.
            return FirstRoundDto.TeamGvGBattleDtos.Where
                (
                    x =>x.ClearDate == null
                        && x.RetireDate == null
                        && x.HostUid != SingletonMonoBehaviour<GlobalObject>.Instance.Uid
                        && x.TimeLimit > nowDate
                ).ToArray();
        }
    }

    /// <summary>
    /// 予選の情報を取得する。isReload は画面表示後の再取得、showLoading でローディングを出す。
    /// completeAction は情報を受け取れたときだけ呼ぶ
    /// </summary>
    public void OnLoad(bool isReload, bool showLoading = false, Action completeAction = null)
    {
        if (showLoading)
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        }

        var parameter = new GvGFirstRoundParameter { GvGId = SingletonMonoBehaviour<GlobalObject>.Instance.GvGId };
        // Timeout turns a reply slower than ten seconds into a TimeoutException on the error path.
        // Rx then calls either the error handler or the completion handler, never both, which is
        // why each of them ends the loading display.
        ObservableAPI.PostApiAsync<GvGFirstRoundParameter, UserGvGFirstRoundDto>("api/GvGFirstRoundApi/Get", parameter)
            .Timeout(TimeSpan.FromSeconds(10)).Subscribe(
            (UserGvGFirstRoundDto dto) =>
            {
                OnSuccess(dto, isReload);
                // This reference check is true only when OnSuccess has just stored this dto. So
                // completeAction is skipped for error codes, for unlisted codes and for the reload
                // case that leaves for GvG TOP.
                if (FirstRoundDto == dto && completeAction != null)
                {
                    completeAction();
                }
            },
            (Exception ex) =>
            {
                if (showLoading)
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                }
                // Ends loading first because the error path never reaches the completion handler;
                // the retry action calls OnLoad again with the same three arguments.
                ApiUtil.OnFail(ex, () => OnLoad(isReload, showLoading, completeAction), true);
            }, () =>
            {
                if (showLoading)
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                }
            }
        );
    }

    /// <summary>
    /// 攻略済みバトルの結果を取得して予選バトル結果へ遷移する。
    /// </summary>
    public void OnLoadBattleResult(UserGvGFirstBattleDto battleDto)
    {
        // Only the error path ends the loading display here; success goes straight on to a scene
        // load in OnSuccessBattleResult.
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();

        // Identifies the finished battle by its FirstBattleId together with its stage, area and
        // the GvG予選 quest type, all taken from the passed DTO.
        var parameter = new QuestResultParameter
        {
            BattleId = battleDto.FirstBattleId,
            QuestType = Burst.Shared.Common.AppCode.QuestType.GvG予選,
            StageId = battleDto.StageId,
            AreaId = battleDto.AreaId
        };
        ObservableAPI.PostApiAsync<QuestResultParameter, GvGFirstRoundBattleResultDto>("api/GvGFirstRoundBattleApi/Result", parameter)
            .Timeout(TimeSpan.FromSeconds(10)).Subscribe(
            OnSuccessBattleResult,
            (Exception ex) =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                // The retry action repeats the whole request with the same battle DTO, including
                // starting the loading display again.
                ApiUtil.OnFail(ex, () => OnLoadBattleResult(battleDto));
            }
        );
    }

    /// <summary>
    /// リトライ時の成功処理。
    /// </summary>
    private void OnSuccess(UserGvGFirstRoundDto dto, bool isReload)
    {
        // Codes not listed in this switch show no notice and leave FirstRoundDto unchanged.
        switch (dto.ErrorCode)
        {
            case BattleApiErrorCode.データ不正:
            case BattleApiErrorCode.時間外:
                NoticeManager.Instance.CreateNoticeShort(
                    "聖戦 予選",
                    dto.ErrorMessage,
                    "確認",
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                    });
                break;

            case BattleApiErrorCode.なし:
                // On a reload, a team already entered for the second round means the preliminary
                // is over, so the notice returns to GvGTopScene and the new dto is not stored. A
                // first load with the same flag still stores it.
                if (isReload && dto.IsSecondBattleEntry)
                {
                    NoticeManager.Instance.CreateNoticeShort(
                        "聖戦 予選",
                        string.Join(Environment.NewLine, "お疲れ様でした。", "聖戦の予選は終了致しました。", "", "聖戦TOPに戻ります。"),
                        "OK",
                        () =>
                        {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                        });
                }
                else
                {
                    this.FirstRoundDto = dto;
                }
                break;
        }
    }

    /// <summary>
    /// バトル画面から予選画面へ撤退時の挙動。
    /// </summary>
    public void OnLoadRetire(long firstBattleId)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();

        var url = "api/GvGFirstRoundBattleApi/Retire";
        var parameter = new RetireGvGFirstRoundBattleParameter()
        {
            FirstBattleId = firstBattleId
        };

        // タイムアウト10秒。
        ObservableAPI.PostApiAsync<RetireGvGFirstRoundBattleParameter, RetireGvGFirstRoundResultDto>(url, parameter)
            .Timeout(TimeSpan.FromSeconds(10)).Subscribe(
            (RetireGvGFirstRoundResultDto dto) =>
            {
                // ShouldReload means the retire was refused; OK on the notice reloads the
                // preliminary screen through the main controller instead of changing scene.
                if (dto.ShouldReload)
                {
                    NoticeManager.Instance.CreateNoticeShort(
                        "撤退失敗",
                        dto.ErrorMessage,
                        "OK",
                        () =>
                        {
                            SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController.OnClickReload();
                        });
                }
                else
                {
                    // 撤退機能のユーザー操作終了後にフラッシュさせず要チーム選択画面になるようnull。
                    SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck = null;
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGFirstRoundScene");
                }
            },
            (Exception ex) =>
            {
                // A failed retire offers a move to GvGTopScene as the follow-up action instead of
                // retrying the request.
                ApiUtil.OnFail(ex, () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene"));
            }, () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading()
        );
    }

    /// <summary>
    /// 回復依頼のリクエスト処理。
    /// </summary>
    /// <param name="isRequest"></param>
    /// <param name="firstBattleId"></param>
    public void OnLoadRecoveryRequest(bool isRequest, long firstBattleId)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();

        // isRequest chooses between entering and cancelling a request. Both send the current
        // user's own Uid as TargetUid and expect the same reply type.
        var url = isRequest ? "api/GvGFirstRoundApi/EntryRecoveryRequest" : "api/GvGFirstRoundApi/CancelRecoveryRequest";
        var parameter = new RecoveryGvGFirstBattleParameter()
        {
            GvGId = SingletonMonoBehaviour<GlobalObject>.Instance.GvGId,
            FirstBattleId = firstBattleId,
            TargetUid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid
        };

        // タイムアウト10秒。
        ObservableAPI.PostApiAsync<RecoveryGvGFirstBattleParameter, UserGvGFirstRoundRecoveryDto>(url, parameter)
            .Timeout(TimeSpan.FromSeconds(10)).Subscribe(
            (UserGvGFirstRoundRecoveryDto dto) => OnSuccessRecoveryRequest(dto, isRequest),
            (Exception ex) =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                ApiUtil.OnFail(ex, confirmOnly: true);
            }, () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading()
        );
    }

    /// <summary>
    /// 回復依頼のリクエスト成功処理。
    /// </summary>
    /// <param name="dto"></param>
    /// <param name="isRequest"></param>
    private void OnSuccessRecoveryRequest(UserGvGFirstRoundRecoveryDto dto, bool isRequest)
    {
        // Each handled code, success or failure, ends with a reload of the preliminary screen;
        // only the title and the message differ, chosen by isRequest. Unlisted codes show nothing.
        switch (dto.ErrorCode)
        {
            case BattleApiErrorCode.データ不正:
            case BattleApiErrorCode.時間外:
            case BattleApiErrorCode.全滅:
                NoticeManager.Instance.CreateNoticeShort(
                    isRequest ? "依頼失敗" : "取り下げ失敗",
                    dto.ErrorMessage,
                    "確認",
                    () =>
                    {
                        SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController.OnClickReload();
                    });
                break;
            case BattleApiErrorCode.なし:
                NoticeManager.Instance.CreateNoticeShort(
                    isRequest ? "回復依頼" : "依頼取り下げ",
                    isRequest ? string.Join(Environment.NewLine, "チームメンバーに", "回復を依頼しました。") :
                    string.Join(Environment.NewLine, "チームメンバーへの回復依頼を", "取り下げました。"),
                    "確認",
                    () =>
                    {
                        SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController.OnClickReload();
                    });
                break;
        }
    }

    /// <summary>
    /// 回復依頼の受諾処理。
    /// </summary>
    /// <param name="firstBattleId"></param>
    /// <param name="targetUid"></param>
    /// <param name="nickName"></param>
    public void OnLoadAcceptRecovery(long firstBattleId, int targetUid, string nickName)
    {
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();

        var url = "api/GvGFirstRoundApi/AcceptRecoveryRequest";
        // Unlike OnLoadRecoveryRequest, TargetUid here is the player whose party is healed, and
        // nickName is used only in the success message.
        var parameter = new RecoveryGvGFirstBattleParameter()
        {
            GvGId = SingletonMonoBehaviour<GlobalObject>.Instance.GvGId,
            FirstBattleId = firstBattleId,
            TargetUid = targetUid,
        };

        // タイムアウト10秒。
        ObservableAPI.PostApiAsync<RecoveryGvGFirstBattleParameter, UserGvGFirstRoundRecoveryDto>(url, parameter)
            .Timeout(TimeSpan.FromSeconds(10)).Subscribe(
            (UserGvGFirstRoundRecoveryDto dto) => OnSuccessAcceptRecovery(dto, nickName),
            (Exception ex) =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                ApiUtil.OnFail(ex, confirmOnly: true);
            }, () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading()
        );
    }

    /// <summary>
    /// 回復依頼の受諾成功処理。
    /// </summary>
    /// <param name="dto"></param>
    private void OnSuccessAcceptRecovery(UserGvGFirstRoundRecoveryDto dto, string nickName)
    {
        // Unlisted codes show nothing, leave the cached diamonds as they are and trigger no
        // reload.
        switch (dto.ErrorCode)
        {
            case BattleApiErrorCode.データ不正:
            case BattleApiErrorCode.全滅:
                NoticeManager.Instance.CreateNoticeShort(
                    "回復失敗",
                    dto.ErrorMessage,
                    "確認",
                    () =>
                    {
                        SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController.OnClickReload();
                    });
                break;
            // Out-of-time is the one failure here that leaves for GvGTopScene instead of reloading
            // the preliminary screen.
            case BattleApiErrorCode.時間外:
                NoticeManager.Instance.CreateNoticeShort(
                    "回復失敗",
                    dto.ErrorMessage,
                    "確認",
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                    });
                break;
            case BattleApiErrorCode.なし:
                // The reply carries the new free and paid diamond counts, which replace the cached
                // ones before the notice is shown.
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.FreeDiamond = dto.Diamond.FreeDiamond;
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.PaidDiamond = dto.Diamond.PaidDiamond;

                // The player name is shown in yellow, and the line break passed as the second
                // format argument splits the sentence after it.
                NoticeManager.Instance.CreateNoticeShort(
                    "回復成功",
                    string.Format("<color=yellow>{0}</color>のパーティを{1}全回復させました。", nickName, Environment.NewLine),
                    "確認",
                    () =>
                    {
                        SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController.OnClickReload();
                    });
                break;
        }
    }

    /// <summary>
    /// 予選バトル結果への遷移成功処理。
    /// </summary>
    /// <param name="apiResult"></param>
    private void OnSuccessBattleResult(GvGFirstRoundBattleResultDto apiResult)
    {
        // バトル画面に渡す情報をセット。
        var obj = new GameObject
        {
            name = "GvGFirstRoundResultDataHolder"
        };

        // The result is passed on to the next scene through a new GameObject carrying a
        // GvGFirstRoundResultDataHolder, not through a field of this controller.
        var holder = obj.AddComponent<GvGFirstRoundResultDataHolder>();
        holder.SetData(apiResult);

        // Cleared before the scene load, as in the successful path of OnLoadRetire.
        SingletonMonoBehaviour<GlobalObject>.Instance.UseGvGBattleDeck = null;
        // PreBattleSceneへ遷移。
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PreBattleScene", 0.2f);
    }

    /// <summary>
    /// 本戦への登録処理。
    /// </summary>
    /// <param name="deckId"></param>
    public void OnLoadEntry(int deckId, QuestHelperDto helperDto)
    {
        // FirstRoundDto is dereferenced without a null check, so OnLoad must have stored it first.
        // Missing second-round dates stop here with an error, before the loading display starts.
        if (FirstRoundDto.SecondRoundStartDate == null || FirstRoundDto.SecondRoundEntryEndDate == null)
        {
            NoticeManager.Instance.Error($"本戦の開催時間が取得できません。{Environment.NewLine}{Environment.NewLine}もう一度聖戦TOPからやり直してください。", null);
            return;
        }

        // Read before the request so the success message can show it; e.g. an end time of 21:30
        // prints as "21：30", with the full-width colon taken from the format string.
        var entryCloseTime = (DateTime)FirstRoundDto.SecondRoundEntryEndDate;

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();

        var url = "api/GvGFirstRoundApi/Entry";
        var parameter = new EntryGvGSecondRoundParameter()
        {
            GvGId = SingletonMonoBehaviour<GlobalObject>.Instance.GvGId,
            SelectedDeckId = deckId,
            SelectedHelperDto = helperDto
        };

        // タイムアウト10秒。
        ObservableAPI.PostApiAsync<EntryGvGSecondRoundParameter, EntryGvGSecondRoundResultDto>(url, parameter)
            .Timeout(TimeSpan.FromSeconds(10)).Subscribe((EntryGvGSecondRoundResultDto response) =>
                {
                    // 時間切れの場合はエラーを出して聖戦TOPへ。
                    if (response.IsTimeUp)
                    {
                        // A time-up reply and a successful entry both finish in GvGTopScene; only
                        // the title and message of the notice differ.
                        NoticeManager.Instance.CreateNoticeShort(
                            "本戦パーティ設定失敗",
                            response.ErrorMessage,
                            "OK", () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene"));
                    }
                    else
                    {
                        // 本戦登録完了メッセージ。
                        NoticeManager.Instance.CreateNoticeShort("本戦パーティ設定完了",
                            string.Join(Environment.NewLine, "本戦に出場するパーティの", "登録が完了しました。", "", $"なお<color=yellow> {entryCloseTime.ToString("HH：mm")} まで</color>であれば何度でも", "本戦パーティの再設定が可能です。"),
                                "OK",
                                () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene"));
                    }
                },
                (Exception ex) =>
                {
                    // Ends loading itself because completion is skipped on error; the failure is
                    // only confirmed, with no retry.
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                    ApiUtil.OnFail(ex, confirmOnly: true);
                }, () => SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading()
            );
    }
}
