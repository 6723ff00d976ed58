/*
 * Holds the second-round battle state for the screen and handles its API responses. OnSuccess and
 * OnLoad both store a UserGvGSecondRoundDto into SecondRoundDto when there is no error, and OnLoad
 * also reloads the main display. An already-finished or invalid-data code shows a notice that
 * returns to GvGTopScene. OnLoadAcceptRecovery posts a recovery request for a target user under a
 * loading overlay. On success it updates the diamond counts, shows a result and, once that is
 * confirmed, closes the panel and calls Polling.
 */
using UnityEngine;

using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;


using UniRx;

using Burst.Shared.Dto.GvG;
using Burst.Shared.Common;
using BattleApiErrorCode = Burst.Shared.Common.AppCode.BattleApiErrorCode;

/// <summary>
/// GvG聖獣戦 API制御コントローラ
/// </summary>
public partial class GvGSecondRoundApiController : MonoBehaviour {
    /// <summary>
    /// 聖獣戦本戦Dto
    /// </summary>
    public UserGvGSecondRoundDto SecondRoundDto { get; set; }

    /// <summary>
    /// 聖獣戦本戦取得成功時Action
    /// </summary>
    /// <param name="dto">聖獣戦本戦Dto</param>
    private void OnSuccess(UserGvGSecondRoundDto dto) {
        // Only the two error codes and the no-error code are handled; any other code leaves
        // SecondRoundDto unchanged and shows nothing.
        switch (dto.ErrorCode) {
            // 二度押し
            case BattleApiErrorCode.終了済み:
            // 不正処理エラー
            case BattleApiErrorCode.データ不正:
                NoticeManager.Instance.CreateNoticeShort("聖戦 本戦", dto.ErrorMessage, "確認", () => {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                });
                break;
            case BattleApiErrorCode.なし:
                // キャッシュファースト対応で本戦画面に直接戦況を持たせたいので、コールバックではなく引数とします
                SecondRoundDto = dto;
                break;
            default:
                break;
        }
    }

    /// <summary>
    ///  回復リクエストを受理
    /// </summary>
    /// <param name="secondMatchingId">対戦ID</param>
    /// <param name="userDto">回復対象ユーザーDTO</param>
    public void OnLoadAcceptRecovery(long secondMatchingId, UserGvGDto userDto) {

        //ローディング表示
        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading(false);

        string method = "api/GvGSecondRoundApi/AcceptRecoveryRequest";
        // The request combines the target's GvG id and Uid with the given match id, and it fails
        // with a timeout error after 10 seconds.
        var param = new RecoveryGvGSecondBattleParameter() { GvGId = userDto.GvGId, SecondMatchingId = secondMatchingId, TargetUid = userDto.Uid };
        ObservableAPI.PostApiAsync<RecoveryGvGSecondBattleParameter, UserGvGSecondRoundRecoveryDto>(method, param)
            .Timeout(System.TimeSpan.FromSeconds(10))
            .Subscribe(
            dto => {
                OnSuccessRecovery(dto, userDto.NickName);
            },
            ex => {
                // EndLoading is the completion handler, so it runs after a successful response;
                // errors go to ApiUtil.OnFail with no retry action.
                ApiUtil.OnFail(ex, null, false, true, null, null);
            },
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading
            );
    }

    /// <summary>
    /// 回復リクエストを受理成功時Action
    /// </summary>
    /// <param name="dto">回復受理</param>
    /// <param name="nickName">回復対象ユーザーニックネーム</param>
    private void OnSuccessRecovery(UserGvGSecondRoundRecoveryDto dto, string nickName) {
        switch (dto.ErrorCode) {
            // 二度押し
            case BattleApiErrorCode.終了済み:
            // 不正処理エラー
            case BattleApiErrorCode.データ不正:
            // 時間外
            case BattleApiErrorCode.時間外:
                // All three errors share one notice, which reloads GvGSecondRoundScene with a
                // callback that loads GvGTopScene.
                NoticeManager.Instance.CreateNoticeShort("回復失敗", dto.ErrorMessage, "確認", () => {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGSecondRoundScene",
                        0f, () => {
                            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                        });
                });
                break;
            case BattleApiErrorCode.なし:
                // The local free and paid diamond counts are replaced with the server's values
                // before the success notice appears.
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.FreeDiamond = dto.Diamond.FreeDiamond;
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.PaidDiamond = dto.Diamond.PaidDiamond;

                NoticeManager.Instance.CreateNoticeShort("回復成功", string.Format("<color=yellow>{0}</color>のパーティを{1}全回復させました。", nickName, System.Environment.NewLine), "確認", () => {
                    // Closing the panel and then polling happen only after the player confirms the
                    // notice.
                    SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.OnClickClose(false);
                    Polling();
                });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 本戦取得失敗時の処理
    /// </summary>
    /// <param name="ex">例外</param>
    private void OnFail(System.Exception ex) {
        // OnLoad is passed to ApiUtil.OnFail as its callback.
        ApiUtil.OnFail(ex, OnLoad, false, false, null, null);
    }

    /// <summary>
    /// 聖獣戦 本戦 API
    /// </summary>
    /// <param name="dto">聖獣戦本戦Dto</param>
    private void OnLoad(UserGvGSecondRoundDto dto) {

        // Unlike OnSuccess, every code other than the two errors is treated as success, including
        // unknown ones.
        switch (dto.ErrorCode) {
            //二度押し・不正処理エラー
            case BattleApiErrorCode.終了済み:
            case BattleApiErrorCode.データ不正:
                //ステータスを操作不可に
                SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.IsReady = false;
                NoticeManager.Instance.CreateNoticeShort("聖戦 本戦", dto.ErrorMessage, "確認", () => {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                });
                return;
            case BattleApiErrorCode.なし:
            default:
                //戦況表示のリロード
                if (dto.SelfTeamGvGDto != null)
                {
                    // State and display change only when SelfTeamGvGDto is present; a response
                    // without it keeps the previous state on screen.
                    SecondRoundDto = dto;
                    SingletonMonoBehaviour<UIGvGSecondRoundManager>.Instance.MainController.ReloadDisplay();
                }
                break;
        }
    }

    /// <summary>
    /// 本戦取得失敗時の処理
    /// </summary>
    /// <param name="ex">例外</param>
    private static void OnSecondRoundFail(System.Exception ex) { }

}
