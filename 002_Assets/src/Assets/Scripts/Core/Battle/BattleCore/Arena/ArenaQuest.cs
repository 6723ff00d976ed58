/*
 * Arena quest flow that reports battle results to the server and then moves to the next scene.
 * Victory (OnAnimationEnd), defeat (the result motion) and retirement (the retire menu) each build
 * an ArenaResultParameter from the current players and enemies and pass it to OnLoadArenaResult.
 * That method posts the parameter, and on success it ends loading. It then loads HomeScene for a
 * retirement, or otherwise loads PreBattleScene with the result data held on a new GameObject.
 */
using System.Linq;
using Burst.Shared.Dto.Arena;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.Arena
{
    public class ArenaQuest : Quest
    {
        public override bool ShouldUseApOrTicketByJudgedBattle => false;
        public override bool ShouldUseApOrTicketByStartLoading => true;

        public override void PlayBgm()
        {
            BgmController.Play(BGM.通常バトル);
        }

        /// <summary>
        /// 特殊なアニメーション終了(必殺技を撃ち終わるなど)
        /// </summary>
        public override void OnAnimationEnd()
        {
            var parameter = CreateArenaResultParameter(BattleConstBase.BattleStatus.勝利);
            OnLoadArenaResult(parameter);
        }
        
        private void OnSuccessResult(bool isRetired, ArenaResultDto apiResult)
        {
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();

            // IsRetired comes from the parameter that was sent, so a retirement goes home without
            // keeping the returned result.
            if (isRetired)
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("HomeScene");
            }
            else
            {
                // PreBattleScene側でバトリザの変更などを行うために使用するデータの保持
                var holderObject = new GameObject();
                holderObject.name = "ArenaResultDataHolder";
                var dataHolder = holderObject.AddComponent<ArenaResultDataHolder>();
                dataHolder.SetData(apiResult);

                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PreBattleScene", 0.2f);
            }
        }

        /// <summary>
        /// アリーナ結果用のパラメータ作成
        /// </summary>
        /// <param name="isRetired"></param>
        /// <returns></returns>
        public override ArenaResultParameter CreateArenaResultParameter(BattleConstBase.BattleStatus battleStatus, bool isRetired = false)
        {
            var parameter = new ArenaResultParameter();
            parameter.BattleId = BattleDataHolder.Instance.BattleId;
            // Only BattleStatus.勝利 sets IsWon; BattleStatus.敗北 or any other status gives false,
            // and isRetired defaults to false.
            parameter.IsWon = battleStatus == BattleConstBase.BattleStatus.勝利;
            parameter.IsRetired = isRetired;
            // Each player and each enemy character is converted with ConvertToResultCharacter into
            // a new array, in the order BattleManager lists them.
            parameter.Players = SingletonMonoBehaviour<BattleManager>.Instance.Players
                .Select(x => x.Character.ConvertToResultCharacter())
                .ToArray();

            parameter.Enemies = SingletonMonoBehaviour<BattleManager>.Instance.Enemies
                .Select(x => x.Character.ConvertToResultCharacter())
                .ToArray();

            return parameter;
        }

        /// <summary>
        /// API(サーバ)からアリーナのリザルト結果を取得する
        /// </summary>
        public override void OnLoadArenaResult(ArenaResultParameter parameter)
        {
            // On failure, ApiUtil.OnFail receives a retry action that re-sends the same parameter
            // object, so a retry reports identical data.
            ObservableAPI.PostApiAsync<ArenaResultParameter, ArenaResultDto>("api/ArenaApi/ArenaResult", parameter)
                .Subscribe(
                    dto => OnSuccessResult(parameter.IsRetired, dto),
                    ex => ApiUtil.OnFail(ex, retryAction: () => OnLoadArenaResult(parameter)));
        }
    }
}
