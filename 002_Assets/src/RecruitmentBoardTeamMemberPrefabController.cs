/*
 * Fills one member row on a team's member panel. Start creates a character icon under
 * CharacterIconParent. Set waits for that icon, then either fills the rank, name, master status
 * and stat lines and shows ExistPanel, or, when given null, clears the row and shows
 * NotExistPanel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Team;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.Extensions;

public class RecruitmentBoardTeamMemberPrefabController : MonoBehaviour
{
    public Transform CharacterIconParent;
    public GameObject CharacterIconPrefab;
    /// <summary>
    /// Assigned in Start. Set waits for it, so Set can be started before Start has run.
    /// </summary>
    private CharacterIconController _characterIconController;
    public Text RankText;
    public Text PlayerNameText;
    public Text StatusText;
    public GameObject ExistPanel;
    public GameObject NotExistPanel;

    public Text UpperText;
    public Text MiddleText;
    public Text BottomText;

    void Start()
    {
        GameObject characterIcon = Instantiate(CharacterIconPrefab);
        characterIcon.transform.SetParent(CharacterIconParent, false);
        _characterIconController = characterIcon.GetComponent<CharacterIconController>();
    }
    /// <summary>
    /// The coroutine yields once per frame until the icon controller exists. For example, Rank 25
    /// renders as "Rank&lt;color=white&gt;25&lt;/color&gt;", with the number drawn in white through
    /// rich-text tags.
    /// </summary>
    public IEnumerator Set(TeamMemberDto data)
    {
        while (_characterIconController == null) yield return null;
        // A null member marks an empty slot. It is cleared through None, which also needs the icon
        // controller and therefore runs after the wait.
        if(data == null)
        {
            None();
            yield break;
        }
        RankText.text = string.Format("Rank<color=white>{0}</color>", data.Rank);
        PlayerNameText.text = data.Nickname;
        StatusText.text = data.IsMaster ? "マスター" : string.Empty;
        UpperText.text = string.Format("Arena：<color=white>{0}</color>　総HP：<color=white>{1}</color>",
            data.ArenaRankName,
            data.TotalHp);
        MiddleText.text = string.Format("総攻撃力：<color=white>{0}</color>　総防御力：<color=white>{1}</color>",
            data.TotalAttack,
            data.TotalDefense);
        BottomText.text =  string.Format("ログイン：<color=white>{0}</color>",
            data.LastLogin);

        ExistPanel.SetActive(true);
        NotExistPanel.SetActive(false);

        _characterIconController.Set(data.LeaderCharacter,
            false);
    }

    /// <summary>
    /// Clears the rank, name and status text and sets the icon to null. The three stat lines are
    /// not cleared here.
    /// </summary>
    private void None()
    {
        RankText.text = string.Empty;
        PlayerNameText.text = string.Empty;
        StatusText.text = string.Empty;
        _characterIconController.Set(null, false);
        ExistPanel.SetActive(false);
        NotExistPanel.SetActive(true);
    }
}
