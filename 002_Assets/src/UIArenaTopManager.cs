/*
 * Coordinates the arena top screen. Start asks ApiController to load and builds a hidden character
 * detail panel under this object. The show methods move between the top page, the rank reward list
 * and character detail through GlobalNavigatorController.SwitchPanel, each run as a coroutine on
 * this object. The battle button records stage and area names before calling BattleApiController's
 * OnLoad.
 */
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Character;

public class UIArenaTopManager : SingletonMonoBehaviour<UIArenaTopManager>
{
    #region Unity Method

    public UIArenaTopController ArenaTopController;
    public UIArenaRankRewardController ArenaRankRewardController;
    public ArenaApiController ApiController;
    public ArenaBattleApiController BattleApiController;
    public GameObject CharacterDetailPrefab;

    public CharacterDetailPrefabController CharacterDetail { get; private set; }

    private void Start()
    {
        // The load starts here, and UIArenaTopController's Start polls for the ArenaDto it
        // produces.
        ApiController.OnLoad();
        
        // キャラクター詳細プレハブを生成して非表示にしておく
        var characterDetailPanel = (GameObject) Instantiate(CharacterDetailPrefab, Vector3.zero, Quaternion.identity);
        characterDetailPanel.transform.SetParent(transform, false);
        // Placing the panel last among its siblings draws it above the other children of this
        // object.
        characterDetailPanel.transform.SetAsLastSibling();
        CharacterDetail = characterDetailPanel.GetComponent<CharacterDetailPrefabController>();
        characterDetailPanel.SetActive(false);
    }

    #endregion

    #region ShowPanel

    /// <summary>
    /// With firstView true, the top page is activated and the page title is set before it is shown.
    /// With false, the reward list is swapped back for the top page.
    /// </summary>
    public void OnShowArenaTop(bool firstView = true)
    {
        if (firstView)
        {
            ArenaTopController.gameObject.SetActive(true);
            SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.PageTitle = ArenaTopController.Title;

            StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(null, new[] {ArenaTopController.gameObject}, ArenaTopController.Title, string.Empty, null, null, null, null));
        }
        else
        {
            StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] {ArenaRankRewardController.gameObject}, new[] {ArenaTopController.gameObject}, ArenaTopController.Title, string.Empty, null, null, null, null));
        }
    }

    public void OnShowArenaRankReward()
    {
        // The lambda in the fifth argument calls OnShowArenaTop(false), which returns from the
        // reward list to the top page.
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(new[] {ArenaTopController.gameObject}, new[] {ArenaRankRewardController.gameObject}, ArenaRankRewardController.Title, string.Empty,
            () => { OnShowArenaTop(false); }, null, null, null));
    }

    public void ShowCharacterDetail(GameObject panel, UserEquipCharacterDto userEquipCharacter)
    {
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] {panel},
            new[] { CharacterDetail.gameObject },
            "キャラクター詳細",
            string.Empty,
            null,
            () => {
                    // The global footer is turned off here, and SwitchPanel turns it back on when
                    // the detail closes.
                    SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = false;
                },
            () => CharacterDetail.Set(userEquipCharacter, SwitchPanel, false),
            null));
    }

    private void SwitchPanel()
    {
        // Whichever panel opened the detail, this always shows the rank reward list next, with the
        // same top-page lambda that OnShowArenaTopRankReward passes.
        StartCoroutine(SingletonMonoBehaviour<GlobalNavigatorController>.Instance.SwitchPanel(
            new[] { CharacterDetail.gameObject },
            new[] {ArenaRankRewardController.gameObject},
            ArenaRankRewardController.Title,
            string.Empty,
            () => { OnShowArenaTop(false); },
            () => { SingletonMonoBehaviour<GlobalNavigatorSettings>.Instance.ShowGlobalFooter = true; },
            null,
            null));
    }

    #endregion

    #region Button Event

    public void OnClickBattleStart()
    {
        GlobalObject.Instance.LastSelectedStageName = "現在のアリーナランク";
        // ArenaDto must already be loaded here, because its ArenaMasterDto is read without a
        // check.
        var arenaMasterDto = ApiController.ArenaDto.ArenaMasterDto;
        GlobalObject.Instance.LastSelectedAreaName = arenaMasterDto.ArenaRankName;
        BattleApiController.OnLoad();
    }

    #endregion
}
