using System;
using System.Linq;
using Assets.Scripts.Core.ClientCache;
using Burst.Shared.Common;
using Burst.Shared.Dto.User;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Burst.Tests.HomeShop
{
    public class PushNotificationSettingsTests : IDisposable
    {
        public void Dispose()
        {
            HomeShopHost.End();
        }

        /// <summary>A settings row as the scene's prefab holds it: an off and an on toggle, named by value.</summary>
        private static GameObject TogglePrefab()
        {
            var prefab = new GameObject("SettingsToggle");
            var group = prefab.AddComponent<ToggleGroup>();
            foreach (var value in new[] { "0", "1" })
            {
                var toggle = new GameObject(value).AddComponent<Toggle>();
                toggle.transform.SetParent(prefab.transform, false);
                toggle.group = group;
            }
            new GameObject("Name").AddComponent<Text>().transform.SetParent(prefab.transform, false);
            return prefab;
        }

        /// <summary>
        /// The rows show the server's settings; after switching the GvG row on and saving, the
        /// AP and GvG settings are kept on the device and GvG notices take effect at once.
        /// </summary>
        [Fact]
        public void SavedSettingsAreMirroredOnTheDevice()
        {
            HomeShopHost.StartSignedIn(new UserInfoDto { Uid = 9 });
            var settings = new GameObject("UIPushNotificationSettingsManager").AddComponent<UIPushNotificationSettingsManager>();
            settings.SettingsTogglePrefab = TogglePrefab();
            SettingsTogglePrefabController[] rows = null;
            Assert.True(Player.RunUntil(() => (rows = UnityEngine.Object.FindObjectsOfType<SettingsTogglePrefabController>()).Length == 3, 10), "no rows");
            HomeShopHost.Wait(0.2); // the toggles listen once their first values are set
            var gvg = rows.Single(x => x.ConfigDto.Category == AppCode.PushNotificationCategory.GvG);
            Assert.Equal("聖戦", gvg.GetComponentInChildren<Text>().text);
            var talk = rows.Single(x => x.ConfigDto.Category == AppCode.PushNotificationCategory.Talk);
            Assert.True(talk.GetComponentsInChildren<Toggle>().Single(x => x.name == "1").isOn);

            gvg.GetComponentsInChildren<Toggle>().Single(x => x.name == "1").isOn = true;
            Assert.True(gvg.ConfigDto.NotificationEnabled);
            settings.Button.onClick.Invoke();

            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 10), "no notice");
            Assert.Equal("設定完了", notice.TitleText.text);
            Assert.Equal(0, PlayerPrefs.GetInt(PlayerPrefsKey.ApFullRecoveryNotificationEnable, -1));
            Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKey.GvGNotificationEnabled, -1));
            Assert.True(GlobalObject.Instance.IsGvGNotificationEnabled);
            Assert.Empty(Player.Exceptions);
        }
    }
}
