/*
 * Fills one row of the recruitment board. Start spawns a character icon under CharacterIconParent.
 * The Set coroutine waits until that icon exists, then shows the team master's leader character
 * and the team's name, member count, average rank and message. It also wires the button to open
 * the team's member view.
 */
using System.Collections;
using System.Linq;

using Assets.Scripts.Components.Common;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Team;

using UnityEngine;
using UnityEngine.UI;

public class RecruiterPrefabController : MonoBehaviour
{
  public Transform     CharacterIconParent;
  public GameObject    CharacterIconPrefab;
  public Text          TeamNameText;
  public Text          MemberCountText;
  public Text          AverageRankText;
  public Text          Message;
  public Button        Button;
  private CharacterIconController _characterIconController;

  private void Start()
  {
    var go = Instantiate(CharacterIconPrefab);
    // Passing false keeps the prefab's local layout values instead of its world position, so the
    // icon fits its parent.
    go.transform.SetParent(CharacterIconParent, false);
    _characterIconController = go.GetComponent<CharacterIconController>();
  }

  public IEnumerator Set(RecruitmentBoardDto data, bool isEnabledButton = false) {
    // Set can be started before this row's Start has run, so it yields a frame at a time until the
    // icon controller has been assigned.
    while (_characterIconController == null) {
      yield return null;
    }
    // First throws if no member has IsMaster set.
    var teamMaster = data.TeamMembers.First(x => x.IsMaster);
    _characterIconController.Set(teamMaster.LeaderCharacter, false);
    TeamNameText.text    = data.Name;
    MemberCountText.text = $"メンバー数：<color=white>{data.MemberCount}</color>/{Burst.Shared.Common.AppCode.MaxTeamMember}";
    AverageRankText.text = $"平均Rank：{data.AverageRank}";
    Message.text         = data.Message;
    Button.enabled       = isEnabledButton;
    Button.OnClickResistOverlapAction(() => {
      if (!RecruitmentBoardManager.Instance) {
        return;
      }
      RecruitmentBoardManager.Instance.SwitchToTeamMember(data);
    });
  }
}
