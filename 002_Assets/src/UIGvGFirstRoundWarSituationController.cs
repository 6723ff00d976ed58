/*
 * Shows the current war situation: a sanctuary header above two situation views, one for the first
 * round and one for the second. Awake creates the three views once from prefabs, and OnEnable
 * refills them from FirstRoundDto each time the panel is shown, so every visit shows current data.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.GvG;
using UnityEngine;
using GvGStatus = Burst.Shared.Common.AppCode.GvGStatus;

/// <summary>
/// 聖戦 戦況
/// </summary>
public class UIGvGFirstRoundWarSituationController : UIAbstractGvGFirstRoundController
{
    public override string Title
    {
        get { return "現在の戦況"; }
    }

    public override string SubTitle
    {
        get { return string.Empty; }
    }

    public override UIAbstractGvGFirstRoundController NextController
    {
        get { return null; }
    }

    public override UIAbstractGvGFirstRoundController PreviousController
    {
        get { return SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.MainController; }
    }

    public override UnityEngine.Events.UnityAction BackButtonAction
    {
        get
        {
            return (() => { SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.OnGoBackPanel(this); });
        }
    }

    // 大聖地
    public GameObject GvGSanctuarySelectPrefab;

    // 自分聖地
    public GameObject GvGWarSituationPrefab;

    public Transform TitleParent;
    public Transform BodyParent;

    /// <summary>
    /// Created in Awake under TitleParent; its buttons are disabled because the header here only
    /// displays.
    /// </summary>
    private GvGSanctuarySelectPrefabController SanctuarySelectPrefabController;
    /// <summary>
    /// Both situation views come from the same prefab under BodyParent; the one created first is
    /// the first-round view and the second the second-round view, in that sibling order.
    /// </summary>
    private GvGWarSituationPrefabController FirstSituationPrefabController;
    private GvGWarSituationPrefabController SecondSituationPrefabController;

    void Awake()
    {
        // Passing false to SetParent keeps the prefab's local layout values instead of preserving
        // its world position under the new parent.
        var prefab = (GameObject)Instantiate(GvGSanctuarySelectPrefab, Vector3.zero, Quaternion.identity);
        prefab.transform.SetParent(this.TitleParent, false);
        this.SanctuarySelectPrefabController = prefab.GetComponent<GvGSanctuarySelectPrefabController>();
        this.SanctuarySelectPrefabController.SetButtonInteractable(false);

        prefab = (GameObject)Instantiate(GvGWarSituationPrefab, Vector3.zero, Quaternion.identity);
        prefab.transform.SetParent(BodyParent, false);
        FirstSituationPrefabController = prefab.GetComponent<GvGWarSituationPrefabController>();

        prefab = (GameObject)Instantiate(GvGWarSituationPrefab, Vector3.zero, Quaternion.identity);
        prefab.transform.SetParent(BodyParent, false);
        SecondSituationPrefabController = prefab.GetComponent<GvGWarSituationPrefabController>();
    }

    void OnEnable()
    {
        base.OnEnable();
        // Refreshes on every enable, whereas Awake builds the views only once.
        this.OnDisplay();
    }

    private void OnDisplay()
    {
        var firstRoundDto = SingletonMonoBehaviour<UIGvGFirstRoundManager>.Instance.ApiController.FirstRoundDto;
        var teamGvgDto = firstRoundDto.TeamGvGDto;
        var firstMasterDto = firstRoundDto.GvGFirstMasterDto;

        // 上半分の大聖地
        this.SanctuarySelectPrefabController.Set(firstMasterDto.SanctuaryType, firstMasterDto, false);

        // 下半分の自陣聖地
        // 現在のランキング情報が存在したらハチマキポイント（エントリーしたチーム数から）
        FirstSituationPrefabController.SetFirstRound(teamGvgDto, teamGvgDto.CurrentRankingDto == null ? 0 : teamGvgDto.CurrentRankingDto.EntryTeamCountInFirstRound);
        // The second-round view is given a fixed GvGStatus value rather than one read from the
        // DTO.
        SecondSituationPrefabController.SetSecondRound(teamGvgDto, GvGStatus.本戦開催中);
    }
}
