/*
 * Loads the player's team, then enables searching for recruiting teams, fills the result slots and
 * reacts to joining and approval events. The search button is registered only after the team
 * request succeeds, together with showing the scene and running OnSuccess. SetTeamUserPrefab fills
 * at most MaxShowCount slots, also bounded by the number of prefab controllers.
 */
using System;
using Assets.Scripts.Components.TeamSceneName.PhotonVersion;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Team;
using UniRx;

public partial class UITeamSearchManager
{
    /// <summary>
    /// 自分のチーム情報を取得してから検索を始める
    /// </summary>
    private void RequestApi()
    {
        ObservableAPI.GetApiAsync<TeamDto>("api/TeamApi/Get")
            .Subscribe(data =>
            {
                Button.OnClickResistOverlapAction(Search);
                StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
                StartCoroutine(OnSuccess(data));
            }, ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }

    /// <summary>
    /// 見つかった募集者を表示する（いない枠は探し中の表示）
    /// </summary>
    private void SetTeamUserPrefab()
    {
        for (var i = 0; i < TeamUserPrefabControllers.Length && i < MaxShowCount; i++)
        {
            // Slots past the found users get null and false; with 2 users and 4 slots, slots 2 and
            // 3 are set with null.
            var user = i < _users.Length ? _users[i] : null;
            StartCoroutine(TeamUserPrefabControllers[i].Set(user, user != null));
        }
    }

    /// <summary>
    /// 募集者の部屋に入れた時
    /// </summary>
    public void OnJoinSuccess(TeamPhotonPlayerProperties host)
    {
        OnSuccessRequestJoinTeam(host);
    }

    /// <summary>
    /// 募集者に承認された時
    /// </summary>
    public void OnReceiveApply(TeamPhotonPlayerProperties data)
    {
        NoticeManager.Instance.CreateNoticeShort(
            "チーム加入完了",
            string.Join(Environment.NewLine, string.Format("<color=yellow>{0}</color>に", data.TeamName), "加入しました。"),
            "OK",
            () => GlobalNavigatorController.Instance.LoadScene("TeamMemberScene"));
    }
}
