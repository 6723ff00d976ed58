/*
 * Checks the gacha result scene on a stored three-item friend point result. The scene is built
 * inactive with its repeat panels and icon prefab set, then activated. The test waits for the
 * three icons and turns them with ShowResult. It expects the new character to open the effect and
 * hold back the rest until the effect is closed.
 */
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Gacha;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// The gacha result scene: one icon a drawn item turned over in order, a new item presented on
    /// its own before the rest go on, and the repeat draw offered once all are shown.
    /// </summary>
    public class GachaResultTests : QuestFriendHost
    {
        [Fact]
        public void DrawnItemsTurnOverAndANewOneIsPresentedBeforeTheRest()
        {
            BeginOnQuestFriendData();
            // The second item is the only new one, so it is the one presented on its own.
            GachaResultData.AddObject(new GachaResultDto
            {
                GachaMaster = new GachaMasterDto { OpenId = 11, GachaType = GachaType.FriendPoint, UseNum = 200 },
                GachaType = GachaType.FriendPoint,
                GetItems = new[]
                {
                    new GachaGetItemDto { ItemName = "強化石", EquipCategory = EquipCategory.強化アイテム, EquipId = 3, Num = 1, CoverItemType = CoverItemType.通常宝箱 },
                    new GachaGetItemDto { ItemName = "剣士", EquipCategory = EquipCategory.キャラクター, EquipId = 7, Num = 1, IsNewGet = true, CoverItemType = CoverItemType.レアソウル, UserEquipCharacterId = 900 },
                    new GachaGetItemDto { ItemName = "進化石", EquipCategory = EquipCategory.進化アイテム, EquipId = 4, Num = 1, CoverItemType = CoverItemType.通常宝箱 },
                },
                UserInfo = new UserInfoDto { Uid = Uid, GachaPoint = 800 },
                GetUserEquipCharacters = new[] { new UserEquipCharacterDto { Id = 900, Uid = Uid, CharacterId = 7, CharacterMasterDto = new CharacterMasterDto { Id = 7, Name = "剣士", Rarity = 3, Cost = 5 } } }
            });

            var scene = new GameObject("GachaResultScene");
            scene.SetActive(false);
            var manager = scene.AddComponent<UIGachaResultManager>();
            // Three repeat panels, each given a Text for its point line; the friend point result
            // is expected to show the first.
            manager.RepeatPanels = new[] { new GameObject("friend"), new GameObject("diamond"), new GameObject("teambox") };
            manager.PointTexts = manager.RepeatPanels.Select(x => x.AddComponent<Text>()).ToArray();
            var icon = Resources.Load<GameObject>("Prefabs/Gacha/GachaGetIcon");
            icon.AddComponent<GachaGetItemPrefabController>();
            manager.GachaGetIconPrefab = icon;
            // Content and effect start hidden so their showing can be waited on.
            manager.Content.SetActive(false);
            manager.EffectController.gameObject.SetActive(false);
            scene.SetActive(true);

            GachaGetItemPrefabController[] icons = null;
            // The OK button stays disabled while icons are left to turn.
            Assert.True(Player.RunUntil(() => (icons = manager.GetComponentsInChildren<GachaGetItemPrefabController>(true)).Length == 3 && !manager.OkButton.interactable, 10), "no icons");
            // Three items give the sub title 3連続, and the answer's 800 points give the point line.
            Assert.Equal("3連続", manager.SubTitleText.text);
            Assert.Equal("現在のフレンドポイント：800", manager.PointTexts[0].text);
            Assert.True(manager.RepeatPanels[0].activeSelf);

            manager.ShowResult();
            // Two turns reach the new item, which opens the effect; the third icon stays closed.
            manager.ShowResult();
            Assert.True(Player.RunUntil(() => manager.EffectController.gameObject.activeSelf, 10), "no new item presented");
            Assert.Equal("剣士", manager.EffectController.ItemNameText.text);
            Assert.Equal(new[] { true, true, false }, icons.Select(x => x.IsOpened));
            Assert.False(manager.OkButton.interactable);

            // Closing the effect lets the last icon turn and only then enables OK and the repeat
            // buy button.
            manager.EffectController.CloseButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => manager.OkButton.interactable, 10), "not all shown");
            Assert.All(icons, x => Assert.True(x.IsOpened));
            // The drawn character's icon button is enabled once shown.
            Assert.True(icons[1].CharacterIconController.Button.enabled);
            Assert.True(manager.FriendGachaBuyButtonController.Button.interactable);
        }
    }
}
