using System.Linq;
using Burst.Shared.Dto.Top;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Common
{
    public class TopSceneTests : CommonHost
    {
        /// <summary>The title plays music and sounds: a later test starts from none playing.</summary>
        public override void Dispose()
        {
            base.Dispose();
            ResetSound();
        }

        /// <summary>
        /// A returning player (credentials saved) gets the user data and the title panel; a tap on
        /// the title goes home. The title plays its music.
        /// </summary>
        [Fact]
        public void ReturningPlayerGetsTheUserDataAndTheTitleGoesHome()
        {
            ResetSound();
            Begin();
            PlayerPrefs.SetString("?0naoRGE&P&kty9z", GlobalObject.Instance.DeviceGuid);
            PlayerPrefs.SetString("Wx3-qBrOpf2SiM3I", GlobalObject.Instance.DevicePassword);
            var top = new GameObject("TopManager").AddComponent<TopManager>();

            Assert.True(Player.RunUntil(() => top.IsDownloaded, 10), "no user data");

            Assert.Contains("/api/TopApi/Get 200", Requests("/api/TopApi/Get"));
            Assert.False(GlobalObject.Instance.IsTutorial);
            Assert.True(Player.RunUntil(() => top.TopController.gameObject.activeSelf, 5), "no title panel");
            Assert.True(Player.RunUntil(() => BgmController.Source != null && BgmController.Source.clip != null && BgmController.Source.clip.name == "1", 5), "no title music");

            ((UnityEngine.EventSystems.IPointerClickHandler)top.TopController.GetComponent<UniRx.Triggers.ObservablePointerClickTrigger>())
                .OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("HomeScene"), 5), "no home");
        }

        /// <summary>A new install shows the first-time panel and asks nothing of the server yet.</summary>
        [Fact]
        public void NewInstallShowsTheFirstTimePanel()
        {
            Begin();
            PlayerPrefs.DeleteKey("?0naoRGE&P&kty9z");
            var top = new GameObject("TopManager").AddComponent<TopManager>();

            Assert.True(Player.RunUntil(() => Object.FindObjectOfType<TopFirstTimeController>() != null, 10), "no first-time panel");
            Assert.Empty(Requests("/api/TopApi/Get"));
        }
    }
}
