/*
 * Raid quest that fetches the battle result from the server and then shows either a time-out
 * notice or the victory animation. After that animation it hands the result to the next scene.
 * OnSuccessResult keeps the reply in _raidBattleResultDto and OnAnimationEnd reads it later, so
 * the victory path must run before OnAnimationEnd. When destroyed, it also removes the raid
 * ranking and Photon manager objects.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Burst.Shared.Dto.Raid;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using static UnityEngine.Object;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public class RaidQuest : Quest
    {
        #region variable

        /// <summary>
        /// Set only by OnSuccessResult for a reply that is not time-limited; after a time-out it
        /// stays null.
        /// </summary>
        private RaidBattleResultDto _raidBattleResultDto;

        #endregion

        #region method

        /// <summary>
        /// Both overrides return false, so raids report no AP or ticket use either when the battle
        /// is judged or when loading starts.
        /// </summary>
        public override bool ShouldUseApOrTicketByJudgedBattle
        {
            get { return false; }
        }

        public override bool ShouldUseApOrTicketByStartLoading
        {
            get { return false; }
        }

        public override void OnDestroy()
        {
            if (SingletonMonoBehaviour<RaidRankingDataHolder>.Instance)
            {
                Destroy(SingletonMonoBehaviour<RaidRankingDataHolder>.Instance.gameObject);
            }
            // The Lobby object is destroyed only if it exists, and before the manager that holds
            // it; base.OnDestroy runs last.
            if (SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance)
            {
                if (SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.Lobby)
                {
                    Destroy(SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.Lobby.gameObject);
                }
                Destroy(SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.gameObject);
            }
            base.OnDestroy();
        }

        public override void OnAnimationEnd()
        {
            // ユニット出撃機能
            SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters =
                SingletonMonoBehaviour<GlobalObject>.Instance.UserEquipCharacters
                    .Concat(_raidBattleResultDto.UserEquipCharacters).ToArray();
            // The equipped characters from the result have just been appended to the global list,
            // and this new GameObject carries the whole result into PreBattleScene.
            var gameObject = new GameObject { name = "RaidResultDataHolder" };
            var raidResultDataHolder = gameObject.AddComponent<RaidResultDataHolder>();
            raidResultDataHolder.SetData(_raidBattleResultDto);
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PreBattleScene", 0.2f);
        }

        public override void PlayBgm()
        {
            BgmController.Play(BGM.レイドバトル, 3.0f);
        }

        /// <summary>
        /// API(サーバ)からレイドのリザルト結果を取得する
        /// </summary>
        public override void OnLoadResult(Burst.Shared.Dto.Quest.QuestResultParameter parameter)
        {
            // On failure, ApiUtil.OnFail receives a retry action that repeats this call with the
            // same parameter.
            ObservableAPI.PostApiAsync<Burst.Shared.Dto.Quest.QuestResultParameter, RaidBattleResultDto>("api/RaidBattleApi/RaidBattleResult", parameter)
                .Subscribe(
                    OnSuccessResult,
                    ex => ApiUtil.OnFail(ex, retryAction: () => OnLoadResult(parameter)));
        }

        private void OnSuccessResult(RaidBattleResultDto apiResult)
        {
            // 勝利時
            if (apiResult.IsTimeLimit)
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
                _raidBattleResultDto = apiResult;
                SingletonMonoBehaviour<QuestResultController>.Instance.QuestResultMotion.ExecuteVictoryAnimation();
            }
        }

        #endregion
    }
}
