/*
 * Exercises the fusion screen. OpenFusion logs in four characters, sets a Normal level table,
 * creates the icon manager in fusion mode and waits for all four icons. Tests then tap a base, fix
 * it with the base select button and tap materials. Fusion takes two presses of the execute
 * button, the first opening the confirmation, with a pause between them. The checks cover the
 * experience and gold shown, the server's result, the refusal of unusable materials and the back
 * button's reset.
 */
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Party
{
    public class PartyFusionTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so these objects are fresh each time and a fusion
        /// that changes _base leaves the other tests unaffected. _fire shares the base's element
        /// and _water does not; _member is the only deck member and the leader.
        /// </summary>
        private readonly UserEquipCharacterDto _base = PartyData.Character(11, 101, element: ElementType.火);
        private readonly UserEquipCharacterDto _fire = PartyData.Character(12, 102, element: ElementType.火);
        private readonly UserEquipCharacterDto _water = PartyData.Character(13, 103, element: ElementType.水);
        private readonly UserEquipCharacterDto _member = PartyData.Character(14, 104);

        private UIPartyFusionManager OpenFusion(int gold)
        {
            // The gold argument is the starting gold, against which the fusion's cost is later
            // checked.
            PartyData.Login(new[] { _base, _fire, _water, _member }, new[] { PartyData.Deck(1, "一番隊", _member) }, _member.Id, gold);
            // Normal characters: 10 experience per level.
            GlobalObject.Instance.LevelMasters = new Dictionary<Rarity, LevelMasterDto[]>
            {
                { Rarity.Normal, Enumerable.Range(1, 15).Select(level => new LevelMasterDto { Level = level, Exp = (level - 1) * 10 }).ToArray() }
            };
            new GameObject("CharacterIconManager").AddComponent<CharacterIconManager>().SceneType = CharacterIconManager.Scene.PartyFusion;
            var manager = new GameObject("UIPartyFusionManager").AddComponent<UIPartyFusionManager>();
            PartyHost.FillFusionConfirm(manager.FusionAnimationController);
            // All four owned characters appear, deck member included; unusable ones are refused on
            // tapping, not hidden.
            PartyHost.Wait(() => Icons(manager).Length == 4, "no character list");
            return manager;
        }

        private static CharacterIconController[] Icons(UIPartyFusionManager manager)
        {
            return manager.UIScrollViewController.GetComponentsInChildren<CharacterIconController>();
        }

        private static void Tap(UIPartyFusionManager manager, UserEquipCharacterDto character)
        {
            Icons(manager).Single(x => x.UserEquipCharacter == character).Button.onClick.Invoke();
        }

        [Fact]
        public void FusingTwoMaterialsRaisesTheBaseAndTakesTheMaterialsAndGold()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenFusion(5000);
                var iconManager = CharacterIconManager.Instance;

                Tap(manager, _base);
                manager.BaseCharacterSelectButton.onClick.Invoke();
                Assert.True(iconManager.IsFixedBaseCharacter.Value);
                Tap(manager, _fire);
                Tap(manager, _water);

                // Experience 10 from each: the same element gives half again, 15 + 10.
                Assert.Equal("25", manager.InformationGetExp.text);
                // The expected cost comes from CharacterStatusManager.CalcFusionGold on the base
                // and both materials, so the display is compared with that routine's result rather
                // than a fixed number.
                var gold = CharacterStatusManager.CalcFusionGold(_base, new[] { _fire, _water });
                Assert.Equal(gold.ToString(), manager.InformationUseGold.text);
                // Two materials chosen against the limit of five shown, with the count wrapped in
                // a yellow color tag.
                Assert.Equal("<color=yellow>2</color>/5", manager.InformationSelectCount.text);

                manager.InformationExecuteButton.onClick.Invoke();   // the confirmation
                Player.RunUntil(() => false, 2.1);                    // the button takes one tap per 2 s
                manager.InformationExecuteButton.onClick.Invoke();   // the fusion

                // Waiting on the gold proves the server's answer has been applied before the
                // character values are read.
                PartyHost.Wait(() => GlobalObject.Instance.UserInfo.Gold == 5000 - gold, "gold not taken");
                // At ten experience per level, 25 lies between level 3's 20 and level 4's 30, so
                // the base ends at level 3; the base object itself is updated.
                Assert.Equal((3, 25, 2), (_base.Level, _base.Exp, _base.PlusLuck));
                // Both materials, 12 and 13, are removed from the roster.
                Assert.Equal(new long[] { 11, 14 }, GlobalObject.Instance.UserEquipCharacters.Select(x => x.Id).OrderBy(x => x));
                Assert.Single(host.Requested("/api/PartyApi/Fusion"));
                // After the fusion the base is no longer fixed, so a new selection can start.
                Assert.False(iconManager.IsFixedBaseCharacter.Value);
                Assert.Empty(Player.Exceptions);
            }
        }

        [Theory]
        [InlineData(14, "パーティに編成中です。")]
        [InlineData(11, "選択中のキャラクターです。")]
        public void DeckMembersAndTheBaseItselfAreNoMaterial(long id, string message)
        {
            using (var host = new PartyHost())
            {
                var manager = OpenFusion(5000);

                Tap(manager, _base);
                manager.BaseCharacterSelectButton.onClick.Invoke();
                // The theory passes only an id, so the character is looked up in the logged-in
                // roster.
                Tap(manager, GlobalObject.Instance.UserEquipCharacters.Single(x => x.Id == id));

                var notice = NoticeManager.Instance.NoticeShortController;
                // The notice detail stays empty until a refusal writes into it.
                PartyHost.Wait(() => notice.DetailText.text != "", "no notice");
                Assert.Equal(message, notice.DetailText.text);
                // A refused tap adds nothing to the selection.
                Assert.Empty(CharacterIconManager.Instance.SelectedCharacters);
            }
        }

        [Fact]
        public void GoingBackLetsTheMaterialsGoAndKeepsTheBase()
        {
            using (var host = new PartyHost())
            {
                var manager = OpenFusion(5000);

                Tap(manager, _base);
                manager.BaseCharacterSelectButton.onClick.Invoke();
                Tap(manager, _fire);
                // Going back before executing unfixes the base but keeps it chosen, drops the
                // materials and sends no fusion request.
                manager.InformationBackButton.onClick.Invoke();

                Assert.False(CharacterIconManager.Instance.IsFixedBaseCharacter.Value);
                Assert.Same(_base, CharacterIconManager.Instance.BaseCharacter.Value);
                Assert.Empty(CharacterIconManager.Instance.SelectedCharacters);
                Assert.Empty(host.Requested("/api/PartyApi/Fusion"));
            }
        }
    }
}
