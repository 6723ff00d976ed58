/*
 * Tests for the team screens, run by xUnit: the member list with its sub-menu, expelling a member,
 * renaming the team, and a recruiter and a searcher meeting in a Photon room. Each test starts the
 * program through TeamTradeHost.Begin, either directly or through OpenMembers or OpenRename, and
 * Dispose resets the Photon cloud and the player after it. The tests press buttons by invoking
 * their onClick handlers. They wait on the frame loop with TeamTradeHost.Until, and they wait for
 * each notice by its title before confirming it with HomeShopHost.PressOk.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.TeamSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Newtonsoft.Json;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Team;
using Burst.Shared.Dto.User;
using Burst.Tests.HomeShop;
using ExitGames.Client.Photon;
using Photon.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.TeamTrade
{
    /// <summary>
    /// The team's screens: its members with the master's or a member's menu, expelling a member,
    /// renaming the team, and a searching player joining a recruiter's team over Photon.
    /// </summary>
    public class TeamTests : IDisposable
    {
        /// <summary>
        /// Expected notice texts join their two lines with Environment.NewLine, so the assertions
        /// expect the platform's line break between them.
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        /// <summary>
        /// xUnit disposes the test class after each test, even a failing one, so every test starts
        /// from an empty Photon cloud and a reset player.
        /// </summary>
        public void Dispose()
        {
            TeamTradeHost.End();
        }

        /// <summary>
        /// Begin runs first so that the program is at TopScene with player 1001 signed in; the
        /// manager is then given a profile prefab and five member slots, and it is returned only
        /// once the team has arrived in GlobalObject.
        /// </summary>
        private static UITeamMemberManager OpenMembers()
        {
            TeamTradeHost.Begin();
            var members = new GameObject("UITeamMemberManager").AddComponent<UITeamMemberManager>();
            members.ProfilePrefab = TeamTradeHost.ProfilePrefab();
            members.TeamMemberPrefabControllers = Enumerable.Range(0, 5).Select(i =>
            {
                var slot = new GameObject("member" + i).AddComponent<TeamMemberPrefabController>();
                // Each slot gets an array of three sprite entries, all left null.
                slot.Sprites = new Sprite[3];
                return slot;
            }).ToArray();
            // Until fails the test with the text "no members" and every exception raised if the
            // team never arrives within the frame-loop limit.
            TeamTradeHost.Until(() => GlobalObject.Instance.Team != null, "no members");
            return members;
        }

        [Fact]
        public void MemberScreenShowsTheServersTeamWithTheMastersMenu()
        {
            var members = OpenMembers();
            var slots = members.TeamMemberPrefabControllers;

            // Slot 0 holds player 1001, under the nickname Begin gave it; that player is the
            // master and is logged in, while slot 1 shows a last login one day ago and rank 8.
            Assert.Equal("テスター", slots[0].PlayerNameText.text);
            Assert.Equal("マスター", slots[0].StatusText.text);
            Assert.Equal("<color=yellow>ログイン中</color>", slots[0].LastLoginText.text);
            Assert.Equal("1日前", slots[1].LastLoginText.text);
            Assert.Equal("Rank<color=white>8</color>", slots[1].RankText.text);
            // The server's team has two members, so the third slot shows its empty panel and its
            // button is disabled.
            Assert.True(slots[2].NotExistPanel.activeSelf);
            Assert.False(slots[2].Button.enabled);
            // The signed-in player is master, so entrust and eject show and leave stays hidden.
            Assert.True(members.EntrustButton.gameObject.activeSelf);
            Assert.True(members.EjectButton.gameObject.activeSelf);
            Assert.False(members.LeaveButton.gameObject.activeSelf);
            Assert.Equal("炎の団", GlobalObject.Instance.Team.TeamName);
            // Player.Exceptions collects exceptions raised during frames, so this checks that the
            // screen loaded without one.
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>Alone: only the notice; the master: entrust and eject; a member: leave.</summary>
        [Theory]
        [InlineData(1, 0, true, false, false)]
        [InlineData(2, 0, false, true, false)]
        [InlineData(2, 1, false, false, true)]
        public void SubMenuFollowsTheTeamSizeAndWhoIsMaster(int count, int masterIndex, bool notice, bool masterMenu, bool leave)
        {
            var members = OpenMembers();
            // Uids run from 1001 upward, so player 1001 is always index 0. For example, count 2
            // with masterIndex 1 makes 1002 the master, and the signed-in player gets only the
            // leave button; with count 1 only the notice shows.
            var team = Enumerable.Range(0, count).Select(i => new TeamMemberDto { Uid = TeamTradeHost.Uid + i, IsMaster = i == masterIndex }).ToArray();

            // SetSubMenu is called directly with the built team, replacing the menu laid out from
            // the server's team.
            members.SetSubMenu(team);

            Assert.Equal(notice, members.NoticeText.gameObject.activeSelf);
            Assert.Equal(masterMenu, members.EntrustButton.gameObject.activeSelf);
            Assert.Equal(masterMenu, members.EjectButton.gameObject.activeSelf);
            Assert.Equal(leave, members.LeaveButton.gameObject.activeSelf);
        }

        /// <summary>In eject mode the master's own slot takes no tap; an expelled member's slot empties.</summary>
        [Fact]
        public void MasterExpelsAMemberWhoseSlotEmpties()
        {
            var members = OpenMembers();
            var slots = members.TeamMemberPrefabControllers;

            // In eject mode the master's own slot 0 stops taking taps, while member slot 1 can
            // still be tapped.
            members.OnClickEject();
            Assert.False(slots[0].Button.interactable);
            Assert.True(slots[1].Button.interactable);
            slots[1].Button.onClick.Invoke();
            // Tapping slot 1 raises the confirmation notice, and only pressing OK in it goes on to
            // the expulsion.
            HomeShopHost.PressOk(TeamTradeHost.Notice("メンバー除名"));

            // The completion notice names the expelled member in yellow, and that member's slot
            // then shows as empty.
            var done = TeamTradeHost.Notice("除名完了");
            Assert.Equal("<color=yellow>ふたり目</color>さんを" + NL + "チームから除名しました。", done.DetailText.text);
            Assert.True(slots[1].NotExistPanel.activeSelf);
            Assert.False(slots[1].Button.enabled);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// The rename screen counts as loaded once its current-name text shows the team name from
        /// the server's data.
        /// </summary>
        private static TeamChangeNameManager OpenRename()
        {
            TeamTradeHost.Begin();
            var rename = new GameObject("TeamChangeNameManager").AddComponent<TeamChangeNameManager>();
            TeamTradeHost.Until(() => rename.CurrentName.text == "炎の団", "no team name");
            return rename;
        }

        [Fact]
        public void RenameSendsTheTrimmedNameAndShowsBothNames()
        {
            var rename = OpenRename();
            // Spaces on both sides must be trimmed: the test expects "氷の団" in the notice, on the
            // screen and in GlobalObject, and the input field cleared afterwards.
            rename.InputField.text = "  氷の団 ";

            rename.Button.onClick.Invoke();

            var notice = TeamTradeHost.Notice("チーム名変更");
            Assert.Equal("チーム名を" + NL + "炎の団から氷の団へ変更しました", notice.DetailText.text);
            Assert.Equal("氷の団", rename.CurrentName.text);
            Assert.Equal("氷の団", GlobalObject.Instance.Team.TeamName);
            Assert.Equal(string.Empty, rename.InputField.text);
        }

        /// <summary>
        /// The first case trims to nothing. The second trims to the current name, so nothing would
        /// change. The third ends in U+1F525, a character outside the basic plane, and is refused
        /// as an emoji. In every case the current name stays.
        /// </summary>
        [Theory]
        [InlineData(" ", "チーム名を入力してください。")]
        [InlineData(" 炎の団", "変更されていないため、変更処理を行いません。")]
        [InlineData("炎\U0001F525", "絵文字は使えません。")]
        public void RenameRefusesAnEmptyTheSameOrAnEmojiName(string input, string error)
        {
            var rename = OpenRename();
            rename.InputField.text = input;

            rename.Button.onClick.Invoke();

            Assert.Equal(error, TeamTradeHost.Notice("エラー").DetailText.text);
            Assert.Equal("炎の団", rename.CurrentName.text);
        }

        /// <summary>
        /// The recruiter's room opens under the player's uid; a searcher who joins is shown, and once
        /// approved on the server and told, the notice names the new member.
        /// </summary>
        [Fact]
        public void RecruiterApprovesASearcherWhoJoinedTheRoom()
        {
            // The leader is an owned character with equip Id 11, and Begin gets leaderEquipId 11,
            // so the user's leader matches that character.
            var leader = new UserEquipCharacterDto { Id = 11, CharacterId = 101, CharacterMasterDto = new CharacterMasterDto { Id = 101 } };
            TeamTradeHost.Begin(characters: new[] { leader }, leaderEquipId: 11);
            var recruit = new GameObject("UITeamRecruitManager").AddComponent<UITeamRecruitManager>();
            // The recruit room is named after the recruiter's uid, so player 1001 opens room
            // "1001".
            TeamTradeHost.Until(() => PhotonNetwork.inRoom, "no recruit room");
            Assert.Equal("1001", PhotonNetwork.room.name);

            // The applicant's properties travel as JSON under the player property "RoomUserDto".
            // PhotonCloud.JoinRoom adds a second client to room "1001" and returns it, so the test
            // can raise events as that client later.
            var applicant = new TeamPhotonPlayerProperties { Uid = 5005, Nickname = "応募者", LeaderId = 105, Location = new GeoLocation(0, 0) };
            var searcher = PhotonCloud.JoinRoom("1001", new Hashtable { { "RoomUserDto", JsonConvert.SerializeObject(applicant) } });
            var row = recruit.TeamUserPrefabController;
            // The recruit row fills in once the applicant's nickname shows; the explanation text
            // is checked while the applicant is listed.
            TeamTradeHost.Until(() => row.PlayerNameText.text == "応募者", "applicant not shown");
            Assert.True(recruit.ExplainText.activeSelf);
            // One more frame runs before the row's button is tapped.
            Player.Step();
            row.Button.onClick.Invoke();
            // The row tap asks for confirmation, and pressing OK starts the approval on the
            // server.
            HomeShopHost.PressOk(TeamTradeHost.Notice("チームメンバー追加"));
            // IsManagedLeaveRoom turns true once the approval is done, and the test waits for it
            // before the searcher answers.
            TeamTradeHost.Until(() => recruit.IsManagedLeaveRoom, "not approved");
            // The searcher's event with code 1 leads to the completion notice naming the
            // applicant, and the recruiter then leaves the room.
            PhotonCloud.RaiseEvent(searcher, 1, null); // TeamPhotonEventCode.ApplySuccess

            var added = TeamTradeHost.Notice("メンバー追加完了");
            Assert.Equal("<color=yellow>応募者</color>さんが" + NL + "チームに加入しました。", added.DetailText.text);
            TeamTradeHost.Until(() => !PhotonNetwork.inRoom, "still in the room");
        }

        /// <summary>
        /// A recruiter nearby is found in the team lobby, the searcher joins its room and waits, and
        /// the recruiter's approval brings the notice naming the team and the searcher out of the room.
        /// </summary>
        [Fact]
        public void SearcherJoinsARecruitersRoomAndIsToldOfTheApproval()
        {
            var leader = new UserEquipCharacterDto { Id = 11, CharacterId = 101, CharacterMasterDto = new CharacterMasterDto { Id = 101 } };
            TeamTradeHost.Begin(characters: new[] { leader }, leaderEquipId: 11);
            // The recruiter creates room "3003" for two players in the typed lobby "Team". The
            // room carries its host as JSON under "TeamRoomParameter", which is listed for the
            // lobby so that searchers can read it without joining, and the recruiter's own player
            // property carries the same host.
            var host = new TeamPhotonPlayerProperties { Uid = 3003, Nickname = "募集者", TeamName = "風の団", LeaderId = 103, Location = new GeoLocation(0, 0) };
            var recruiter = PhotonCloud.CreateRoom("3003",
                new RoomOptions
                {
                    maxPlayers = 2,
                    customRoomProperties = new Hashtable { { "TeamRoomParameter", JsonConvert.SerializeObject(new TeamPhotonRoomProperties { Host = host }) } },
                    customRoomPropertiesForLobby = new[] { "TeamRoomParameter" }
                },
                new TypedLobby("Team", LobbyType.Default),
                new Hashtable { { "RoomUserDto", JsonConvert.SerializeObject(host) } });
            var search = new GameObject("UITeamSearchManager").AddComponent<UITeamSearchManager>();
            // The search screen gets three result rows.
            search.TeamUserPrefabControllers = Enumerable.Range(0, 3).Select(i => new GameObject("user" + i).AddComponent<TeamUserPrefabController>()).ToArray();
            // Searching only starts once the screen has entered the team lobby.
            TeamTradeHost.Until(() => PhotonNetwork.insideLobby, "not in the team lobby");

            search.Button.onClick.Invoke();
            var row = search.TeamUserPrefabControllers[0];
            TeamTradeHost.Until(() => row.PlayerNameText.text == "募集者", "recruiter not listed");
            // There is only one recruiter, so row 1 shows its looking panel instead of a player.
            Assert.True(search.TeamUserPrefabControllers[1].LookingPanel.activeSelf);
            row.Button.onClick.Invoke();
            // Pressing OK on the application notice joins the recruiter's room, and the test waits
            // until the searcher is in the room with the waiting panel shown.
            HomeShopHost.PressOk(TeamTradeHost.Notice("チーム加入申請"));
            TeamTradeHost.Until(() => PhotonNetwork.inRoom && search.WaitingApplyPanel.activeSelf, "not waiting in the room");

            // The recruiter's event with code 2 brings the notice naming the team "風の団", and the
            // searcher then leaves the room.
            PhotonCloud.RaiseEvent(recruiter, 2, null); // TeamPhotonEventCode.ReceiveApply

            var joined = TeamTradeHost.Notice("チーム加入完了");
            Assert.Equal("<color=yellow>風の団</color>に" + NL + "加入しました。", joined.DetailText.text);
            TeamTradeHost.Until(() => !PhotonNetwork.inRoom, "still in the room");
        }
    }
}
