using System.Linq;
using Burst.Shared.Dto.Battle.Const;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.BattleScreen
{
    /// <summary>
    /// BattleManager on the battle the server created: the battle built from its data holder and
    /// driven, once its resources are loaded, to the first turn.
    /// </summary>
    public class BattleManagerTests : BattleScreenHost
    {
        [Fact]
        public void TheBattleIsBuiltFromTheServersBattle()
        {
            BeginOnBattleData();

            var manager = BuildBattle();

            Assert.True(manager.IsReady);
            Assert.Equal(new[] { "剣士", "弓使い" }, BattleDataHolder.Instance.Players.Select(x => x.CharacterName));
            Assert.Equal("スライム", manager.QuestMaster.BattleMasters.Single(x => x.BattleCount == 1).Enemies.Single().CharacterName);
            Assert.Same(manager.QuestMaster, BattleDataHolder.Instance.QuestMaster);
            Assert.Equal(1, manager.Turn.Count.Value);
            Assert.Equal(12, manager.Combo.MaxCount);
            Assert.Equal(2, manager.ChaseAction.TotalPerfectCount);
            Assert.Empty(manager.Players);
        }

        [Fact]
        public void OnceLoadedTheBattleBringsItsCharactersInAndStarts()
        {
            BeginOnBattleData();
            var manager = CreateBattleScene();

            Assert.True(Player.RunUntil(() => manager.IsReadyPlayers, 20), "resources not loaded");
            Assert.True(Player.RunUntil(() => manager.Players.All(x => x.CharacterMotion != null), 5), "characters not started");
            // The transition's animation ends: the players run in to their places.
            AnimationEvent(UIRootManager.Instance.TransitionController, "AnimationPassive");
            Assert.True(Player.RunUntil(() => manager.Players.All(x => x.IsBasePosition), 10), "players not in place");

            Assert.Equal(new[] { "剣士", "弓使い" }, manager.Players.Select(x => x.Character.CharacterName));
            Assert.Equal("スライム", manager.Enemies.Single().Character.CharacterName);
            Assert.Equal(BattleConstBase.BattleStatus.バトル中, manager.Battle.BattleStatus.Value);
            Assert.Equal(DeckPosition.Position1, manager.TargetDeckPosition.Value);
            Assert.True(manager.Turn.IsPlayer.Value);
        }
    }
}
