/*
 * Drives the auto-sell settings screen on a PartyHost. It builds the row prefab the manager
 * instantiates, then waits for one row per flag, each showing the saved state. It turns one row on
 * through its toggle and presses the save button. It finishes by checking the completion notice
 * and that Get and Update were each requested once.
 */
using System.Linq;
using Burst.Shared.Common;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Burst.Tests.Party
{
    public class AutoSellSettingsTests
    {
        /// <summary>A settings row as the scene's prefab has it: the name and an on and an off toggle.</summary>
        private static GameObject TogglePrefab()
        {
            var prefab = new GameObject("AutoSellSettingsToggle");
            prefab.AddComponent<ToggleGroup>();
            prefab.AddComponent<Text>();
            // The children are named by the value each toggle stands for, on as "1" and off as
            // "0". The test later finds the on toggle by the name "1".
            foreach (var value in new[] { "1", "0" })
            {
                var toggle = new GameObject(value);
                toggle.transform.SetParent(prefab.transform, false);
                toggle.AddComponent<Toggle>();
            }
            return PartyHost.Shelve(prefab);
        }

        [Fact]
        public void TheScreenShowsTheSavedFlagsAndSavesAChangedOne()
        {
            using (var host = new PartyHost())
            {
                var manager = new GameObject("UIAutoSellSettingsManager").AddComponent<UIAutoSellSettingsManager>();
                manager.SettingsTogglePrefab = TogglePrefab();

                AutoSellSettingsTogglePrefabController[] rows = null;
                // rows is assigned inside the condition, so the array from the poll that met the
                // count is the one the asserts read.
                PartyHost.Wait(() => (rows = manager.UIScrollViewController.GetComponentsInChildren<AutoSellSettingsTogglePrefabController>()).Length == 4, "no rows");
                // Flags 5 = ★1 and ★3: each row shows whether its flag is set.
                Assert.Equal(new[] { AppCode.AutoSellFlags.星1キャラ, AppCode.AutoSellFlags.星2キャラ, AppCode.AutoSellFlags.星3キャラ, AppCode.AutoSellFlags.金ブタ }, rows.Select(x => x.AutoSellFlag));
                Assert.Equal(new[] { true, false, true, false }, rows.Select(x => x.IsEnabled));
                Assert.Equal("★２キャラ", rows[1].GetComponent<Text>().text);

                // The row's toggles answer once they are set up, a frame after the row starts.
                var on = rows[1].GetComponentsInChildren<Toggle>().First(x => x.name == "1");
                // The condition ends in "&& false", so it never holds; this simply runs the player
                // for 0.3 seconds.
                Player.RunUntil(() => on.isOn == false && false, 0.3);
                on.isOn = true;
                // Setting isOn directly is enough for the row's IsEnabled to follow, with no
                // button press.
                Assert.True(rows[1].IsEnabled);

                manager.Button.onClick.Invoke();
                var notice = NoticeManager.Instance.NoticeShortController;
                PartyHost.Wait(() => NoticeManager.Instance.IsActive && notice.gameObject.activeSelf, "no notice");
                Assert.Equal("設定完了", notice.TitleText.text);
                // Each Requested entry pairs the path with its status, so one entry each means one
                // load and one save, both answered with 200.
                Assert.Equal(new[] { "/api/AutoSellApi/Get 200" }, host.Requested("/api/AutoSellApi/Get"));
                Assert.Equal(new[] { "/api/AutoSellApi/Update 200" }, host.Requested("/api/AutoSellApi/Update"));
                Assert.Empty(Player.Exceptions);
            }
        }
    }
}
