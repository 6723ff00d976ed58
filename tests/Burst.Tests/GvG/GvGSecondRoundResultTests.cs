using System.IO;
using System.Linq;
using Burst.Shared.Dto.GvG;
using Burst.Tests.TeamTrade;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.GvG
{
    /// <summary>
    /// The finals' result screen (GvGSecondRoundResultScene) on the result that the battle left in
    /// its holder: the server's answer of data-battle (the team at 1500 after gaining 285 and the
    /// all-dead bonus of 120, the other team at 900 after losing that bonus).
    /// </summary>
    public class GvGSecondRoundResultTests : GvGHost
    {
        public override void Dispose()
        {
            base.Dispose();
            ResetSound();
        }

        /// <summary>
        /// The header counts both teams from their points before the battle (1095 and 1020) to the
        /// totals, the result counts the gain and the bonus, a bar a side shows its damage; the close
        /// button drops the result and goes back to the finals.
        /// </summary>
        [Fact]
        public void TheResultCountsTheTeamsPointsFromBeforeTheBattleAndGoesBackToTheFinals()
        {
            BeginOnGvGData();
            var answer = JObject.Parse(File.ReadAllText(Path.Combine(DataRoot, "..", "data-battle", "api", "GvGSecondRoundBattleApi", "Result.json")));
            new GameObject("GvGSecondRoundResultDataHolder").AddComponent<GvGSecondRoundResultDataHolder>().SetData(answer["Data"].ToObject<GvGSecondRoundBattleResultDto>());
            var manager = new GameObject("UIGvGSecondRoundResultManager").AddComponent<UIGvGSecondRoundResultManager>();
            var result = manager.ResultController;
            // The scene holds the close button off until the animations end.
            result.SelfButton.interactable = false;
            result.DamageSummaryPrefab = TeamTradeHost.Prefab<QuestResultDamageSummaryPrefabController>(x => x.CharacterIconPrefab = TeamTradeHost.Prefab<CharacterIconController>());

            Assert.True(Player.RunUntil(() => result.SelfButton.interactable, 20), "not ended" + string.Concat(Player.Exceptions.Select(x => "\n" + x)));
            var header = manager.HeaderPanel.GetComponentInChildren<GvGSecondRoundHeaderPrefabController>();
            Assert.Equal(new[] { "水の団", "1500pt", "27%", "炎の団", "900pt", "-13%" },
                new[] { header.PlayerTeamName, header.PlayerHolyPoint, header.PlayerPercentage, header.EnemyTeamName, header.EnemyHolyPoint, header.EnemyPercentage }.Select(x => x.text));
            Assert.Equal(new[] { "+285", "0", "+120", "-120" },
                new[] { result.PlayerHolyPoint, result.EnemyHolyPoint, result.PlayerBonusPoint, result.EnemyBonusPoint }.Select(x => x.text));
            // One bar a side, both against the greater damage (285).
            var bars = new[] { result.ParentPlayerObject, result.ParentEnemyObject }.Select(x => x.GetComponentsInChildren<QuestResultDamageSummaryPrefabController>().Single()).ToArray();
            Assert.Equal(new[] { "285", "0" }, bars.Select(x => x.DamageText.text));
            Assert.All(bars, x => Assert.Equal(285, x.DamageSlider.maxValue));

            result.SelfButton.onClick.Invoke();
            Assert.True(Player.RunUntil(() => Application.loadedLevelName == "GvGSecondRoundScene", 5), "no finals");
            Assert.False(GvGSecondRoundResultDataHolder.Instance);
            Assert.Empty(Player.Exceptions);
        }
    }
}
