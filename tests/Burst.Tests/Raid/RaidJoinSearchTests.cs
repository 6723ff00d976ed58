/*
 * Tests the raid join search panel and the raid Photon lobby, without server data. The panel is
 * built by hand with toggles named by their values. One test reads the recruit parameter and
 * summary text for a chosen country, two difficulties and a scope. Another checks that switching
 * off the only ticked difficulty brings Easy back. The lobby test checks the joined lobby's name
 * and the disconnect when the lobby is destroyed.
 */
using System;
using Photon.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Burst.Tests.Raid
{
    /// <summary>
    /// Joining a raid: the search panel builds the recruit search from the chosen country, the
    /// ticked difficulties and the scope, and the raid Photon lobby joins the raid lobby.
    /// </summary>
    public class RaidJoinSearchTests : IDisposable
    {
        /// <summary>
        /// Resets the player and the Photon cloud before and after each test, so no frames, objects
        /// or connection carry over between tests.
        /// </summary>
        public RaidJoinSearchTests()
        {
            Player.Reset();
            PhotonCloud.Reset();
        }

        public void Dispose()
        {
            PhotonCloud.Reset();
            Player.Reset();
        }

        /// <summary>The panel as the join screen holds it: toggles named by their values (countries 1..6, areas 1..4, scopes 0 and 1).</summary>
        private static UIRaidJoinSearchController CreateSearch()
        {
            var panel = new GameObject("Search");
            // The panel stays inactive while its toggles are named and added, and is switched on
            // once they are all in place.
            panel.SetActive(false);
            var search = panel.AddComponent<UIRaidJoinSearchController>();
            // The difficulty toggles are named 1 to 4; the ticked ones come back as the
            // parameter's AreaIds, so Normal and VeryHard give { 2, 4 }.
            search.EasyToggle.name = "1";
            search.NormalToggle.name = "2";
            search.HardToggle.name = "3";
            search.VeryHardToggle.name = "4";
            for (var i = 1; i <= 6; i++) AddToggle(search.CountryElementGroup, i);
            AddToggle(search.ScopeGroup, 0);
            AddToggle(search.ScopeGroup, 1);
            panel.SetActive(true);
            return search;
        }

        private static void AddToggle(ToggleGroup group, int value)
        {
            // Each toggle is named by its value and placed under the group's transform without
            // keeping its world position; Child later finds it by that name.
            var toggle = new GameObject(value.ToString()).AddComponent<Toggle>();
            toggle.transform.SetParent(group.transform, false);
        }

        private static Toggle Child(ToggleGroup group, int value)
        {
            return group.transform.Find(value.ToString()).GetComponent<Toggle>();
        }

        [Fact]
        public void SearchCarriesTheChosenCountryDifficultiesAndScopeAndTheSummaryNamesThem()
        {
            var search = CreateSearch();
            Child(search.CountryElementGroup, 5).isOn = true;
            Child(search.ScopeGroup, 1).isOn = true;
            search.NormalToggle.isOn = true;
            search.VeryHardToggle.isOn = true;
            // OnValueChanged is called by hand after the toggles are set, and it refreshes the
            // summary text from them.
            search.OnValueChanged();

            // The parameter is built before the execute button runs, and pressing that button
            // deactivates the panel.
            var parameter = search.CreateRecruitParameter();
            search.ExecuteButton.onClick.Invoke();

            Assert.Equal(5, parameter.CountryElementId);
            Assert.Equal(new[] { 2, 4 }, parameter.AreaIds);
            Assert.Equal(1, parameter.SharedType);
            // The summary shows the chosen country and scope in white, and marks the ticked
            // difficulties (N and V) in yellow.
            Assert.Equal("絞込み：<color=white>火</color> E/<color=yellow>N</color>/H/<color=yellow>V</color> <color=white>仲間のみ</color>", search.ResearchText.text);
            Assert.False(search.gameObject.activeSelf);
        }

        [Fact]
        public void TheLastDifficultyCannotBeSwitchedOffSoEasyComesBack()
        {
            var search = CreateSearch();
            search.HardToggle.isOn = true;
            search.OnValueChanged();
            // Clearing Hard leaves no difficulty ticked, so the panel turns Easy back on; AreaIds
            // becomes { 1 } and, with no country ticked, CountryElementId is 0.
            search.HardToggle.isOn = false;
            search.OnValueChanged();

            Assert.True(search.EasyToggle.isOn);
            Assert.Equal(new[] { 1 }, search.CreateRecruitParameter().AreaIds);
            Assert.Equal(0, search.CreateRecruitParameter().CountryElementId);
        }

        [Fact]
        public void LobbyJoinsTheRaidLobbyAndDestroyingItDisconnects()
        {
            // Adding the lobby component alone connects and joins the lobby named RaidBattle.
            var lobby = new GameObject("PhotonLobby").AddComponent<RaidBattlePhotonLobby>();

            Assert.True(Player.RunUntil(() => PhotonNetwork.insideLobby, 5), "no lobby");
            Assert.Equal("RaidBattle", PhotonNetwork.lobby.name);

            UnityEngine.Object.Destroy(lobby.gameObject);
            // Destroying the lobby's object ends the connection within five seconds.
            Assert.True(Player.RunUntil(() => !PhotonNetwork.connected, 5), "still connected");
            Assert.Empty(Player.Exceptions);
        }
    }
}
