/*
 * Runs the arena on its own server data, from the top screen through the battle's end to the
 * result screen. The constructor starts the battle host on that data. It adds navigator settings
 * for the first scene and for every scene loaded later, and Dispose unhooks them. Answer reads a
 * recorded server answer, so a test can seed a holder without a request. Panel builds hidden,
 * fading panels, and the roots are wired while inactive and only then activated. Until waits, and
 * on failure names the wait and lists the recorded exceptions.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.Arena;
using Burst.Shared.Dto.Arena;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Tests.BattleScreen;
using Burst.Tests.HomeShop;
using Burst.Tests.Start;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.MultiArena
{
    /// <summary>
    /// The arena on this part's server data: its top screen and battle start, the arena battle's
    /// result sent at its end (the battle's way out, PreBattleScene, hands it to the result scene),
    /// and the result screen.
    /// </summary>
    public class ArenaTests : BattleScreenHost
    {
        /// <summary>
        /// The MultiArena data folder, found from the start tests' data root: its parent's sibling
        /// "..\MultiArena\data".
        /// </summary>
        private static readonly string Data = Path.Combine(Path.GetDirectoryName(StartHost.DataRoot), "..", "MultiArena", "data");

        public ArenaTests()
        {
            BeginOnBattleData(Path.Combine("..", "MultiArena", "data"));
            Settings("ArenaScene");
            // The player's scene-load event is static, so the handler must be removed in Dispose,
            // before the base host ends.
            Player.SceneLoadRequested += Settings;
        }

        public override void Dispose()
        {
            Player.SceneLoadRequested -= Settings;
            base.Dispose();
        }

        /// <summary>Each scene holds its navigator settings.</summary>
        private static void Settings(string scene)
        {
            new GameObject("GlobalNavigatorSettings").AddComponent<GlobalNavigatorSettings>();
        }

        private static T Answer<T>(string path)
        {
            // Reads Data/api/<path>.json and converts its "Data" property to T.
            // "ArenaApi/ArenaResult" reads Data/api/ArenaApi/ArenaResult.json.
            return JObject.Parse(File.ReadAllText(Path.Combine(Data, "api", path + ".json")))["Data"].ToObject<T>();
        }

        private static void Until(Func<bool> done, string what)
        {
            // Allows 15, more than the other tests' waits. The failure message is the given text
            // plus each recorded exception on its own line.
            if (!Player.RunUntil(done, 15))
                throw new Xunit.Sdk.XunitException(what + string.Concat(Player.Exceptions.Select(x => Environment.NewLine + x)));
        }

        /// <summary>A panel of a scene, hidden until shown, faded by its canvas group.</summary>
        private static T Panel<T>(string name) where T : Component
        {
            var panel = new GameObject(name);
            panel.AddComponent<CanvasGroup>();
            // Deactivated before the component is added, so the panel starts hidden until its
            // manager shows it.
            panel.SetActive(false);
            return panel.AddComponent<T>();
        }

        [Fact]
        public void ArenaTopShowsTheServersRankAndStartsAnArenaBattle()
        {
            var top = Panel<UIArenaTopController>("ArenaTop");
            // Four icon prefabs for the party shown on the top screen.
            top.CharacterIconPrefabs = Enumerable.Range(0, 4).Select(i => new GameObject("icon" + i).AddComponent<CharacterIconController>().gameObject).ToArray();
            var root = new GameObject("UIArenaTopManager");
            root.SetActive(false);
            var manager = root.AddComponent<UIArenaTopManager>();
            manager.ArenaTopController = top;
            manager.ArenaRankRewardController = Panel<UIArenaRankRewardController>("RankReward");
            manager.ApiController = root.AddComponent<ArenaApiController>();
            manager.BattleApiController = root.AddComponent<ArenaBattleApiController>();
            root.SetActive(true);

            Until(() => top.gameObject.activeSelf && top.ArenaTicketText.text != "", "no arena top");
            Assert.Equal("シルバー", top.ArenaRankText.text);
            Assert.Equal("<color=#969696>★制限：</color>4まで    <color=#969696>COST制限：</color>60", top.PartyLimitText.text);
            Assert.Equal("<color=#969696>アリーナチケット：</color>3 枚", top.ArenaTicketText.text);
            // One more frame after the top screen fills, before the start button is tapped.
            Player.Step();

            top.BattleStartButton.onClick.Invoke();
            Until(() => Player.SceneLoads.Contains("PreBattleScene"), "no arena battle");
            Assert.Equal("シルバー", GlobalObject.Instance.LastSelectedAreaName);
            Assert.True(BattleDataHolder.Instance.IsArenaBattle);
            // The battle id from the server's answer, and the flag that marks the battle as an
            // arena battle.
            Assert.Equal(8080, BattleDataHolder.Instance.BattleId);
        }

        /// <summary>
        /// The arena battle's end sends its result: a win keeps the server's result for the result scene
        /// on the way out, a retire confirmed goes home.
        /// </summary>
        [Theory]
        [InlineData(false, "PreBattleScene")]
        [InlineData(true, "HomeScene")]
        public void ArenaBattleSendsItsResultAndGoesOn(bool retire, string scene)
        {
            // Seeds the battle from the recorded create-battle answer for the host's Uid.
            new GameObject("BattleData").AddComponent<BattleDataHolder>().SetData(Uid, Answer<BattleApiModel>("ArenaBattleApi/CreateBattle"));
            new GameObject("BattleResourceManager").AddComponent<BattleResourceManager>();
            var battle = new GameObject("BattleManager").AddComponent<BattleManager>();
            battle.enabled = false;
            // The arena data makes the battle manager's quest an arena quest.
            Assert.IsType<ArenaQuest>(battle.Quest);

            if (retire)
            {
                ((UIMenuRetireMotion)battle.BattleActivator.CreateInstance(BattleActivator.InstanceType.UIMenuRetireMotion, null)).OnClickRetire();
                var notice = NoticeManager.Instance.NoticeShortController;
                Until(() => notice.gameObject.activeSelf && notice.TitleText.text == "リタイア確認", "no retire confirmation");
                // One more frame with the confirmation open before OK is pressed.
                Player.Step();
                HomeShopHost.PressOk(notice);
            }
            else
            {
                // The end of the battle's last animation, the win path.
                battle.Quest.OnAnimationEnd();
            }

            Until(() => Player.SceneLoads.Contains(scene), "not gone on to " + scene);
            // Either path sends the result exactly once.
            Assert.Equal(1, Requests("/api/ArenaApi/ArenaResult").Length);
            // Only the win keeps a result holder for the result scene. The retire goes home
            // without one.
            Assert.Equal(!retire, ArenaResultDataHolder.Instance != null);
            if (!retire) Assert.Equal("rival", ArenaResultDataHolder.Instance.ArenaResult.TargetUserName);
        }

        [Fact]
        public void ArenaResultShowsTheOutcomeThenMovesThePointsIntoTheNewRank()
        {
            new GameObject("ArenaResultDataHolder").AddComponent<ArenaResultDataHolder>().SetData(Answer<ArenaResultDto>("ArenaApi/ArenaResult"));
            var root = new GameObject("ArenaResultManager");
            root.SetActive(false);
            var manager = root.AddComponent<ArenaResultManager>();
            manager.ArenaResultDamageSummary = new GameObject("DamageSummary").AddComponent<ArenaResultDamageSummaryController>();
            manager.ArenaResultDamageSummary.gameObject.AddComponent<CanvasGroup>();
            manager.ArenaResultArenaPointGauge = Panel<ArenaResultArenaPointGaugeController>("PointGauge");
            // Activated only after the damage summary (with its canvas group) and the gauge are
            // set.
            root.SetActive(true);
            // The subtitle shows the opponent's name once the result is shown.
            Until(() => manager.SubTitleText.text == "rival", "no result");
            Assert.Same(manager.Win, manager.StatusImage.sprite);
            Player.Step();

            // The damage summary's next button moves the result on to the point gauge.
            manager.ArenaResultDamageSummary.SelfNextButton.onClick.Invoke();
            var gauge = manager.ArenaResultArenaPointGauge;
            Until(() => gauge.ArenaRankText.text == "シルバー" && gauge.CurrentArenaPoinText.text == "15", "points not moved into the new rank");
            // 15 points over 100 gives a fill of 0.15, as in the gauge's own tests.
            Assert.Equal(0.15f, gauge.Gauge.fillAmount, 3);
            Assert.Equal("ランクアップボーナス", gauge.AddArenaPointTitle.text);
            // The change has counted down to zero, as the gauge's count coroutine does when its
            // target is 0.
            Assert.Equal("＋0", gauge.AddArenaPoinText.text);
        }
    }
}
