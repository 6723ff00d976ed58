/*
 * These tests drive the quest result scene through the test player. Result builds one cleared
 * quest result with two missions, base gold, normal, rare and luck drops, and an optional helper.
 * Open hands that result over through a QuestResultDataHolder, then builds a QuestResultManager
 * while its scene object is inactive, wiring mission slots and row prefabs by hand. Open returns
 * only once the evidence panel's next button comes on. The tests then move the manager from panel
 * to panel by calling its handlers or invoking buttons, polling Player.RunUntil between steps.
 * They check texts, the order of the drops, the friend request and the scene loaded at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.Friend;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// The quest result scene on the result the battle hands over: missions and rewards, the total
    /// of the normal, own rare and luck drops, and the friend request to the helper before going
    /// back to the quests.
    /// </summary>
    public class QuestResultTests : QuestFriendHost
    {
        /// <summary>
        /// Only the instance id varies between calls, so the player's leader (1) and the helper's
        /// (501) share one character master.
        /// </summary>
        private static UserEquipCharacterDto Leader(int id) => new UserEquipCharacterDto
        {
            Id = id, CharacterId = 7, Level = 10, HitPoint = 300, AttackPower = 120, Defense = 80,
            CharacterMasterDto = new CharacterMasterDto { Id = 7, Name = "剣士", Rarity = 3, Element = ElementType.火, Cost = 5 }
        };

        /// <summary>
        /// Every drop has a count of one, so the totals test tells drops apart by category and
        /// cover sprite, never by amount.
        /// </summary>
        private static QuestRewardItemDto Drop(EquipCategory category, int id, string name) =>
            new QuestRewardItemDto { EquipCategory = category, ItemId = id, Name = name, ItemNum = 1 };

        /// <summary>
        /// Mission 1 was cleared earlier, and mission 2 is cleared now with a diamond reward, which
        /// is what the mission popup reports. The experience goes from 10 of 90 needed to 60 with
        /// 40 needed: a gain of 50, so the rank text should read 40, taken from AfterExp.NeedExp.
        /// </summary>
        private static QuestResultDto Result(FriendUserDto helper, QuestType questType = QuestType.メイン) => new QuestResultDto
        {
            QuestType = questType,
            QuestMaster = new QuestMasterDto
            {
                QuestType = questType, StageId = 1, AreaId = 2, Name = "草原の奥",
                QuestMissionMasterDtos = new[]
                {
                    new QuestMissionMasterDto { MissionId = 1, ClearConditionTitle = "3ターン以内" },
                    new QuestMissionMasterDto { MissionId = 2, ClearConditionTitle = "ノーコンテニュー" },
                }
            },
            UserQuest = new UserQuestDto
            {
                StageId = 1, AreaId = 2, IsClear = true,
                UserQuestMissionDtos = new[]
                {
                    new UserQuestMissionDto { MissionId = 1, IsClear = true },
                    new UserQuestMissionDto { MissionId = 2, IsClear = true, IsClearNow = true, RewardDto = new ItemDto { EquipCategory = EquipCategory.無料ダイヤ, Name = "ダイヤ", ItemNum = 1 } },
                }
            },
            BeforeExp = new ExpDto { Level = 5, Exp = 10, NeedExp = 90 },
            AfterExp = new ExpDto { Level = 5, Exp = 60, NeedExp = 40 },
            BaseRewardItems = new[] { new ItemDto { EquipCategory = EquipCategory.ゴルド, Name = "ゴルド", ItemNum = 300 } },
            NormalSoulItems = new List<QuestRewardItemDto> { Drop(EquipCategory.キャラクター, 7, "剣士") },
            NormalTreasureItems = new List<QuestRewardItemDto> { Drop(EquipCategory.強化アイテム, 3, "強化石"), Drop(EquipCategory.ゴルド, 0, "ゴルド") },
            UserQuestResults = new[]
            {
                new UserQuestResultDto
                {
                    // The single per-player result belongs to the test's Uid. Its rare soul and
                    // luck drops come after the three normal drops in the totals, and the empty
                    // rare treasures add nothing.
                    UserDto = new FriendUserDto { Uid = Uid, NickName = "テスター", LeaderCharacter = Leader(1) },
                    LuckItems = new[] { Drop(EquipCategory.進化アイテム, 4, "進化石") },
                    RareSoulItems = new[] { Drop(EquipCategory.キャラクター, 8, "弓使い") },
                    RareTreasureItems = new QuestRewardItemDto[0]
                }
            },
            HelperUser = helper,
            DamagePointSummaries = new Dictionary<DeckPosition, DamagePointSummaryDto>(),
            UserInfo = new UserInfoDto { Uid = Uid, Nickname = "テスター", ActionPoint = 10, MaxActionPoint = 50, MaxDeckCost = 40, MaxFriendCount = 50 },
        };

        /// <summary>
        /// The returned manager is already past its start-up and shows the missions, so tests can
        /// assert on the evidence panel straight away.
        /// </summary>
        private static QuestResultManager Open(QuestResultDto result)
        {
            // Only the ApplyFriend call gets an answer, with a null body and type, so the friend
            // request in the first test has a reply.
            BeginOnQuestFriendData(Answers(("api/FriendApi/ApplyFriend", null, null)));
            var camera = new GameObject("BattleCamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>();
            // The holder is created before the scene is activated, so the result is already set
            // when the manager starts.
            new GameObject("QuestResultDataHolder").AddComponent<QuestResultDataHolder>().SetData(result);

            var scene = new GameObject("QuestResultScene");
            // The scene object stays inactive while panels, stars and prefabs are wired, so the
            // manager's start-up runs only after SetActive(true) below.
            scene.SetActive(false);
            var manager = scene.AddComponent<QuestResultManager>();
            // As the scene holds them: the evidence panel first, the others hidden.
            foreach (var panel in new Component[] { manager.QuestResultDamageSummary, manager.QuestResultLuckDrop, manager.QuestResultRareDrop, manager.QuestResultTotalDrop, manager.QuestResultFriendApply })
                panel.gameObject.SetActive(false);
            var evidence = manager.QuestResultEvidence;
            evidence.MissionPopUp = new GameObject("MissionPopUp").AddComponent<MissionOverNoticeManager>();
            var stars = new GameObject("stars");
            stars.transform.SetParent(new GameObject("missions").transform, false);
            // There are three mission slots but the result has only two missions, so the third
            // title and state are never checked (the test reads Take(2)).
            for (var i = 0; i < 3; i++)
            {
                evidence.MissionStars[i] = new GameObject("star" + i);
                evidence.MissionStars[i].AddComponent<Image>();
                evidence.MissionStars[i].AddComponent<Animator>();
                evidence.MissionStars[i].transform.SetParent(stars.transform, false);
                evidence.MissionTitles[i] = new GameObject("title" + i).AddComponent<Text>();
                evidence.MissionStateTexts[i] = new GameObject("state" + i).AddComponent<Text>();
            }
            // The row prefabs are set before activation, because the totals and friend panels
            // instantiate from them.
            manager.QuestResultTotalDrop.DropItemPrefab = Prefab<QuestResultDropItemPrefabController>("DropItemPrefab");
            manager.QuestResultFriendApply.FriendApplyPrefab = Prefab<QuestResultFriendApplyPrefabController>("FriendApplyPrefab");
            // The next buttons come on once their panel's animations are over.
            evidence.NextButton.interactable = false;
            manager.QuestResultTotalDrop.NextButton.interactable = false;
            scene.SetActive(true);
            // The test fails here if the evidence panel never enables its button within the 10
            // given to RunUntil.
            Assert.True(Player.RunUntil(() => evidence.NextButton.interactable, 10), "no evidence");
            return manager;
        }

        [Fact]
        public void TheResultShowsMissionsAndTotalsTheDropsThenAsksTheHelperForFriendship()
        {
            // The helper's FriendStatus is one from which a request can be sent, and the helper is
            // not the player, so the friend apply panel has a row to show.
            var helper = new FriendUserDto { Uid = 2002, NickName = "助っ人", Rank = 20, FriendStatus = FriendStatus.申請可能, LeaderCharacter = Leader(501) };
            var manager = Open(Result(helper));
            var evidence = manager.QuestResultEvidence;
            // This replaces the popup Open created; the popup read below belongs to this new one.
            evidence.MissionPopUp = new GameObject("MissionPopUp").AddComponent<MissionOverNoticeManager>();

            Assert.Equal("草原の奥", manager.SubTitle.text);
            Assert.Equal(new[] { "3ターン以内", "ノーコンテニュー" }, evidence.MissionTitles.Take(2).Select(x => x.text));
            Assert.Equal("CLEAR", evidence.MissionStateTexts[0].text);
            // The text shows 40, which matches AfterExp.NeedExp (90 needed minus the 50 gained).
            Assert.Equal("次のランクアップまであと 40", evidence.NextRankText.text);
            // The global action point equals the 10 in the result's UserInfo.
            Assert.Equal(10, GlobalObject.Instance.UserInfo.ActionPoint);
            var popup = evidence.MissionPopUp.MissionOverNoticeShortController;
            // The reward notice for mission 2 appears asynchronously; only after it does that
            // mission's state also read CLEAR.
            Assert.True(Player.RunUntil(() => popup.TitleText.text == "GET!!", 10), "no mission reward");
            Assert.Equal("エリアミッションクリア！" + System.Environment.NewLine + "ダイヤ x1", popup.DetailText.text);
            Assert.Equal("CLEAR", evidence.MissionStateTexts[1].text);

            // The totals are opened directly, skipping the damage summary, luck and rare panels
            // that the theory below walks through.
            manager.OnLoadQuestResultTotalDrop(false);
            var drops = manager.QuestResultTotalDrop.PrefabControllers;
            // Three normal drops come first (one soul, two treasures), then the player's rare
            // soul, then the luck item; Cover names each drop by the cover sprite it shows.
            Assert.Equal(new[] { "NormalSoul", "NormalTreasure", "NormalTreasure", "RareSoul", "LuckTreasure" }, drops.Select(Cover));
            // Normal drops start open, while the rare and luck drops start covered and are
            // revealed by the panel's animation.
            Assert.Equal(new[] { true, true, true, false, false }, drops.Select(x => x.IsAllOpened));
            Assert.True(Player.RunUntil(() => manager.QuestResultTotalDrop.NextButton.interactable, 10), "no total drops");
            // Once the totals have finished, every character drop's icon button is enabled.
            Assert.True(drops.Where(x => x.EquipCategory == EquipCategory.キャラクター).All(x => x.CharacterIconController.Button.enabled));
            Assert.Equal("次へ", manager.QuestResultTotalDrop.NextButtonText.text);

            manager.OnNextTotalDrop();
            QuestResultFriendApplyPrefabController row = null;
            // FindObjectOfType is polled and its result is assigned to row inside the condition,
            // so the loop ends only when the helper's row exists and shows the helper's name.
            Assert.True(Player.RunUntil(() => (row = Object.FindObjectOfType<QuestResultFriendApplyPrefabController>()) != null && row.UserName.text == "助っ人", 10), "no friend request");
            // Pressing the row sends ApplyFriend, which Open answered; the button then turns off.
            row.SelfButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => Requests("/api/FriendApi/ApplyFriend").Any(), 10), "no request");
            Assert.True(Player.RunUntil(() => !row.SelfButton.enabled, 10));

            manager.QuestResultFriendApply.NextButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("QuestSelectScene"), 10), "not back to the quests");
        }

        /// <summary>
        /// Without a helper, CanGotoFriendApply is false and OnNextTotalDrop goes straight back to
        /// the quest select scene of the result's quest type: main and sanctuary each have their
        /// own scene.
        /// </summary>
        [Theory]
        [InlineData(QuestType.メイン, "QuestSelectScene")]
        [InlineData(QuestType.聖域, "SanctuaryQuestSelectScene")]
        public void WithoutAHelperTheResultGoesBackToItsQuests(QuestType questType, string scene)
        {
            var manager = Open(Result(null, questType));
            Assert.False(manager.CanGotoFriendApply);

            manager.OnNextTotalDrop();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains(scene), 10), "not back to the quests");
        }

        /// <summary>
        /// From the missions through the damage summary to the luck drops: the title names a luck
        /// event, the note tells whether luck found anything (in a multi quest, that all share it);
        /// a multi quest with a rare drop shows the rare drops next, else the totals follow.
        /// </summary>
        [Theory]
        [InlineData(false, 5, true, "ラックドロップ<color=yellow>+5イベント開催中</color>", "", "QuestResultTotalDrop")]
        [InlineData(false, 0, false, "ラックドロップ", "※今回のバトルでラックでのドロップはありませんでした。", "QuestResultTotalDrop")]
        [InlineData(true, 0, true, "ラックドロップ", "※ラックドロップは誰かが見つけると全員が獲得できます。", "QuestResultRareDrop")]
        public void TheLuckDropsFollowTheDamageSummaryAndLeadToTheRareDropsOrTheTotals(bool multi, int addOnPlusLuck, bool luck, string title, string note, string next)
        {
            // The case values are set on the result before Open, so the manager reads them at
            // start-up.
            var result = Result(null);
            result.IsMultiQuest = multi;
            // An AddOnPlusLuck of 5 shows up as the +5 event in the title; a value of 0 leaves the
            // plain title.
            result.UserQuestResults[0].AddOnPlusLuck = addOnPlusLuck;
            // Emptying LuckItems gives a solo result with no luck finds; the multi case keeps the
            // item and gets the shared-luck note instead.
            if (!luck) result.UserQuestResults[0].LuckItems = new QuestRewardItemDto[0];
            // One damage entry gives the damage summary panel a row to show.
            result.DamagePointSummaries[DeckPosition.Position1] = new DamagePointSummaryDto { Character = new ItemDto { EquipCategory = EquipCategory.キャラクター, ItemId = 7, Name = "剣士" }, TotalDamagePoint = 500 };
            var manager = Open(result);
            var luckDrop = manager.QuestResultLuckDrop;
            // These prefabs can be set after Open because Open only waited for the evidence panel;
            // the later panels build their rows when they are reached.
            manager.QuestResultDamageSummary.DamageSummaryPrefab = Prefab<QuestResultDamageSummaryPrefabController>("DamageSummaryPrefab");
            luckDrop.QuestResultLuckDropPrefab = Prefab<QuestResultLuckDropPrefabController>("LuckDropPrefab");
            manager.QuestResultRareDrop.QuestResultRareDropPrefab = Prefab<QuestResultRareDropPrefabController>("RareDropPrefab");
            // Both buttons start off, so RunUntil waits for each panel to enable its own button.
            luckDrop.NextButton.interactable = false;
            manager.QuestResultRareDrop.NextButton.interactable = false;

            manager.QuestResultEvidence.NextButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.QuestResultDamageSummary.gameObject.activeSelf, 10), "no damage summary");
            // Half a second passes with no condition, so the panel switch has finished before the
            // next button is pressed.
            Player.RunUntil(() => false, 0.5);   // the panel's switch ends
            manager.QuestResultDamageSummary.SelfNextButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => luckDrop.NextButton.interactable, 10), "no luck drops");

            Assert.Equal(title, luckDrop.TitleText.text);
            Assert.Equal(note, luckDrop.MultiCautionText.text);
            Assert.Equal("テスター", luckDrop.MainPanel.GetComponentInChildren<QuestResultLuckDropPrefabController>().PlayerNameText.text);

            luckDrop.NextButton.onClick.Invoke();
            // The case's panel name picks which panel must be active once the luck drops are
            // hidden.
            var nextPanel = next == "QuestResultTotalDrop" ? (Component)manager.QuestResultTotalDrop : manager.QuestResultRareDrop;
            Assert.True(Player.RunUntil(() => nextPanel.gameObject.activeSelf && !luckDrop.gameObject.activeSelf, 10), "no " + next);
            // In the multi case the rare drops come between the luck drops and the totals, and
            // their next button leads on to the totals.
            if (multi)
            {
                Assert.True(Player.RunUntil(() => manager.QuestResultRareDrop.NextButton.interactable, 10), "rare drops not shown");
                manager.QuestResultRareDrop.NextButton.onClick.Invoke();
                Assert.True(Player.RunUntil(() => manager.QuestResultTotalDrop.gameObject.activeSelf && !manager.QuestResultRareDrop.gameObject.activeSelf, 10), "no totals after the rare drops");
            }
            // IsGetRareItem is set only in the multi case, which is the one in which the rare
            // drops panel was shown.
            Assert.Equal(multi, manager.QuestResultRareDrop.IsGetRareItem);
        }

        /// <summary>A prefab asset, outside the scene, carrying the row's controller.</summary>
        private static GameObject Prefab<T>(string name) where T : Component
        {
            // Each call adds another controller to the loaded prefab asset itself, not to a copy.
            var prefab = Resources.Load<GameObject>("Prefabs/QuestResult/" + name);
            prefab.AddComponent<T>();
            return prefab;
        }

        /// <summary>The cover's sprite, by the name of the cover field holding it.</summary>
        private static string Cover(QuestResultDropItemPrefabController drop)
        {
            var cover = drop.GetComponentInChildren<CoverItemIconController>(true);
            var sprites = new Dictionary<string, Sprite>
            {
                { "NormalTreasure", cover.NormalTreasure }, { "NormalSoul", cover.NormalSoul }, { "RareTreasure", cover.RareTreasure },
                { "RareSoul", cover.RareSoul }, { "LuckTreasure", cover.LuckTreasure }, { "LuckSoul", cover.LuckSoul },
            };
            // Single throws when no cover field, or more than one, holds the shown sprite, so each
            // drop must show exactly one known cover.
            return sprites.Single(x => x.Value == cover.DropIconImage.sprite).Key;
        }
    }
}
