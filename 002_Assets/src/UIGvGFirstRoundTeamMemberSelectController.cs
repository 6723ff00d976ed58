/*
 * Lists team members' helper parties in a vertical scroll view so one can be chosen before the
 * party panel, which NextController points to. Only helpers with a leader character are listed,
 * and a row's detail action opens that leader's character detail over this panel.
 */
using System.Linq;
using Burst.Shared.Dto.Quest;
using UnityEngine;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;

/// <summary>
/// 聖戦：チームメンバー助っ人選択
/// </summary>
public class UIGvGFirstRoundTeamMemberSelectController : UIAbstractGvGFirstRoundController
{
    public override string Title
    {
        get { return !SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.IsSecondBattleEntry ? "聖戦 予選" : "聖戦 本戦準備"; }
    }

    public override string SubTitle
    {
        get { return "チームメンバーから助っ人選択"; }
    }

    public override UIAbstractGvGFirstRoundController NextController
    {
        get { return SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.PartySelectController; }
    }

    public override UIAbstractGvGFirstRoundController PreviousController
    {
        // In the second-battle entry this panel is the first step and has no previous panel; the
        // back action leaves for GvGTopScene instead.
        get { return SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.IsSecondBattleEntry ? null : SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get
        {
            return (() =>
            {
                if (SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.IsSecondBattleEntry)
                {
                    SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("GvGTopScene");
                    return;
                }
                SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnGoBackPanel(this);
            });
        }
    }

    public UIScrollViewController ScrollView;

    public GameObject HelperSelectPrefab;

    // Use this for initialization
    void Start()
    {
        // Unity runs Start once per object, so the helper list is built the first time the panel
        // becomes active and not on later visits; helpers without a LeaderCharacter are skipped
        // because the detail action reads it.
        var questHelperDto = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto.HelperDtos.Where(x => x.LeaderCharacter != null).ToArray();
        StartCoroutine(ScrollView.CreateScrollView(questHelperDto, HelperSelectPrefab, SetDataToScrollView, ScrollViewType.Vertical));
    }

    void SetDataToScrollView(GameObject targetObj, QuestHelperDto dto, int index)
    {
        var manager = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance;
        var controller = targetObj.GetComponentInChildren<QuestHelperSelectPrefabController>();
        // The callback hands this panel's object and its Panel value to ShowCharacterDetail
        // together with the tapped helper's leader.
        controller.SetDataGvG(dto, () =>
        {
            SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ShowCharacterDetail(manager.TeamMemberSelectController.gameObject, dto.LeaderCharacter,
                UIGvGFirstRoundManager.Panel.GvGTeamMemberSelect);
        });
    }
}
