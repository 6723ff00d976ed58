/*
 * Drives the trade scene through TeamTradeHost, with PhotonCloud standing in for the partner. Each
 * test opens the scene with OpenTrade, which starts the host with the given gold and leader
 * character 11, builds a TradeScene root holding a UITradeManager, hides every page, and waits for
 * the room object, the lobby and the type-selection page. Tests then tap buttons, step frames with
 * Player.Step, and send the partner's events through Raise. xUnit makes a new instance for each
 * test, so Dispose runs after every test.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.TradeSceneName.PhotonVersion;
using Assets.Scripts.Core;
using Newtonsoft.Json;
using Burst.Shared.Common;
using Burst.Shared.Dto;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Trade;
using Burst.Shared.Dto.User;
using ExitGames.Client.Photon;
using Photon.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.TeamTrade
{
    /// <summary>
    /// Trade between two players over Photon: the local player recruits, a partner joins, both
    /// offer gold, and the trade completes through the server; the gold page's bounds.
    /// </summary>
    public class TradeTests : IDisposable
    {
        public void Dispose()
        {
            // End resets PhotonCloud and Player, so no room, scene load or recorded exception
            // carries over into the next test.
            TeamTradeHost.End();
        }

        /// <summary>The trade scene as it opens: only its first page shown.</summary>
        private static UITradeManager OpenTrade(int gold)
        {
            // The leader's equip id 11 is passed as LeaderEquipId, so a recruit finds a leader; a
            // test that needs a refusal sets it to 0 afterwards.
            var leader = new UserEquipCharacterDto { Id = 11, CharacterId = 101, CharacterMasterDto = new CharacterMasterDto { Id = 101 } };
            TeamTradeHost.Begin(gold, new[] { leader }, 11);
            var root = new GameObject("TradeScene");
            // The root stays inactive while the manager is added and the pages are hidden, so
            // nothing on it wakes before the pages are hidden and the icon prefab is set;
            // activating the root then starts them together.
            root.SetActive(false);
            var trade = root.AddComponent<UITradeManager>();
            // The true argument also finds pages that are already inactive.
            foreach (var page in root.GetComponentsInChildren<UITradeAbstractController>(true)) page.gameObject.SetActive(false);
            trade.UITradeRecruitController.TradeUserPrefabController.CharacterIconPrefab = TeamTradeHost.Prefab<CharacterIconController>();
            root.SetActive(true);
            // Three conditions must all hold: the room object exists, the lobby is joined, and the
            // select-type page is current.
            TeamTradeHost.Until(() => trade.TradePhotonRoom != null && PhotonNetwork.insideLobby && trade.CurrentController == trade.UITradeSelectTypeController, "trade not opened");
            return trade;
        }

        private static void Raise(PhotonPlayer partner, byte code, object content)
        {
            // Null content is sent as null; serializing it would send the text "null" instead.
            PhotonCloud.RaiseEvent(partner, code, content == null ? null : JsonConvert.SerializeObject(content));
        }

        [Fact]
        public void RecruiterAndPartnerTradeGoldAndTheServersGoldIsTaken()
        {
            // 5000 gold owned; the offer below is 3000, which leaves 2000 after the trade.
            var trade = OpenTrade(5000);
            trade.UITradeSelectTypeController.RecruitButton.onClick.Invoke();
            TeamTradeHost.Until(() => PhotonNetwork.inRoom && trade.CurrentController == trade.UITradeRecruitController, "no recruit room");

            // The partner's properties go under the RoomUserDto key as JSON, and it joins the same
            // room by its name.
            var partnerProperties = new TradePhotonPlayerProperties { Uid = 4004, Nickname = "相手", LeaderId = 104, Location = new GeoLocation(0, 0) };
            var partner = PhotonCloud.JoinRoom(PhotonNetwork.room.name, new Hashtable { { "RoomUserDto", JsonConvert.SerializeObject(partnerProperties) } });
            // TargetUid comes from the partner's properties, so it matches their Uid of 4004.
            TeamTradeHost.Until(() => trade.TargetUid == 4004, "partner not seen");
            trade.UITradeRecruitController.TradeUserPrefabController.Button.onClick.Invoke();
            TeamTradeHost.Until(() => trade.CurrentController == trade.UITradeSelectItemTypeController, "no item types");
            Player.Step(); // a page takes taps once it has started
            trade.UITradeSelectItemTypeController.GoldButton.onClick.Invoke();
            var goldPage = trade.UITradeGoldController;
            TeamTradeHost.Until(() => trade.CurrentController == goldPage, "no gold page");
            Player.Step();
            // Three taps of the 1000 button give 0 + 3 × 1000 = 3000, with one frame after each
            // tap so every tap is handled on its own.
            for (var i = 0; i < 3; i++)
            {
                goldPage.Unit1000Button.onClick.Invoke();
                Player.Step();
            }
            goldPage.ConfirmButton.onClick.Invoke();
            var confirm = trade.UITradeConfirmController;
            TeamTradeHost.Until(() => trade.CurrentController == confirm, "no confirm page");
            Player.Step();
            // The amount shows with a thousands separator and the ゴルド suffix.
            Assert.Equal("3,000 ゴルド", confirm.SelfTradeSelectItemPrefabController.GoldText.text);

            Raise(partner, 2, new TradeSelectItemDto { TradeItemType = AppCode.TradeItemType.Gold, TradeGold = new TradeGoldDto { Gold = 800 } }); // ReceiveSetTradeItem
            TeamTradeHost.Until(() => confirm.TargetTradeSelectItemPrefabController.GoldText.text == "800 ゴルド", "partner's offer not shown");
            confirm.StartButton.onClick.Invoke();
            Raise(partner, 3, null); // ApplyTradeSuccess: the partner took the application
            // Both the accept panel and IsManagedCancel must be set before the completion event is
            // sent.
            TeamTradeHost.Until(() => confirm.AcceptPanel.activeSelf && trade.IsManagedCancel, "trade not executed");
            // Event code 7 completes the trade with TradeId 55.
            Raise(partner, 7, new TradeResultDto { TradeId = 55, IsComplete = true }); // CompleteTradeSuccess

            TeamTradeHost.Until(() => trade.CurrentController == trade.UITradeResultController, "no result");
            // The local gold is 5000 − 3000 = 2000: only the player's own offer is taken, and the
            // partner's 800 is not added to it.
            Assert.Equal(2000, GlobalObject.Instance.UserInfo.Gold);
            Assert.Equal("800 ゴルド", trade.UITradeResultController.TradeSelectItemPrefabController.GoldText.text);
            // TradeItem keeps the player's own 3000, while the result page shows the partner's
            // 800.
            Assert.Equal(3000, trade.TradeItem.TradeGold.Gold);
            TeamTradeHost.Until(() => !PhotonNetwork.inRoom, "still in the room");
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A recruit refused for want of a leader leaves the player a joiner: with a leader set, a
        /// joined room's host is read and the player goes on to the next page.
        /// </summary>
        [Fact]
        public void AJoinAfterARecruitRefusedForNoLeaderReadsTheHost()
        {
            var trade = OpenTrade(5000);
            // The leader is cleared after Begin, so the recruit is refused with an error notice
            // and no room is made.
            GlobalObject.Instance.UserInfo.LeaderEquipId = 0;
            trade.UITradeSelectTypeController.RecruitButton.onClick.Invoke();
            Assert.Equal("リーダーが設定されていません。", TeamTradeHost.Notice("エラー").DetailText.text);
            Assert.False(PhotonNetwork.inRoom);

            // The leader is restored; then host 4004 creates a two-player room whose
            // TradeRoomParameter property carries it as Host.
            GlobalObject.Instance.UserInfo.LeaderEquipId = 11;
            var host = new TradePhotonPlayerProperties { Uid = 4004, Nickname = "相手", LeaderId = 104, Location = new GeoLocation(0, 0) };
            PhotonCloud.CreateRoom("4004",
                new RoomOptions { maxPlayers = 2, customRoomProperties = new Hashtable { { "TradeRoomParameter", JsonConvert.SerializeObject(new TradePhotonRoomProperties { Host = host }) } } },
                PhotonNetwork.lobby, new Hashtable { { "RoomUserDto", JsonConvert.SerializeObject(host) } });
            // The room is joined by the name "4004", the host's uid as text.
            trade.TradePhotonRoom.JoinRoom("4004");

            // The test passes once the player is in the room, the host's nickname has been read,
            // and the page has moved on from type selection.
            TeamTradeHost.Until(() => PhotonNetwork.inRoom && trade.TargetNickname == "相手" && trade.CurrentController != trade.UITradeSelectTypeController, "host not read");
        }

        /// <summary>
        /// The character page lists only what can be traded: no deck member, locked character or
        /// character of the top rarity; so do the views grouped by skill and by passive skill.
        /// </summary>
        [Theory]
        [InlineData(SortDisplay.攻撃力)]
        [InlineData(SortDisplay.スキル)]
        [InlineData(SortDisplay.パッシブスキル)]
        public void TheCharacterPageListsOnlyTradeableCharacters(SortDisplay display)
        {
            var trade = OpenTrade(5000);
            // Each id also serves as the character id, the master id and the attack power, so
            // sorting by attack power orders the list by id.
            UserEquipCharacterDto Chara(long id, int rarity, bool locked = false) => new UserEquipCharacterDto
            {
                Id = id, CharacterId = (int)id, Lock = locked, AttackPower = (int)id,
                CharacterMasterDto = new CharacterMasterDto
                {
                    Id = (int)id, Rarity = rarity, SkillMasterDto = new SkillMasterDto { Name = "技" },
                    PassiveSkillMasters = new[] { new PassiveSkillMasterDto { Name = "技" } }
                }
            };
            var global = GlobalObject.Instance;
            // 11 is tradeable, 12 is locked, 13 has rarity 5, 14 is tradeable, and 15 sits in the
            // deck below; the expected list is 11 and 14.
            global.UserEquipCharacters = new[] { Chara(11, 3), Chara(12, 3, locked: true), Chara(13, 5), Chara(14, 4), Chara(15, 2) };
            global.UserDecks = new[] { new UserDeckDto { UserDeckDetails = new[] { new UserDeckDetailDto { EquipCharacterId = 15 } } } };
            // The sort conditions are reset first; then the display under test is set on its
            // reactive property.
            global.ResetSortConditions();
            global.SortDisplayReactiveProperty.Value = display;
            var page = trade.UITradeCharacterController;
            page.CharacterScrollView.CharacterIconPrefab = TeamTradeHost.Prefab<CharacterIconController>();
            // The group prefab as an asset: a live one would run its Start and hide itself, empty.
            page.CharacterScrollView.CharacterIconGroupingPrefab = Resources.Load<GameObject>("CharacterIconGrouping");
            // The controller is added to the asset itself, so every copy made from it carries the
            // controller.
            page.CharacterScrollView.CharacterIconGroupingPrefab.AddComponent<CharacterIconGroupingPrefabController>();

            page.gameObject.SetActive(true);

            // Icons with no character set are left out, and the ids are sorted so the order of
            // drawing does not matter.
            long[] Shown() => UnityEngine.Object.FindObjectsOfType<CharacterIconController>().Where(x => x.UserEquipCharacter != null).Select(x => x.UserEquipCharacter.Id).OrderBy(x => x).ToArray();
            TeamTradeHost.Until(() => Shown().Length > 0, "no characters listed");
            // A further half second with a condition that is never true lets any late icons
            // appear, since the first non-empty list may not be the last one.
            Player.RunUntil(() => false, 0.5);
            Assert.Equal(new long[] { 11, 14 }, Shown());
        }

        /// <summary>
        /// 120 tradeable characters make three pages of 50; on page 3 the sort panel's filter to
        /// fire leaves 80 (two pages) and redraws the page as it does for trade: a full page 1
        /// shows, not an empty page 3.
        /// </summary>
        [Fact]
        public void AFilterThatShrinksTheListBelowTheShownPageShowsAFilledPage()
        {
            var trade = OpenTrade(5000);
            var global = GlobalObject.Instance;
            // 120 characters, all of rarity 3: ids 1–80 are fire and 81–120 are water, which gives
            // pages of 50, 50 and 20.
            global.UserEquipCharacters = Enumerable.Range(1, 120).Select(i => new UserEquipCharacterDto
            {
                Id = i, CharacterId = i, AttackPower = i,
                CharacterMasterDto = new CharacterMasterDto { Id = i, Rarity = 3, Element = i <= 80 ? AppCode.ElementType.火 : AppCode.ElementType.水 }
            }).ToArray();
            global.ResetSortConditions();
            var page = trade.UITradeCharacterController;
            page.CharacterScrollView.CharacterIconPrefab = TeamTradeHost.Prefab<CharacterIconController>();
            page.gameObject.SetActive(true);
            var view = page.UIScrollViewController;
            int Shown() => view.GetComponentsInChildren<CharacterIconController>().Length;
            TeamTradeHost.Until(() => Shown() == 50, "no characters listed");
            // A drag of −130 on x turns one page to the right; two drags reach page 3, which shows
            // 120 − 100 = 20.
            var right = new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(-130f, 0f) };
            for (var i = 0; i < 2; i++)
            {
                // Half a second before each drag lets the view settle after the previous page
                // turn.
                Player.RunUntil(() => false, 0.5);
                view.OnBeginDrag(right);
                view.OnDrag(right);
                view.OnEndDrag(right);
            }
            TeamTradeHost.Until(() => Shown() == 20, "no page 3");

            // The fire filter leaves 80, which makes pages of 50 and 30; page 3 is gone, so a
            // count of 50 means page 1 is shown.
            global.ElementTypeConditionReactiveProperty.Value = AppCode.ElementType.火;
            page.ResetDisplay(false);

            TeamTradeHost.Until(() => Shown() == 50, "no filled page after the filter");
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>The amount stays within the gold owned and a million.</summary>
        [Theory]
        [InlineData(250000, new[] { 100000, 100000, 100000 }, "250,000 ゴルド")]
        [InlineData(5000000, new[] { 1000000, 100 }, "1,000,000 ゴルド")]
        [InlineData(5000000, new[] { 10000, 1000, 100 }, "11,100 ゴルド")]
        public void GoldAmountStaysWithinTheOwnedGoldAndAMillion(int owned, int[] units, string shown)
        {
            var trade = OpenTrade(owned);
            var goldPage = trade.UITradeGoldController;
            goldPage.gameObject.SetActive(true);
            Player.Step();
            // The index is log10(unit) − 2, so 100 maps to 0, 1000 to 1, and so on up to 1,000,000
            // at 4.
            var buttons = new[] { goldPage.Unit100Button, goldPage.Unit1000Button, goldPage.Unit10000Button, goldPage.Unit100000Button, goldPage.Unit1000000Button };

            foreach (var unit in units)
            {
                buttons[(int)Math.Log10(unit) - 2].onClick.Invoke();
                Player.Step();
            }

            // Cases: 3 × 100,000 = 300,000 is capped at the 250,000 owned; 1,000,000 + 100 stays
            // at 1,000,000; 10,000 + 1,000 + 100 = 11,100 is within both bounds.
            Assert.Equal(shown, goldPage.AmountText.text);
        }

        [Fact]
        public void NoGoldChosenIsNotOffered()
        {
            var trade = OpenTrade(5000);
            var goldPage = trade.UITradeGoldController;
            goldPage.gameObject.SetActive(true);
            Player.Step();

            // Confirming with the amount still at 0 brings up the unselected-item notice.
            goldPage.ConfirmButton.onClick.Invoke();

            Assert.Equal("トレードに出すアイテムが" + Environment.NewLine + "何も選択されていません。", TeamTradeHost.Notice("トレード品未選択").DetailText.text);
            // Nothing is offered: the item type stays None and the gold page remains current.
            Assert.Equal(AppCode.TradeItemType.None, trade.TradeItem.TradeItemType);
            Assert.Equal(goldPage, trade.CurrentController);
        }
    }
}
