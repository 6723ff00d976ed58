using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Configuration;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Start
{
    public class StartTests : IDisposable
    {
        private readonly ConcurrentQueue<string> _requests = new ConcurrentQueue<string>();
        private readonly Action<string, string, int> _record;

        public StartTests()
        {
            _record = (method, path, status) => _requests.Enqueue($"{method} {path} {status}");
            StartHost.Server.Requested += _record;
        }

        public void Dispose()
        {
            StartHost.Server.Requested -= _record;
            Player.Reset();
        }

        [Fact]
        public void StartTakesTheServersSettingsAndAsksForTopScene()
        {
            StartHost.Begin(StartHost.DataRoot);
            StartHost.CreateStartupScene();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("TopScene"), 20), "no load of TopScene");

            var settings = GlobalObject.Instance.SettingsItem;
            Assert.Equal(17, settings.TradeCanRank);
            Assert.Equal("start-test", settings.AppStoreId);
            Assert.False(settings.IsOpenGacha);
            Assert.Equal(new[] { "GET /api/StartupApi/Get 200", "GET /assetbundles/Android/Android 200" }, _requests.ToArray());
            Assert.NotNull(AssetBundleManager.AssetBundleManifestObject);
            Assert.Matches("^[0-9a-f]{32}$", GlobalObject.Instance.DeviceGuid);
            Assert.NotEqual(GlobalObject.Instance.DeviceGuid, GlobalObject.Instance.DevicePassword);
            Assert.Equal(new[] { "TopScene" }, Player.SceneLoads);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>Off Android and iOS, as in the editor, the settings request goes to the Android URL.</summary>
        [Fact]
        public void InTheEditorTheStartTakesTheServersSettings()
        {
            Player.Platform = UnityEngine.RuntimePlatform.WindowsEditor;
            try
            {
                StartHost.Begin(StartHost.DataRoot);
                StartHost.CreateStartupScene();

                Assert.True(Player.RunUntil(() => GlobalObject.Instance.SettingsItem != null, 10), "no settings");
                Assert.Equal(17, GlobalObject.Instance.SettingsItem.TradeCanRank);
                Assert.Contains("GET /api/StartupApi/Get 200", _requests);
            }
            finally
            {
                Player.Platform = UnityEngine.RuntimePlatform.Android;
            }
        }

        /// <summary>
        /// A settings request without an answer goes to ApiUtil.OnFail, whose notice offers a
        /// retry; the retry, once the server answers, carries the start on to TopScene.
        /// </summary>
        [Theory]
        [InlineData(false, "エラーが発生しました")]
        [InlineData(true, "タイムアウトしました")]
        public void UnansweredSettingsRequestOffersARetryThatFinishesTheStart(bool silentServer, string title)
        {
            var empty = Directory.CreateTempSubdirectory("burst-start-empty").FullName;
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                StartHost.Begin(silentServer ? StartHost.DataRoot : empty);
                if (silentServer)
                {
                    // Takes the connection and never answers: the 5 s timeout ends the request.
                    ClientSettings.Instance.AndroidApiUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
                    Player.ClockRate = 10;
                }
                StartHost.CreateStartupScene();

                var notice = NoticeManager.Instance.NoticeShortController;
                Assert.True(Player.RunUntil(() => NoticeManager.Instance.IsActive && notice.gameObject.activeSelf, 20), "no notice");
                Assert.Equal(title, notice.TitleText.text);
                Assert.Equal("リトライ", notice.OKButtonText.text);
                Assert.Null(GlobalObject.Instance.SettingsItem);
                Assert.Empty(Player.SceneLoads);

                StartHost.Serve(StartHost.DataRoot);
                notice.OkButton.onClick.Invoke();
                notice.OnHideEnd(); // the end of the hide animation, which calls back into the dialog

                Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("TopScene"), 20), "no load of TopScene after the retry");
                Assert.Equal(17, GlobalObject.Instance.SettingsItem.TradeCanRank);
                Assert.False(NoticeManager.Instance.IsActive);
                Assert.Equal(silentServer ? 1 : 2, _requests.Count(r => r.StartsWith("GET /api/StartupApi/Get")));
            }
            finally
            {
                silent.Stop();
                Directory.Delete(empty, true);
            }
        }

        /// <summary>
        /// A manifest the server lacks, after its retries, offers a retry and holds the start;
        /// TopScene comes only once the retried manifest has loaded.
        /// </summary>
        [Fact]
        public void MissingManifestHoldsTheStartUntilARetryLoadsIt()
        {
            var noBundles = Directory.CreateTempSubdirectory("burst-start-nobundles").FullName;
            try
            {
                Directory.CreateDirectory(Path.Combine(noBundles, "api", "StartupApi"));
                File.Copy(Path.Combine(StartHost.DataRoot, "api", "StartupApi", "Get.json"), Path.Combine(noBundles, "api", "StartupApi", "Get.json"));
                StartHost.Begin(noBundles);
                Player.ClockRate = 10;
                StartHost.CreateStartupScene();

                var notice = NoticeManager.Instance.NoticeShortController;
                Assert.True(Player.RunUntil(() => NoticeManager.Instance.IsActive && notice.gameObject.activeSelf, 20), "no notice");
                Player.RunUntil(() => Player.SceneLoads.Any(), 1);
                Assert.Empty(Player.SceneLoads);

                StartHost.Serve(StartHost.DataRoot);
                notice.OkButton.onClick.Invoke();
                notice.OnHideEnd();

                Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("TopScene"), 20), "no load of TopScene after the retry");
                Assert.NotNull(AssetBundleManager.AssetBundleManifestObject);
            }
            finally
            {
                Directory.Delete(noBundles, true);
            }
        }
    }
}
