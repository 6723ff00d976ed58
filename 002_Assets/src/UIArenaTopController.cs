/*
 * Shows the arena top page. Start waits until the manager's ApiController has ArenaDto, then fills
 * the rank name, party limits and ticket count. It sets the four party slot icons and routes the
 * three buttons to the manager or to the member change scene. Last, it builds a horizontal tips
 * scroll view from _arenaGuideMessage, where entry 0 becomes the user's rank progress and every
 * later entry is a title and text pair.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core;
using Assets.Scripts.Extensions;
using Burst.Shared.Dto.Arena;
using UnityEngine;
using UnityEngine.UI;

public class UIArenaTopController : MonoBehaviour
{
    #region Property

    public string Title => "バトルアリーナ";

    #endregion

    #region Field

    public GameObject ArenaTipsPrefab;
    public UIScrollViewController ScrollViewController;

    public Text ArenaRankText;
    public Text PartyLimitText;
    public Text ArenaTicketText;

    /// <summary>
    /// Slot i shows the deck detail whose DeckPositionId is i + 1, so the four slots cover
    /// positions 1 to 4.
    /// </summary>
    public GameObject[] CharacterIconPrefabs = new GameObject[4];

    public Button RankListButton;
    public Button MemberChangeButton;
    public Button BattleStartButton;

    private UserArenaDto _userArenaDto;

    /// <summary>
    /// The strings in entry 0 are never displayed, because SetDataToScrollView replaces index 0
    /// with the rank progress card.
    /// </summary>
    private readonly List<string[]> _arenaGuideMessage = new List<string[]>()
    {
        // [{タイトル}, {内容}]
        new[] {string.Empty, string.Empty},
        new[] {"アリーナチケット", $"アリーナチケットはフレンドガチャから{System.Environment.NewLine}獲得することができます。"},
        new[] {"自分のアリーナランク", $"マルチ募集時やフレンドリスト、{System.Environment.NewLine}プロフィール等に表示されるようになります。"},
        new[] {"ランクアップ報酬", $"アリーナランクアップ毎に報酬が受け取れます。{System.Environment.NewLine}重複して受け取る事はできません。"},
        new[] {"ルールブック1", $"ランクごとにパーティ編成可能なキャラの{System.Environment.NewLine}レアリティおよびコストに制限があります。"},
        new[] {"ルールブック2", $"バトルの勝敗によりランクptが増減します。{System.Environment.NewLine}（ランクUPまでのpt獲得状況に応じて変動）。"},
        new[] {"ルールブック3", $"適用される各種キャストターンおよび{System.Environment.NewLine}ダメージ計算はアリーナ専用のものとなります。"}
    };

    #endregion

    #region Unity Method

    /// <summary>
    /// Fills the top page from the arena data once ArenaApiController has it, and wires the buttons.
    /// </summary>
    private IEnumerator Start()
    {
        var manager = SingletonMonoBehaviour<UIArenaTopManager>.Instance;
        // Polls once per frame with no time limit, so the page stays empty until the load sets
        // ArenaDto.
        while (manager.ApiController.ArenaDto == null)
        {
            yield return null;
        }

        var arenaDto = manager.ApiController.ArenaDto;
        // Kept in a field because SetDataToScrollView reads it later, while the tips are being
        // built.
        _userArenaDto = arenaDto.UserArenaDto;
        SetArenaTitle(arenaDto.ArenaMasterDto.ArenaRankName);
        SetPartyLimit(arenaDto.ArenaMasterDto.LimitRarity, arenaDto.ArenaMasterDto.LimitDeckCost);
        SetArenaTicket(_userArenaDto.ArenaQuestTicketDto.QuestTicketMaster.Name, _userArenaDto.ArenaQuestTicketDto.ItemCount);

        // The arena party's characters by slot; an empty slot shows no character.
        for (var i = 0; i < CharacterIconPrefabs.Length; i++)
        {
            // For example, CharacterIconPrefabs[0] shows the detail with DeckPositionId 1. When no
            // detail matches, null is passed to Set.
            var detail = arenaDto.UserArenaDeckDetailDtos.FirstOrDefault(x => (int)x.DeckPositionId == i + 1);
            CharacterIconPrefabs[i].GetComponent<CharacterIconController>().Set(detail == null ? null : detail.UserEquipCharacter);
        }

        RankListButton.OnClickResistOverlapAction(manager.OnShowArenaRankReward);
        MemberChangeButton.OnClickResistOverlapAction(() =>
        {
            // The member change screen edits the arena party under the arena's limits.
            SingletonMonoBehaviour<GlobalObject>.Instance.ArenaMasterDto = arenaDto.ArenaMasterDto;
            SingletonMonoBehaviour<GlobalNavigatorController>.Instance.LoadScene("PartyMemberChangeScene");
        });
        BattleStartButton.OnClickResistOverlapAction(manager.OnClickBattleStart);

        // Start completes only after the whole tips scroll view has been created.
        yield return StartCoroutine(CreateTips());
    }

    private IEnumerator CreateTips()
    {
        yield return StartCoroutine(ScrollViewController.CreateScrollView(_arenaGuideMessage, ArenaTipsPrefab, SetDataToScrollView, ScrollViewType.Horizontal, null, null));
    }

    #endregion

    #region DataSet

    private void SetDataToScrollView(GameObject targetObj, string[] data, int index)
    {
        var controller = targetObj.GetComponent<ArenaTipsPrefabController>();
        if (index == 0)
        {
            // The total is current points plus the points still needed. For example, 120 current
            // and 80 needed shows 120/200pt.
            controller.SetArenaHistory(_userArenaDto.CurrentArenaPoint, _userArenaDto.CurrentArenaPoint + _userArenaDto.NextArenaRankPoint);
        }
        else
        {
            controller.SetArenaRule(data[0], data[1]);
        }
    }

    private void SetArenaTitle(string arenaTitle)
    {
        ArenaRankText.text = arenaTitle;
    }

    private void SetPartyLimit(int rarityLimit, int costLimit)
    {
        PartyLimitText.text = $"<color=#969696>★制限：</color>{rarityLimit}まで    <color=#969696>COST制限：</color>{costLimit}";
    }

    private void SetArenaTicket(string ticketName, int arenaTicket)
    {
        ArenaTicketText.text = $"<color=#969696>{ticketName}：</color>{arenaTicket} 枚";
    }

    #endregion
}
