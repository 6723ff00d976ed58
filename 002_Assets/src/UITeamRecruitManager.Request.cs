using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using UniRx;

public partial class UITeamRecruitManager
{
    /// <summary>
    /// 自分のチーム情報を取得してから募集を始める
    /// </summary>
    private void RequestApi()
    {
        ObservableAPI.GetApiAsync<TeamDto>("api/TeamApi/Get")
            .Subscribe(data =>
            {
                // The team is kept for the approval of an applicant.
                GlobalObject.Instance.Team = data;
                StartCoroutine(GlobalNavigatorController.Instance.ShowScene());
                StartCoroutine(OnSuccess(data));
            }, ex => ApiUtil.OnFail(ex, RequestApi))
            .AddTo(this);
    }
}
