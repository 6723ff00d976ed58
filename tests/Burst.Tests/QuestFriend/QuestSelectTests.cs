/*
 * These tests build the quest select scene by hand, much as the result tests do. Scene creates a
 * JunkManager and then the manager on an inactive object, hides every panel except the mode
 * select, wires the area and helper prefabs, runs an optional prepare hook, and activates the
 * scene for one step. OpenTypes seeds the player's AP, AP cap, diamonds and two decks, then picks
 * solo play. Open continues through the main quests to the two areas of the 草原 stage. The tests
 * then choose areas, helpers and decks, checking the AP notices, the cost cap, the event and
 * sanctuary lists, and the battle request.
 */
using System.Linq;
using UnityEngine.UI;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// The quest select scene: a solo main quest chosen mode, type, stage, area, helper and party,
    /// the AP an area costs (halved by a bonus) against the player's, and the party's cost cap.
    /// </summary>
    public class QuestSelectTests : QuestFriendHost
    {
        /// <summary>
        /// Each deck holds one character, so its total cost is the given cost. Deck 1 at 35 is
        /// accepted and deck 2 at 45 is refused as over cost.
        /// </summary>
        private static UserDeckDto Deck(int deckId, int cost)
        {
            return new UserDeckDto
            {
                Uid = Uid, DeckId = deckId, Name = "部隊" + deckId,
                UserDeckDetails = new[]
                {
                    new UserDeckDetailDto { DeckId = deckId, DeckPositionId = DeckPosition.Position1, UserEquipCharacter = new UserEquipCharacterDto { Id = 800 + deckId, CharacterId = 7, CharacterMasterDto = new CharacterMasterDto { Id = 7, Name = "剣士", Rarity = 3, Cost = cost } } }
                }
            };
        }

        /// <summary>The quest select scene (or the sanctuary's) as it is loaded, prepared first.</summary>
        private static T Scene<T>(System.Action<T> prepare = null) where T : QuestSelectManager
        {
            new GameObject("JunkManager").AddComponent<JunkManager>();
            var scene = new GameObject("QuestSelectScene");
            // Panels and prefabs are wired while the scene object is inactive, so the manager's
            // start-up sees them all.
            scene.SetActive(false);
            var manager = scene.AddComponent<T>();
            // As the scene holds them: only the mode select panel is shown at first.
            foreach (var panel in new Component[] { manager.QuestTypeSelect, manager.EventSchedule, manager.MainQuestSelect, manager.MainAreaSelect,
                         manager.EventQuestSelect, manager.EventAreaSelect, manager.QuestHelperSelect, manager.QuestSelectDeckSelect,
                         manager.MultiRecruitTypeSelect, manager.MultiJoinRecruitSelect, manager.MultiRecruitRoom, manager.InputPopupController })
                panel.gameObject.SetActive(false);
            // The main and event area selects share one prefab; event areas are rows of
            // MainAreaSelectPrefabController too, as the event test finds.
            manager.MainAreaSelect.AreaSelectPrefab = manager.EventAreaSelect.AreaSelectPrefab = AreaPrefab();
            manager.QuestHelperSelect.HelperSelectPrefab = HelperPrefab();
            // The prepare hook runs before activation, so replacements such as the sanctuary's
            // mode select are already in place when the manager starts.
            prepare?.Invoke(manager);
            scene.SetActive(true);
            // One step runs the manager's start-up before the scene is returned.
            Player.Step();
            return manager;
        }

        private static QuestSelectManager OpenTypes(int actionPoint, int maxActionPoint, int diamonds)
        {
            BeginOnQuestFriendData(decks: new[] { Deck(1, 35), Deck(2, 45) });
            // These values are written after BeginOnQuestFriendData, so they override the user
            // info it supplies.
            GlobalObject.Instance.UserInfo.ActionPoint = actionPoint;
            GlobalObject.Instance.UserInfo.MaxActionPoint = maxActionPoint;
            GlobalObject.Instance.UserInfo.FreeDiamond = diamonds;
            var manager = Scene<QuestSelectManager>();

            manager.QuestModeSelect.SoloPlay.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.QuestTypeSelect.gameObject.activeSelf && !manager.QuestModeSelect.gameObject.activeSelf, 10), "no type select");
            return manager;
        }

        private static QuestSelectManager Open(int actionPoint = 30, int maxActionPoint = 50, int diamonds = 5)
        {
            var manager = OpenTypes(actionPoint, maxActionPoint, diamonds);
            manager.QuestTypeSelect.MainQuest.onClick.Invoke();
            // Only one main stage is listed; its row is then found by title.
            Assert.True(Player.RunUntil(() => manager.MainQuestSelect.gameObject.activeSelf && manager.MainQuestSelect.ScrollView.ContentCount == 1, 10), "no stages");
            Object.FindObjectsOfType<MainQuestSelectPrefabController>().Single(x => x.Title.text == "草原").SelfButton.onClick.Invoke();
            // Stage 草原 has two areas: 草原の入口 and 草原の奥.
            Assert.True(Player.RunUntil(() => manager.MainAreaSelect.ScrollView.ContentCount == 2, 10), "no areas");
            return manager;
        }

        /// <summary>A prefab asset, outside the scene, with children for its arrays' entries.</summary>
        private static T Prefab<T>(string name, out GameObject prefab) where T : Component
        {
            prefab = Resources.Load<GameObject>("Prefabs/QuestSelect/" + name);
            return prefab.AddComponent<T>();
        }

        /// <summary>
        /// Each child is named after the element type and its index and parented to the prefab, so
        /// copies of the prefab carry the same entries.
        /// </summary>
        private static TElement[] Children<TElement>(GameObject prefab, int count) where TElement : Component
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var child = new GameObject(typeof(TElement).Name + i);
                child.transform.SetParent(prefab.transform, false);
                return child.AddComponent<TElement>();
            }).ToArray();
        }

        private static GameObject AreaPrefab()
        {
            var area = Prefab<MainAreaSelectPrefabController>("AreaSelectPrefab", out var prefab);
            area.QuestStars = Children<Image>(prefab, 3);
            area.MissionStars = Children<Image>(prefab, 3);
            area.MissionTitles = Children<Text>(prefab, 3);
            return prefab;
        }

        private static GameObject HelperPrefab()
        {
            var helper = Prefab<QuestHelperSelectPrefabController>("HelperSelectPrefab", out var prefab);
            helper.PassiveSkillName = Children<Text>(prefab, 2);
            return prefab;
        }

        private static MainAreaSelectPrefabController Area(string name)
        {
            // Single throws if no area row, or more than one, carries the title, so titles must be
            // unique among the rows on screen.
            return Object.FindObjectsOfType<MainAreaSelectPrefabController>().Single(x => x.QuestTitleName.text == name);
        }

        [Fact]
        public void ASoloMainQuestGoesFromModeToTheBattleRequest()
        {
            var manager = Open();
            Assert.Equal(1, manager.MainAreaSelect.StageId);
            Assert.Equal(QuestType.メイン, manager.SelectedQuestType);
            var area = Area("草原の奥");
            // 草原の奥 lists 40 AP and has the half-AP bonus, which the blinking text announces.
            Assert.StartsWith("消費AP半分 あと", area.BlinkText.text);
            Assert.Equal("消費AP：<color=white>40</color>", area.UsedActionPoint.text);

            area.SelfButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.QuestHelperSelect.gameObject.activeSelf, 10), "no helper select");
            Assert.Equal(2, manager.SelectedQuest.AreaId);
            QuestHelperSelectPrefabController helper = null;
            Assert.True(Player.RunUntil(() => (helper = Object.FindObjectOfType<QuestHelperSelectPrefabController>()) != null && helper.FriendName.text == "助っ人", 10), "no helpers");
            // Exactly one helper row is listed.
            Assert.Single(Object.FindObjectsOfType<QuestHelperSelectPrefabController>());

            helper.SelfButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.QuestSelectDeckSelect.gameObject.activeSelf, 10), "no party select");
            Assert.Equal(2002, manager.SelectedHelper.HelperUid);

            // Deck 1 costs 35 and passes the cap, so choosing it sends the battle request.
            manager.OnSelectDeck(1);
            Assert.True(Player.RunUntil(() => Requests("/api/BattleApi/CreateBattle").Any(), 10), "no battle request");
            Assert.Equal(1, manager.SelectedDeckId);
            // Main quests are fetched exactly once across the whole flow.
            Assert.Equal(new[] { "/api/QuestApi/GetMainQuest 200" }, Requests("/api/QuestApi/GetMainQuest"));
        }

        [Fact]
        public void EventQuestsListTheTicketStagesFirstAndOpenTheirAreas()
        {
            // The event stage prefab is set after OpenTypes, because the event stages are built
            // only when the event type is picked.
            var manager = OpenTypes(30, 50, 5);
            manager.EventQuestSelect.EventQuestStageSelectPrefab = Resources.Load<GameObject>("Prefabs/QuestSelect/EventStagePrefab");
            manager.EventQuestSelect.EventQuestStageSelectPrefab.AddComponent<EventQuestSelectPrefabController>();

            manager.QuestTypeSelect.EventQuest.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.EventQuestSelect.ScrollView.ContentCount == 2, 10), "no event stages");
            // Rows are sorted by their numeric object names, so the check rests on listing
            // position rather than on object lookup order.
            var stages = manager.EventQuestSelect.ScrollView.GetComponentsInChildren<EventQuestSelectPrefabController>().OrderBy(x => int.Parse(x.name)).ToArray();
            // The ticket stage 勇気の洞窟 is listed before 収穫祭.
            Assert.Equal(new[] { "勇気の洞窟", "収穫祭" }, stages.Select(x => x.Title.text));
            Assert.False(manager.EventQuestSelect.NotFound.activeSelf);

            stages[1].SelfButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.EventAreaSelect.gameObject.activeSelf && manager.EventAreaSelect.ScrollView.ContentCount == 1, 10), "no event areas");
            Assert.Equal(QuestType.イベント, manager.SelectedQuestType);
            Assert.Equal("収穫祭の畑", Object.FindObjectsOfType<MainAreaSelectPrefabController>().Single().QuestTitleName.text);
        }

        [Fact]
        public void TheSanctuaryShowsItsEndAndListsItsStagesStraightFromTheModeAndBack()
        {
            BeginOnQuestFriendData();
            // The sanctuary needs its own mode select controller with a CanvasGroup. It replaces
            // the default one before activation, and the event stage prefab is set up here too.
            var manager = Scene<SanctuaryQuestSelectManager>(x =>
            {
                var panel = new GameObject("SanctuaryModeSelect");
                panel.transform.SetParent(x.transform, false);
                panel.AddComponent<CanvasGroup>();
                x.QuestModeSelect = panel.AddComponent<SanctuaryQuestModeSelectController>();
                x.EventQuestSelect.EventQuestStageSelectPrefab = Resources.Load<GameObject>("Prefabs/QuestSelect/EventStagePrefab");
                x.EventQuestSelect.EventQuestStageSelectPrefab.AddComponent<EventQuestSelectPrefabController>();
            });
            var mode = (SanctuaryQuestModeSelectController)manager.QuestModeSelect;
            // The end date text is empty until the sanctuary top arrives.
            Assert.True(Player.RunUntil(() => mode.EndDateText.text != "", 10), "no sanctuary top");
            Assert.Equal("04/05 18:30まで", mode.EndDateText.text);
            Assert.Equal(GvGSanctuaryType.光の聖域, manager.SelectedSanctuaryType);

            mode.SoloPlay.onClick.Invoke();
            // Solo play in the sanctuary goes straight to its stage list, with no quest type
            // select in between.
            Assert.True(Player.RunUntil(() => manager.EventQuestSelect.ScrollView.ContentCount == 1, 10), "no sanctuary stages");
            Assert.Equal(QuestType.聖域, manager.SelectedQuestType);
            Assert.Equal("光の聖域", manager.EventQuestSelect.ScrollView.GetComponentInChildren<EventQuestSelectPrefabController>().Title.text);

            Assert.True(Player.RunUntil(() => !mode.gameObject.activeSelf, 10), "mode select still shown");
            // Going back from the stage list shows the mode select again and hides the list.
            manager.EventQuestSelect.BackButtonAction();
            Assert.True(Player.RunUntil(() => mode.gameObject.activeSelf && !manager.EventQuestSelect.gameObject.activeSelf, 10), "not back to the mode");
        }

        [Theory]
        [InlineData(30, 50, 5, "草原の入口", null)]           // 10 AP of 30
        [InlineData(20, 50, 5, "草原の奥", null)]             // 40 AP halved by the bonus
        [InlineData(5, 50, 5, "草原の入口", "AP回復")]         // short: recovery for 3 diamonds
        [InlineData(5, 50, 2, "草原の入口", "ダイヤ不足")]     // short without the diamonds
        [InlineData(8, 8, 5, "草原の入口", "AP上限値不足")]    // the gauge is full and still short
        public void AnAreaIsEnteredOnlyWithTheAPItCosts(int actionPoint, int maxActionPoint, int diamonds, string area, string notice)
        {
            // In the bonus case, 40 halved is 20, exactly the player's 20 AP, so that area is
            // still entered.
            var manager = Open(actionPoint, maxActionPoint, diamonds);

            Area(area).SelfButton.onClick.Invoke();
            // One second passes with no condition, so either the helper select or the notice has
            // had time to appear.
            Player.RunUntil(() => false, 1);

            Assert.Equal(notice == null, manager.QuestHelperSelect.gameObject.activeSelf);
            Assert.Equal(notice != null, NoticeManager.Instance.NoticeShortController.gameObject.activeSelf);
            if (notice != null)
            {
                Assert.Equal(notice, NoticeManager.Instance.NoticeShortController.TitleText.text);
                // A refused area is never stored as SelectedQuest.
                Assert.Null(manager.SelectedQuest);
            }
        }

        [Fact]
        public void APartyOverTheCostCapIsRefused()
        {
            var manager = Open();
            Area("草原の入口").SelfButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.QuestHelperSelect.gameObject.activeSelf, 10), "no helper select");

            // Deck 2 costs 45 and is refused. SelectedDeckId stays 0 and no battle request is
            // sent.
            manager.OnSelectDeck(2);
            Player.RunUntil(() => false, 1);

            Assert.Equal("コストオーバー", NoticeManager.Instance.NoticeShortController.TitleText.text);
            Assert.Equal(0, manager.SelectedDeckId);
            Assert.Empty(Requests("/api/BattleApi/CreateBattle"));
        }
    }
}
