/*
 * Tests the raid mode screen against canned server answers. CreateScene hides every panel and
 * fills the prefab slots by reflection, so only the panel the manager opens becomes active. The
 * host test goes from mode select to stage, quest type and level. It checks which levels the six
 * held tickets allow, then reads the chosen stage, type and area. The other test answers the raid
 * check with a battle in progress and expects the battle panel with its host, member count and
 * boss HP.
 */
using System;
using System.Linq;
using Burst.Shared.Dto.Item;
using Burst.Shared.Dto.Quest;
using Burst.Shared.Dto.Raid;
using Burst.Shared.Dto.User;
using Burst.Tests.QuestFriend;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Raid
{
    /// <summary>
    /// Choosing a raid: the raid screen asks the server for the player's raid state and shows the
    /// mode select, or the battle in progress; the host path goes stage, quest type and level.
    /// </summary>
    public class RaidModeTests : QuestFriendHost
    {
        /// <summary>
        /// Holds 6 tickets of id 1, which matches every quest's QuestTicketId.
        /// </summary>
        private static readonly UserEquipQuestTicketDto Ticket = new UserEquipQuestTicketDto
        {
            ItemCount = 6,
            QuestTicketMaster = new QuestTicketMasterDto { Id = 1, Name = "勇気の証" }
        };

        /// <summary>The scene's root with its panels hidden, as the scene holds them until one is shown.</summary>
        internal static UIRaidModeManager CreateScene()
        {
            var manager = new GameObject("RaidMode").AddComponent<UIRaidModeManager>();
            // All eight panels start hidden, so a panel that is active later was opened by the
            // manager.
            foreach (var panel in new MonoBehaviour[] { manager.RaidModePanel, manager.RaidHostLargePanel, manager.RaidHostMiddlePanel, manager.RaidHostSmallPanel, manager.RaidHostFriendPanel, manager.RaidHostDeckPanel, manager.RaidJoinPanel, manager.RaidBattlePanel })
            {
                panel.gameObject.SetActive(false);
            }

            manager.TutorialStateManager.StartController.gameObject.SetActive(false);
            // Only the large panel's ticket controller and the small panel get their slots filled;
            // the other panels are used as they are.
            FillSlots(manager.RaidHostLargePanel.TicketPrefabController);
            FillSlots(manager.RaidHostSmallPanel);
            return manager;
        }

        /// <summary>The empty slots of a component's arrays (and theirs) filled with children, as its prefab holds them.</summary>
        internal static void FillSlots(Component component)
        {
            // Walks the component's public array fields. Null arrays, and arrays whose element
            // type is neither a Component nor a GameObject, are skipped. Each null entry gets a
            // new child of the component, named by the field and index, so a three-slot field Dots
            // gives Dots0, Dots1 and Dots2. Entries that are already set are kept.
            foreach (var field in component.GetType().GetFields().Where(x => x.FieldType.IsArray))
            {
                var type = field.FieldType.GetElementType();
                if (!(field.GetValue(component) is Array slots) || !(typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))) continue;
                for (var i = 0; i < slots.Length; i++)
                {
                    if (slots.GetValue(i) != null) continue;
                    var child = new GameObject(field.Name + i);
                    child.transform.SetParent(component.transform, false);
                    // A GameObject slot takes the child itself; a Component slot takes a newly
                    // added component of the element type.
                    var slot = type == typeof(GameObject) ? (object)child : child.AddComponent(type);
                    slots.SetValue(slot, i);
                    // Filled components are walked in turn, so arrays nested inside them are
                    // filled as well.
                    if (slot is Component inner) FillSlots(inner);
                }
            }
        }

        /// <summary>
        /// A quest of stage 2 and type 1 that costs the given number of tickets. Its one mission
        /// counts as cleared only at area 1, and open sets whether the quest is displayed.
        /// </summary>
        private static RaidQuestMasterDto Quest(int areaId, int tickets, bool open = true)
        {
            return new RaidQuestMasterDto
            {
                StageId = 2, TypeId = 1, AreaId = areaId, Name = "王剣", QuestTicketId = 1, QuestTicketNum = tickets, IsDisplay = open,
                MissionMasterDto = new RaidQuestMissionMasterDto { RaidQuestMissionDtos = new[] { new RaidQuestMissionDetailDto { ClearConditionTitle = "5ターン以内", IsClear = areaId == 1 } } },
            };
        }

        [Fact]
        public void TheHostPicksAStageAQuestTypeAndALevelTheTicketsAllow()
        {
            var check = new RaidCheckDto { RaidState = RaidTutorialState.End, QuestTicketDtos = new[] { Ticket }, TeamFriendDto = new UserTeamFriendDto(), HelperDtos = new QuestHelperDto[0] };
            // The four levels cost 2, 4, 8 and 10 tickets, and the last one is not displayed.
            var quests = new RaidQuestDto { RaidQuestMasterDtos = new[] { Quest(1, 2), Quest(2, 4), Quest(3, 8), Quest(4, 10, false) } };
            BeginOnQuestFriendData(Answers(
                ("api/RaidApi/RaidCheck", check, typeof(RaidCheckDto)),
                ("api/RaidApi/GetRaidQuestList", quests, typeof(RaidQuestDto))));
            var manager = CreateScene();

            Assert.True(Player.RunUntil(() => manager.RaidModePanel.gameObject.activeSelf, 10), "no mode select");
            manager.RaidModePanel.HostButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.RaidHostLargePanel.gameObject.activeSelf, 10), "no stages");
            // The predicate is never true: half a second of frames lets the stage rows be built.
            Player.RunUntil(() => false, 0.5);
            var stage = manager.RaidHostLargePanel.GetComponentsInChildren<RaidLargePrefabController>(true).Single();
            Assert.Equal("王剣", stage.QuestLabel.text);

            stage.CurrentButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.RaidHostMiddlePanel.gameObject.activeSelf, 10), "no quest types");
            // The current ticket is the one from the raid check: its name and 6 held.
            Assert.Equal(("勇気の証", 6), (manager.CurrentTicket.QuestTicketMaster.Name, manager.CurrentTicket.ItemCount));
            Player.RunUntil(() => false, 0.5);
            manager.RaidHostMiddlePanel.GetComponentsInChildren<RaidMiddlePrefabController>(true).Single().CurrentButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.RaidHostSmallPanel.gameObject.activeSelf, 10), "no levels");

            var levels = manager.RaidHostSmallPanel.RaidLevelControllers;
            // With 6 tickets, the levels costing 2 and 4 can be tapped, while those costing 8 and
            // 10 cannot.
            Assert.Equal(new[] { true, true, false, false }, levels.Select(x => x.CurrentButton.interactable));
            Assert.Equal(new[] { "証 x 2", "証 x 4", "証 x 8", "証 x 10" }, levels.Select(x => x.TicketCount.text));
            // The fourth level, not displayed, carries the unopened alert.
            Assert.Equal("未開放", levels[3].AlertText.text);
            levels[1].CurrentButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.RaidHostFriendPanel.gameObject.activeSelf, 10), "no helpers");
            // The second level tapped gives area 2, with stage 2 and type 1 from the chosen stage
            // and type.
            Assert.Equal((2, 1, 2), (manager.StageId, manager.TypeId, manager.AreaId));
            Assert.Empty(Player.Exceptions);
        }

        [Fact]
        public void ARaidInProgressOpensTheBattlePanelWithItsHostAndMembers()
        {
            // A battle in progress hosted by 2002, with the tester as the second member and the
            // boss at 400 of 1000 HP.
            var battle = new UserRaidBattleDto
            {
                RaidId = 77, HostUid = 2002, StageId = 2, TypeId = 1, AreaId = 3,
                TimeLimit = new DateTime(2099, 1, 1),
                RaidMasterDto = new RaidQuestMasterDto { StageId = 2, TypeId = 1, AreaId = 3, Name = "王剣の討伐" },
                MaxEnemyHp = 1000, CurrentEnemyHp = 400,
                BattleMemberDtos = new[]
                {
                    new UserRaidBattleMemberDto { JoinUid = 2002, NickName = "ホスト", TotalAttackPoint = 50 },
                    new UserRaidBattleMemberDto { JoinUid = Uid, NickName = "テスター", TotalAttackPoint = 80 },
                },
            };
            // The friend and team uid lists are empty.
            var check = new RaidCheckDto { RaidState = RaidTutorialState.End, RaidBattleDto = battle, QuestTicketDtos = new[] { Ticket }, TeamFriendDto = new UserTeamFriendDto { FriendUids = new int[0], TeamUids = new int[0] } };
            BeginOnQuestFriendData(Answers(("api/RaidApi/RaidCheck", check, typeof(RaidCheckDto))));
            var manager = CreateScene();

            // A raid check that carries a battle opens the battle panel, and the mode select stays
            // hidden.
            Assert.True(Player.RunUntil(() => manager.RaidBattlePanel.gameObject.activeSelf, 10), "no battle panel");
            Player.RunUntil(() => false, 0.5);
            var panel = manager.RaidBattlePanel;
            Assert.Equal("ホスト：<color=white>ホスト</color>", panel.UserNameLabel.text);
            // The label shows the two members against a shown maximum of 8.
            Assert.Equal("参加：<color=white>2</color>/8", panel.JoinCountLabel.text);
            Assert.Equal(400, panel.EnemyHpSlider.value);
            Assert.False(manager.RaidModePanel.gameObject.activeSelf);
        }
    }
}
