/*
 * Loads the team, lists its members and switches the member buttons between profile, entrust and
 * eject modes. Show waits for OnSuccess to finish before GlobalNavigatorController shows the
 * scene. The entrust and eject buttons share ChangeExecuteMode, which pushes the new mode to this
 * manager's buttons and then to every member prefab. Leaving first opens a confirmation notice,
 * and only its confirm button posts the team and user IDs from GlobalObject.
 */
using System;
using System.Collections;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Utility;
using Burst.Shared.Dto.Team;
using UniRx;

public partial class UITeamMemberManager
{
  /// <summary>
  /// チーム情報を取得する
  /// </summary>
  private void RequestApi()
  {
    ObservableAPI.GetApiAsync<TeamDto>("api/TeamApi/Get")
      .Subscribe(data => StartCoroutine(Show(data)), ex => ApiUtil.OnFail(ex, RequestApi))
      .AddTo(this);
  }

  private IEnumerator Show(TeamDto data)
  {
    yield return StartCoroutine(OnSuccess(data));
    yield return StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.ShowScene());
  }

  /// <summary>
  /// マスター委任ボタン（もう一度押すとプロフィール表示に戻る）
  /// </summary>
  public void OnClickEntrust()
  {
    ChangeExecuteMode(TeamMemberExecuteMode.Entrust);
  }

  /// <summary>
  /// 除名ボタン（もう一度押すとプロフィール表示に戻る）
  /// </summary>
  public void OnClickEject()
  {
    ChangeExecuteMode(TeamMemberExecuteMode.Eject);
  }

  private void ChangeExecuteMode(TeamMemberExecuteMode mode)
  {
    // Pressing the active mode's button again returns to Profile: Entrust pressed while in Entrust
    // gives Profile, while in Eject gives Entrust.
    ExecuteMode.Value = ExecuteMode.Value == mode ? TeamMemberExecuteMode.Profile : mode;
    SwitchButton();
    TeamMemberPrefabControllers.ForEach(x => x.SwitchButton(ExecuteMode.Value));
  }

  /// <summary>
  /// 脱退ボタン
  /// </summary>
  public void OnClickLeave()
  {
    NoticeManager.Instance.CreateNoticeShort("チーム脱退",
      string.Join(Environment.NewLine,
        $"<color=yellow>{SingletonMonoBehaviour<GlobalObject>.Instance.Team.TeamName}</color>から",
        "脱退します。"),
      "脱退する", Leave,
      "キャンセル", NoticeManager.Instance.OnClickCancel);
  }

  private void Leave()
  {
    ObservableAPI.PostApiAsync("api/TeamApi/Leave", new TeamParameter
      {
        TeamId = SingletonMonoBehaviour<GlobalObject>.Instance.Team.TeamId,
        Uid = SingletonMonoBehaviour<GlobalObject>.Instance.UserInfo.Uid
      })
      .Subscribe(_ => OnSuccessLeave(), ex => ApiUtil.OnFail(ex, Leave))
      .AddTo(this);
  }
}
