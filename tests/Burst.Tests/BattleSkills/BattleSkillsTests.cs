using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.PassiveSkills;
using Assets.Scripts.Core.Battle.BattleCore.Skills;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.AreaEffect;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.CountDown;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.EnemyLink;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Barrier;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Invisible;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Marking;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.PhaseChange;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Seal;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.Sphere;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Tests.BattleCore;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;
using static Burst.Shared.Dto.Battle.Const.BattleConstBase;

namespace Burst.Tests.BattleSkills
{
    /// <summary>
    /// Skills, passive skills, aura and stage gimmicks in the battles of data/&lt;scenario&gt;: one
    /// player (attack 2000, three one-hit motions) against enemies of 1000 HP and defense 500,
    /// whose shield halves every hit: 190 / 2 = 95 a hit.
    /// </summary>
    public class BattleSkillsTests : BattleCoreHost
    {
        private static readonly string Scenarios = Path.Combine(Here(), "data");

        /// <summary>The battle of data/&lt;scenario&gt; up to the player's first turn.</summary>
        private static BattleManager OpenAtPlayerTurn(string scenario, Action setUp = null)
        {
            Open(Path.Combine(Scenarios, scenario));
            setUp?.Invoke();
            // The damage number's prefab holds its five sprites (advantage, normal, disadvantage,
            // critical, miss), as the scene's prefab does.
            DamagePointSpawner.Instance.DamagePointEachPrefab.AddComponent<DamagePointEachController>().DamageSprites =
                Enumerable.Range(0, 5).Select(i => new Sprite()).ToArray();
            RunUntilPlayerTurn();
            return Manager;
        }

        /// <summary>
        /// The player's skill (abnormal state, detail 毒|麻痺, on an enemy, 2 turns) cast at the
        /// enemy as its command does: once its effects have played, the enemy is poisoned and
        /// paralysed for 3 turns (2 and the one turn more these two states get), and the skill
        /// waits its cast turn of 3 again.
        /// </summary>
        [Fact]
        public void AnAbnormalStateSkillPoisonsAndParalysesTheEnemy()
        {
            var battle = OpenAtPlayerTurn("skill");
            new GameObject("Effects").AddComponent<Effects>();
            var player = battle.Players.Single();
            var enemy = battle.Enemies.Single();
            Assert.True(player.Skill.CanExecute);
            Assert.Same(enemy, player.Skill.GetOptimumTarget());

            player.Skill.ExecuteMotion(new[] { enemy }, true);

            Assert.True(Player.RunUntil(() => !player.Skill.IsExecuting.Value, 20), "the skill did not end");
            Assert.Equal(3, enemy.Character.GetAbnormalState(CharacterAbnormalState.毒).Value.EffectTurn);
            Assert.Equal(3, enemy.Character.GetAbnormalState(CharacterAbnormalState.麻痺).Value.EffectTurn);
            Assert.Equal(3, player.Skill.CastTurn.Value);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// An abnormal-state skill on the enemy side afflicts any living opponent; on the ally side
        /// it cures, so it takes only an ally that has the state, and casting it cures the state.
        /// </summary>
        [Theory]
        [InlineData(TargetType.Enemy, false, false, true)]
        [InlineData(TargetType.Ally, false, false, false)]
        [InlineData(TargetType.Ally, true, true, false)]
        public void AnAbnormalStateSkillTakesOpponentsToAfflictAndAfflictedAlliesToCure(TargetType targetType, bool isPlayerPoisoned, bool canTargetPlayer, bool canTargetEnemy)
        {
            var battle = OpenAtPlayerTurn("skill");
            var player = battle.Players.Single();
            var enemy = battle.Enemies.Single();
            if (isPlayerPoisoned) player.Character.AddAbnormalState(CharacterAbnormalState.毒, PlayerType.Enemy, 3, 10, 0, 0);
            var master = new BattleSkillMasterDto { Category = SkillCategory.状態異常, DetailCategory = (int)CharacterAbnormalState.毒, TargetType = targetType, EffectTurn = 2 };
            var skill = SkillEffectFactory.CreateInstance(master, player);

            Assert.Equal(canTargetPlayer, skill.CanTarget(player));
            Assert.Equal(canTargetEnemy, skill.CanTarget(enemy));

            var target = canTargetPlayer ? player : enemy;
            skill.Fire(new[] { target }, true).Single().SkillExecuteActions.ForEach(x => x());
            Assert.Equal(targetType == TargetType.Enemy, target.Character.HasAbnormalState(CharacterAbnormalState.毒));
        }

        /// <summary>Each skill category is played by its own effect.</summary>
        [Theory]
        [InlineData(SkillCategory.蘇生, "SkillEffectRevive")]
        [InlineData(SkillCategory.状態異常, "SkillEffectAbnormalState")]
        [InlineData(SkillCategory.Burstキャストターン, "SkillEffectBurstCastTurn")]
        [InlineData(SkillCategory.Skillキャストターン, "SkillEffectSkillCastTurn")]
        [InlineData(SkillCategory.BurstGauge, "SkillEffectBurstGauge")]
        [InlineData(SkillCategory.属性攻撃, "SkillEffectElementAttack")]
        [InlineData(SkillCategory.ブレイク回復, "SkillEffectHealShieldBreak")]
        [InlineData(SkillCategory.即死, "SkillEffectDead")]
        [InlineData(SkillCategory.強力攻撃, "SkillEffectPowerfulAttack")]
        [InlineData(SkillCategory.諸刃バフ, "SkillEffectDoubleEdgedSwordBuff")]
        [InlineData(SkillCategory.死亡攻撃, "SkillEffectDeadAttack")]
        [InlineData(SkillCategory.犠牲, "SkillEffectSacrifice")]
        public void EachSkillCategoryHasItsEffect(SkillCategory category, string effect)
        {
            var battle = OpenAtPlayerTurn("skill");
            var master = new BattleSkillMasterDto { Category = category, TargetType = TargetType.Enemy };

            Assert.Equal(effect, SkillEffectFactory.CreateInstance(master, battle.Players.Single()).GetType().Name);
        }

        /// <summary>
        /// The player's passive skill (anti abnormal state, detail 毒) is given it when the battle
        /// builds it: poison no longer takes, paralysis still does, and area effects, whose poison
        /// it resists, leave it alone.
        /// </summary>
        [Fact]
        public void AnAntiPoisonPassiveKeepsPoisonAndAreaEffectsOff()
        {
            var battle = OpenAtPlayerTurn("passive");
            var player = battle.Players.Single();
            Assert.IsType<PassiveSkillAntiAbnormalState>(player.Character.PassiveSkill);

            player.Character.AddAbnormalState(CharacterAbnormalState.毒, PlayerType.Enemy, 4, 10, 0, 0);
            player.Character.AddAbnormalState(CharacterAbnormalState.麻痺, PlayerType.Enemy, 2, 0, 0, 0);

            Assert.False(player.Character.HasAbnormalState(CharacterAbnormalState.毒));
            Assert.True(player.Character.HasAbnormalState(CharacterAbnormalState.麻痺));
            Assert.True(player.Character.PassiveSkill.ShouldInvalidStageGimmick(new StageGimmickMasterDto { GimmickCategory = StageGimmickCategory.エリアエフェクト }));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A passive poisoning on critical hits (always won) given the player: its three hits, none
        /// critical, land as without it and poison no one (each hit threw: no skill was won, so
        /// the result's list of won skills was null).
        /// </summary>
        [Fact]
        public void ACriticalHitPassiveLeavesOrdinaryHitsAlone()
        {
            var battle = OpenAtPlayerTurn("skill");
            var player = battle.Players.Single();
            var enemy = battle.Enemies.Single();
            player.Character.PassiveSkill = PassiveSkillFactory.CreateInstance(
                new PassiveSkillMasterDto { Category = PassiveSkillType.クリティカル状態異常付与, DetailCategory = (long)CharacterAbnormalState.毒, EffectValue1 = 100 }, null, player);

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => !battle.Turn.IsPlayer.Value, 40), "the player's turn did not end");
            Assert.Equal(1000 - 3 * 95, enemy.Character.HitPoint);
            Assert.False(enemy.Character.HasAbnormalState(CharacterAbnormalState.毒));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>A passive that voids a kind of stage gimmick voids that kind only.</summary>
        [Theory]
        [InlineData(PassiveSkillType.サークル無効, StageGimmickCategory.エリアエフェクト, true)]
        [InlineData(PassiveSkillType.サークル無効, StageGimmickCategory.スフィア, false)]
        [InlineData(PassiveSkillType.スフィア無効, StageGimmickCategory.スフィア, true)]
        [InlineData(PassiveSkillType.スフィア無効, StageGimmickCategory.エリアエフェクト, false)]
        [InlineData(PassiveSkillType.アンチ状態異常, StageGimmickCategory.カウントダウン, false)]
        public void APassiveVoidsItsKindOfStageGimmick(PassiveSkillType category, StageGimmickCategory gimmick, bool isVoided)
        {
            var battle = OpenAtPlayerTurn("skill");
            var passive = PassiveSkillFactory.CreateInstance(
                new PassiveSkillMasterDto { Category = category, DetailCategory = (long)CharacterAbnormalState.毒 }, null, battle.Players.Single());

            Assert.Equal(isVoided, passive.ShouldInvalidStageGimmick(new StageGimmickMasterDto { GimmickCategory = gimmick }));
        }

        /// <summary>
        /// A stage gimmick on the player's three hits (95 each, whole), the first taken at the
        /// enemy at <paramref name="target"/>, the rest at the next one standing: the hit points
        /// of the enemy at 1 once the player's turn has ended (the player untouched).
        /// </summary>
        [Theory]
        // Guardian link: the master at 1 takes nothing while its stakeholder at 2 stands; once the
        // stakeholder (50 HP) falls to the first hit, the master takes the other two.
        [InlineData("guardian-link", DeckPosition.Position1, 1000)]
        [InlineData("guardian-link-weak", DeckPosition.Position2, 1000 - 2 * 95)]
        // Buffer link: the master at 1 is guarded by a defense buff (75 a hit) while its stakeholder stands.
        [InlineData("buffer-link", DeckPosition.Position1, 1000 - 3 * 75)]
        // An area effect cutting light attacks halves a light player's hits (47), not a dark one's.
        [InlineData("light-cut-light", DeckPosition.Position1, 1000 - 3 * 47)]
        [InlineData("light-cut-dark", DeckPosition.Position1, 1000 - 3 * 95)]
        // A barrier of 0.5 on the enemy at 1 halves its hits.
        [InlineData("barrier", DeckPosition.Position1, 1000 - 3 * 47)]
        // Invisible: the enemy at 1 is missed, until another enemy (50 HP) has fallen in the turn.
        [InlineData("invisible", DeckPosition.Position1, 1000)]
        [InlineData("invisible", DeckPosition.Position2, 1000 - 2 * 95)]
        public void AStageGimmickChangesThePlayersHits(string scenario, DeckPosition target, int enemyHitPoint)
        {
            var battle = OpenAtPlayerTurn(scenario);
            var enemy = battle.Enemies.Single(x => x.Character.DeckPosition == DeckPosition.Position1);
            Assert.True(battle.Battle.StageGimmick.IsActivating);
            Assert.True(battle.TrySetTargetDeckPosition(target));

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => !battle.Turn.IsPlayer.Value, 40), "the player's turn did not end");
            Assert.Equal(enemyHitPoint, enemy.Character.HitPoint);
            Assert.Equal(1000, battle.Players.Single().Character.HitPoint);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A seal of silence silences the players from the battle's start; with a barrier beside
        /// it (two gimmicks, multiplied), both hold: the player is silenced and its hits on the
        /// enemy at 1 halved.
        /// </summary>
        [Theory]
        [InlineData("seal", 1000 - 3 * 95)]
        [InlineData("multiply", 1000 - 3 * 47)]
        public void ASealSilencesThePlayersAlsoBesideAnotherGimmick(string scenario, int enemyHitPoint)
        {
            var battle = OpenAtPlayerTurn(scenario);
            var player = battle.Players.Single();
            var enemy = battle.Enemies.Single(x => x.Character.DeckPosition == DeckPosition.Position1);
            Assert.True(player.Character.HasAbnormalState(CharacterAbnormalState.沈黙));

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => !battle.Turn.IsPlayer.Value, 40), "the player's turn did not end");
            Assert.Equal(enemyHitPoint, enemy.Character.HitPoint);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Phase change: when the enemy at 1 falls, the master at 5 gains attack and defense. With
        /// the master fallen before the battle, or none at 5, the gimmick is spent: nothing is
        /// buffed (the fallen master was buffed, and the missing one was buffed as null and threw).
        /// </summary>
        [Theory]
        [InlineData("phase-change", true)]
        [InlineData("phase-change-fallen-master", false)]
        [InlineData("phase-change-no-master", false)]
        public void APhaseChangeBuffsTheMasterWhenAnotherEnemyFalls(string scenario, bool isBuffed)
        {
            var battle = OpenAtPlayerTurn(scenario);
            var master = battle.Enemies.Single(x => x.Character.UniqueId == 90025);
            var other = battle.Enemies.Single(x => x.Character.DeckPosition == DeckPosition.Position1);
            Assert.False(master.Character.HasAbnormalState(CharacterAbnormalState.攻撃Up));

            Assert.True(battle.TrySetTargetDeckPosition(DeckPosition.Position1));
            TapAllAttacks();

            Assert.True(Player.RunUntil(() => !battle.Turn.IsPlayer.Value || battle.Battle.IsEnd.Value, 40), "the player's turn did not end");
            Assert.False(other.Character.IsAlive.Value);
            Assert.Equal(isBuffed, master.Character.HasAbnormalState(CharacterAbnormalState.攻撃Up));
            Assert.Equal(isBuffed, master.Character.HasAbnormalState(CharacterAbnormalState.防御Up));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>A marking whose count has run out fells the player it marks at the battle's start.</summary>
        [Fact]
        public void AMarkingRunOutFellsTheMarkedPlayer()
        {
            var battle = Open(Path.Combine(Scenarios, "marking"));
            Assert.True(Player.RunUntil(() => battle.IsReadyPlayers, 30));
            var player = battle.Players.Single();

            Assert.True(Player.RunUntil(() => player.IsCompletedDead, 30), "the player did not fall");
            Assert.Equal(0, player.Character.HitPoint);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A sphere on the enemy at 1 (10 % of the hitter's max HP a hit): each of the player's hits
        /// on it costs 100, summed into one hit at its turn's end (the hearts that hits drop at
        /// random heal apart). Its enemy felled (150 HP, two hits; the third goes to the next
        /// enemy), the sphere is cleared.
        /// </summary>
        [Theory]
        [InlineData("sphere", 3, true)]
        [InlineData("sphere-weak", 2, false)]
        public void ASphereCostsThePlayerAShareOfItsHitPointsForEachHitOnItsEnemy(string scenario, int hitsOnSphere, bool isActivating)
        {
            var battle = OpenAtPlayerTurn(scenario);
            var sphere = Assert.IsType<GimmickSphere>(battle.Battle.StageGimmick.ActivatingStageGimmick);
            Assert.Equal(DeckPosition.Position1, Assert.Single(sphere.MasterCharacterControllers).Character.DeckPosition);
            var player = battle.Players.Single().Character;
            var losses = new List<int>();
            var hitPoint = player.HitPoint;
            player.OnChangeHitPointAsObserverable().Subscribe(x =>
            {
                if (x < hitPoint) losses.Add(hitPoint - x);
                hitPoint = x;
            });

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => !battle.Turn.IsPlayer.Value, 40), "the player's turn did not end");
            Assert.Equal(new[] { hitsOnSphere * 100 }, losses);
            Assert.Equal(isActivating, sphere.IsActivating);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A burst link: the player's burst (285 a hit) at the master at 1 does nothing while its
        /// stakeholder at 2 stands; at the stakeholder it hits.
        /// </summary>
        [Theory]
        [InlineData(DeckPosition.Position1, 1000)]
        [InlineData(DeckPosition.Position2, 1000 - 285)]
        public void ABurstLinkKeepsTheBurstOffItsMasterWhileItsStakeholderStands(DeckPosition target, int enemyHitPoint)
        {
            var battle = OpenAtPlayerTurn("burst-link");
            var player = battle.Players.Single();
            var enemy = battle.Enemies.Single(x => x.Character.DeckPosition == target);
            Assert.IsType<GimmickBurstLink>(battle.Battle.StageGimmick.ActivatingStageGimmick);
            Assert.True(battle.TrySetTargetDeckPosition(target));
            battle.BurstAttackState.BurstGauge.SetBurstPoint(100);

            UIRootManager.Instance.CommandControllers.Single(x => x.CharacterController == player).UiCommandMotion.OnEndDrag(new Vector2(0, 150));

            Assert.True(Player.RunUntil(() => player.Character.BurstAttackExecutionCount == 1 && !battle.BurstAttackState.IsExecuting.Value, 20), "no burst");
            Assert.Equal(enemyHitPoint, enemy.Character.HitPoint);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A count down of 10 s over the enemy at 1 (poison): left standing when the player's turn
        /// ends, it poisons the player at the enemy's turn and counts again in the player's next;
        /// felled by the first hit (50 HP), it succeeds and poisons no one.
        /// </summary>
        [Theory]
        [InlineData("count-down", true)]
        [InlineData("count-down-weak", false)]
        public void ACountDownLeftStandingPoisonsThePlayerAtTheEnemysTurn(string scenario, bool isPoisoned)
        {
            var battle = OpenAtPlayerTurn(scenario, () =>
            {
                // The count down's prefab, as its bundle holds it: an icon and a balloon with the count.
                GameObject prefab = null;
                Assert.True(Player.RunUntil(() => BattleEffectLoader.Instance.TryGetEffectAsset(420101, out prefab), 30), "no count down");
                prefab.AddComponent<CanvasGroup>();
                new GameObject("Icon").transform.SetParent(prefab.transform, false);
                var balloon = new GameObject("Balloon");
                balloon.transform.SetParent(prefab.transform, false);
                new GameObject("Count").AddComponent<Text>().transform.SetParent(balloon.transform, false);
            });
            var player = battle.Players.Single();
            var countDown = Assert.Single(UnityEngine.Object.FindObjectsOfType<GimmickCountDownController>());

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => battle.Turn.Count.Value == 2 && battle.Turn.IsPlayer.Value && !battle.Turn.IsChanging.Value, 40), "no second turn");
            Assert.Equal(isPoisoned, player.Character.HasAbnormalState(CharacterAbnormalState.毒));
            // The count down comes back for turn 2 over its enemy left standing.
            Assert.Equal(isPoisoned, countDown.gameObject.activeSelf);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A battle resumed with the player at 2 fallen before (created dead, hidden): once the
        /// player at 1 has hit three times, the turn passes to the enemy (it waited for ever on
        /// the fallen one, whose fall was never marked complete).
        /// </summary>
        [Fact]
        public void ThePlayersTurnEndsBesideAPlayerCreatedFallen()
        {
            var battle = OpenAtPlayerTurn("fallen-ally");
            var fallen = battle.Players.Single(x => x.Character.DeckPosition == DeckPosition.Position2);
            Assert.False(fallen.gameObject.activeInHierarchy);

            TapAllAttacks();

            Assert.True(Player.RunUntil(() => !battle.Turn.IsPlayer.Value, 40), "the player's turn did not end");
            Assert.Equal(1000 - 3 * 95, battle.Enemies.Single().Character.HitPoint);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A burst chain of one roll beside the player at 2 fallen before counts the attack of the
        /// standing player only: 15 x ln 2000 = 114 on the enemy (ln 4000 would give 124).
        /// </summary>
        [Fact]
        public void ABurstChainCountsTheAttackOfTheStandingPlayersOnly()
        {
            var battle = OpenAtPlayerTurn("fallen-ally");

            Assert.Equal(-114, battle.BurstChain.Calculate(1).Single().EffectPoint);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A good (blue) and a bad (red) heal aura on the enemies, everyone at 500 of 1000 HP: when
        /// the enemies fall, the blue aura heals the player and the red one the enemies by half
        /// their max HP.
        /// </summary>
        [Fact]
        public void HealAurasHealThePlayersAndTheEnemiesWhenTheirEnemyFalls()
        {
            var battle = OpenAtPlayerTurn("aura");
            var player = battle.Players.Single();
            // The spawner's aura and aura effect prefabs (blue, green, purple, red), as the scene holds them.
            var spawner = AuraGimmickSpawner.Instance;
            spawner.AuraPrefabs = Enumerable.Range(1, 4).Select(i => new GameObject("Aura" + i)).ToArray();
            spawner.AuraEffectPrefabs = Enumerable.Range(1, 4).Select(i => new GameObject("AuraEffect" + i)).ToArray();
            for (var i = 0; i < 64 && !battle.AuraGimmick.TryDrawAuraGimmick(); i++)
            {
            }
            Assert.True(battle.AuraGimmick.IsActivating);

            foreach (var enemy in battle.Enemies)
            {
                battle.AuraGimmick.OnExeucteDefeatEffect(player, enemy);
            }

            Assert.Equal(1000, player.Character.HitPoint);
            Assert.All(battle.Enemies, x => Assert.Equal(1000, x.Character.HitPoint));
            Assert.Empty(Player.Exceptions);
        }

        private static string Here([CallerFilePath] string sourceFile = null)
        {
            return Path.GetDirectoryName(sourceFile);
        }
    }

    /// <summary>
    /// Plays the battle effects: each active effect fires and then completes, as it does when its
    /// particles have stopped.
    /// </summary>
    internal class Effects : MonoBehaviour
    {
        private void LateUpdate()
        {
            foreach (var effect in FindObjectsOfType<BattleParticleController>().Where(x => x.CompleteAction != null))
            {
                effect.OnFire();
                effect.CompleteAction();
            }
        }
    }
}
