/*
 * Checks the profile scene for another player and for the player themself. A profile prefab with
 * seven icons is made, the target uid is set, and the scene manager is created. The test waits for
 * an instantiated profile with a title and reads its party name, sums, ranks, trophies, friend
 * status and icons.
 */
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Profile;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// The profile scene: another player's profile from the server with the sums of its party and
    /// what the friend status allows, or the player's own with the party chosen on this device.
    /// </summary>
    public class ProfileTests : QuestFriendHost
    {
        private static ProfilePrefabController Open(int targetUid)
        {
            // A prefab: an asset outside the scene, so nothing runs on it until it is instantiated.
            var prefab = Resources.Load<GameObject>("Prefabs/Profile/ProfilePrefab");
            // Seven icon objects, each with an Image and a Button, are made children of the prefab
            // and listed in Icons; the tests read their visibility by index.
            var controller = prefab.AddComponent<ProfilePrefabController>();
            controller.Icons = Enumerable.Range(0, 7).Select(i =>
            {
                var icon = new GameObject("icon" + i);
                icon.AddComponent<Image>();
                icon.AddComponent<Button>();
                icon.transform.SetParent(prefab.transform, false);
                return icon;
            }).ToArray();

            // The target uid picks whose profile opens; 0 opens the signed-in player's own, which
            // is requested by uid 1001.
            GlobalObject.Instance.ProfileTargetUid = targetUid;
            var manager = new GameObject("ProfileScene").AddComponent<UIProfileManager>();
            manager.ProfilePrefab = prefab;
            ProfilePrefabController shown = null;
            // Waits for a profile controller whose MainTitle has been filled, which marks a
            // profile as shown.
            Assert.True(Player.RunUntil(() => (shown = Object.FindObjectsOfType<ProfilePrefabController>().FirstOrDefault(x => !string.IsNullOrEmpty(x.MainTitle))) != null, 10), "no profile");
            return shown;
        }

        [Fact]
        public void AFriendsProfileSumsTheirPartyAndOpensTalk()
        {
            BeginOnQuestFriendData();
            var profile = Open(2002);

            Assert.Equal("ともだちのプロフ", GlobalNavigatorSettings.Instance.PageTitle);
            Assert.Equal("最強の仲間", profile.PartyName.text);
            Assert.Equal("520", profile.HpText.text);
            Assert.Equal("220", profile.OffenseText.text);
            Assert.Equal("140", profile.DefenseText.text);
            // The party's cost over the maximum deck cost of 40.
            Assert.Equal("9/40", profile.CostText.text);
            Assert.Equal("Arena：ゴールド", profile.ArenaRank.text);
            Assert.Equal(new[] { "3", "2", "1" }, new[] { profile.TrophyGoldCount.text, profile.TrophySilverCount.text, profile.TrophyBronzeCount.text });
            Assert.Equal(FriendStatus.フレンド, profile.FriendButtonController.FriendStatus.Value);
            // For a friend the second icon shows in full white and the third is hidden; the unread
            // talk count is 2.
            Assert.True(profile.Icons[1].activeSelf);
            Assert.False(profile.Icons[2].activeSelf);
            Assert.Equal(Color.white, profile.Icons[1].GetComponent<Image>().color);
            Assert.Equal("2", profile.TalkUnReadCountText.text);
            Assert.Equal(new[] { "/api/ProfileApi/GetProfile?Uid=2002 200" }, Requests("/api/ProfileApi/GetProfile?Uid=2002"));
        }

        [Fact]
        public void TheOwnProfileShowsThePartyChosenHereAndTheCollection()
        {
            var own = new UserDeckDto
            {
                Uid = Uid, DeckId = 3, Name = "自分の部隊",
                UserDeckDetails = new[]
                {
                    new UserDeckDetailDto { DeckId = 3, DeckPositionId = DeckPosition.Position1, UserEquipCharacter = new UserEquipCharacterDto { Id = 900, CharacterId = 7, HitPoint = 111, AttackPower = 22, Defense = 33, CharacterMasterDto = new CharacterMasterDto { Id = 7, Name = "剣士", Rarity = 3, Cost = 6 } } }
                }
            };
            // The server answers with another party name and an empty party, so the checks below
            // show that the deck chosen here wins.
            var answer = new ProfileDto { Uid = Uid, Nickname = "テスター", MaxDeckCost = 40, UserDeck = new UserDeckDto { Name = "サーバーの部隊", UserDeckDetails = new UserDeckDetailDto[0] } };
            BeginOnQuestFriendData(Answers(("api/ProfileApi/GetProfile", answer, null)), decks: new[] { own });
            // Deck 3 is the own deck given at sign-in: one character with 111 HP and cost 6,
            // giving the 111 and 6/40 checked below.
            GlobalObject.Instance.CurrentDeckId = 3;
            var profile = Open(0);

            Assert.Equal("自分の部隊", profile.PartyName.text);
            Assert.Equal("111", profile.HpText.text);
            Assert.Equal("6/40", profile.CostText.text);
            Assert.Equal(new[] { "/api/ProfileApi/GetProfile?Uid=1001 200" }, Requests("/api/ProfileApi/GetProfile?Uid=1001"));
            // On the own profile the first two icons are hidden and the third is shown, unlike a
            // friend's profile.
            Assert.False(profile.Icons[0].activeSelf);
            Assert.False(profile.Icons[1].activeSelf);
            Assert.True(profile.Icons[2].activeSelf);
        }
    }
}
