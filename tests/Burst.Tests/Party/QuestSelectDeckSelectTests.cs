/*
 * Checks that each search button of the deck choice joins a recruitment its own way. A player with
 * one deck is logged in, the quest screen is built with its deck panel and input popup hidden, and
 * time is let run. Choosing the multi join mode must then show the deck panel with its recruit
 * buttons, and one button is clicked. The test reads back the join type, the chosen deck and
 * whether the pass code popup opened.
 */
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Party
{
    /// <summary>The deck choice of the quest screen, where joining a recruitment searches near or by pass code.</summary>
    public class QuestSelectDeckSelectTests
    {
        /// <summary>
        /// The near search expects no pass code popup and the room search expects one; both expect
        /// deck 1, the only deck logged in.
        /// </summary>
        [Theory]
        [InlineData(true, QuestSelectManager.MultiJoinType.近くの募集, false)]
        [InlineData(false, QuestSelectManager.MultiJoinType.ルーム検索, true)]
        public void EachSearchButtonJoinsItsOwnWay(bool near, QuestSelectManager.MultiJoinType joinType, bool asksPassCode)
        {
            using (var host = new PartyHost())
            {
                var member = PartyData.Character(11, 101);
                PartyData.Login(new[] { member }, new[] { PartyData.Deck(1, "一番隊", member) }, member.Id);
                var manager = new GameObject("QuestSelectManager").AddComponent<QuestSelectManager>();
                var deckSelect = manager.QuestSelectDeckSelect;
                // Panels and popups of the scene, shown when chosen.
                deckSelect.gameObject.SetActive(false);
                manager.InputPopupController.gameObject.SetActive(false);
                PartyHost.Wait(() => manager.GlobalObject != null, "no quest screen");
                Player.RunUntil(() => false, 1.5);   // the scene finishes showing

                manager.OnSelectQuestMode(QuestMode.マルチ参加);
                PartyHost.Wait(() => deckSelect.gameObject.activeSelf && deckSelect.RecruitButtonPanel.activeSelf, "no deck choice");
                Player.Step();
                (near ? deckSelect.NearSearchButton : deckSelect.PassCodeSearchButton).onClick.Invoke();

                Assert.Equal(joinType, manager.SelectedMultiJoinType);
                Assert.Equal(1, manager.SelectedDeckId);
                Assert.Equal(asksPassCode, manager.InputPopupController.gameObject.activeSelf);
            }
        }
    }
}
