/*
 * Drives the first-round GvG quest without spending AP or tickets. At the end of battle the result
 * parameter is posted to the first-round result API. An invalid-data error or a time-out shows a
 * notice and returns to GvGTopScene; otherwise the result is kept and the victory animation plays.
 * When that animation ends, the kept result is handed to a new holder object and PreBattleScene
 * loads. On destroy, the ranking holder and the Photon manager with its lobby are torn down.
 */
using System;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.GvG;
using Burst.Shared.Dto.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstQuest : Quest
    {
        public override bool ShouldUseApOrTicketByJudgedBattle { get { return false; } }
        public override bool ShouldUseApOrTicketByStartLoading { get { return false; } }

        // バトル勝利時に、結果表示用データ保持
        private GvGFirstRoundBattleResultDto _gvgFirstBattleResultDto;

        public override void OnDestroy()
        {
            // The Unity bool check skips singletons that do not exist or were destroyed.
            if (SingletonMonoBehaviour<RaidRankingDataHolder>.Instance)
                GameObject.Destroy(SingletonMonoBehaviour<RaidRankingDataHolder>.Instance.gameObject);

            if (SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Instance)
            {
                if (SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Instance.Lobby)
                    GameObject.Destroy(SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Instance.Lobby.gameObject);

                GameObject.Destroy(SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Instance.gameObject);
            }

            base.OnDestroy();
        }



        public override void OnAnimationEnd()
        {
            // _gvgFirstBattleResultDto is assigned only in the success branch of OnSuccessResult,
            // so this relies on that branch having run first.
            var holder = new GameObject { name = "GvGFirstRoundResultDataHolder" }.AddComponent<GvGFirstRoundResultDataHolder>();
            holder.SetData(_gvgFirstBattleResultDto);

            SingletonMonoBehaviour<GlobalNavigatorController>.
                Instance.LoadScene("PreBattleScene", 0.2f);
        }

        public override void PlayBgm()
        {
            BgmController.Play(EnumValues.BGM.聖戦レイド, 3f, 0f, 0f);
        }

        /// <summary>
        /// API(サーバ)から予選バトルのリザルト結果を取得する
        /// </summary>
        public override void OnLoadResult(QuestResultParameter parameter)
        {
            // On failure ApiUtil.OnFail gets a retry that posts the same parameter again.
            ObservableAPI.PostApiAsync<QuestResultParameter, GvGFirstRoundBattleResultDto>("api/GvGFirstRoundBattleApi/Result", parameter)
                .Subscribe(
                    OnSuccessResult,
                    ex => ApiUtil.OnFail(ex, retryAction: () => OnLoadResult(parameter)));
        }

        private void OnSuccessResult(GvGFirstRoundBattleResultDto apiResult)
        {
            // The invalid-data error code is checked before the time-out flag, so a response with
            // both shows only the error notice.
            if (apiResult.ErrorCode == Burst.Shared.Common.AppCode.BattleApiErrorCode.データ不正)
            {
                NoticeManager.Instance.CreateNoticeShort("失敗", apiResult.ErrorMessage, "OK",
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                        BgmController.Play(EnumValues.BGM.聖戦ホームテーマ);
                    });
            }
            else if (apiResult.IsTimeLimit)
            {
                NoticeManager.Instance.CreateNoticeShort("攻略失敗", "時間内に討伐出来なかったので、" + System.Environment.NewLine + "終了致しました。" , "OK",
                    () =>
                    {
                        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                        BgmController.Play(EnumValues.BGM.聖戦ホームテーマ);
                    });
            }
            else
            {
                // Stored before the victory animation starts because OnAnimationEnd reads it.
                _gvgFirstBattleResultDto = apiResult;

                SingletonMonoBehaviour<QuestResultController>.Instance.QuestResultMotion.ExecuteVictoryAnimation();
            }
        }
    }
}
