/*
 * Posts a continue request for the current battle, built from the battle id and quest type held by
 * BattleDataHolder, and shows the global loading indicator while the request runs. On success the
 * returned user info replaces the global UserInfo before succeedAction runs. On failure,
 * ApiUtil.OnFail receives a retry that calls OnLoad again with the same two callbacks, and also
 * receives cancelAction.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Battle;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// コンティニューAPI
/// </summary>
public class BattleContinueApiController : MonoBehaviour
{
    /// <summary>
    /// ダイヤを消費してコンティニューする
    /// </summary>
    /// <param name="succeedAction">コンティニュー成功時</param>
    /// <param name="cancelAction">通信失敗からキャンセルした時</param>
    public void OnLoad(UnityAction succeedAction, UnityAction cancelAction)
    {
        var battleDataHolder = SingletonMonoBehaviour<BattleDataHolder>.Instance;
        var parameter = new ContinueBattleParameter
        {
            BattleId = battleDataHolder.BattleId,
            QuestType = battleDataHolder.QuestType
        };

        SingletonMonoBehaviour<GlobalNavigatorController>.Instance.StartLoading();
        ApiUtil.Post(ApiUrl.ContinueBattle(), parameter,
            result =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                // 消費後のダイヤ数などを反映
                SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo = result.UserInfo;
                succeedAction();
            },
            ex =>
            {
                SingletonMonoBehaviour<GlobalNavigatorController>.Instance.EndLoading();
                // Loading is ended before OnFail runs, so a retry through OnLoad starts its own
                // StartLoading and EndLoading pair.
                ApiUtil.OnFail(ex, () => OnLoad(succeedAction, cancelAction), cancelAction: cancelAction);
            });
    }
}
