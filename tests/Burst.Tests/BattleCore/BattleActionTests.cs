using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.BattleCore
{
    /// <summary>
    /// The battle's actions beyond the plain attack, on the battles of data/&lt;scenario&gt; (see
    /// <see cref="BattleCoreTests"/> for the player and the enemy): the burst attack, combos,
    /// hearts, the camera, the pause and the menu's retire.
    /// </summary>
    public class BattleActionTests : BattleCoreHost
    {
        /// <summary>
        /// Two players (the second, Mina, with one attack) and an enemy of 2600 HP that attacks
        /// all players. With a full gauge and the attacks done, a flick up on the player's command
        /// enters its burst (one hit at 300 %, then a cast wait of one turn):
        /// ((2000 - 0.2 x 500) x 300 / 100 / 1 / 1 / 10) = 570, halved by the shield: 285.
        /// The first burst of a series costs 20 points; after it the turn goes on to the enemy's.
        /// In the next turn both players burst (the second costs 40): with points left but no one
        /// left to follow, the turn goes on again.
        /// </summary>
        [Fact]
        public void AFlickOnAFullGaugeEntersTheBurstWhichHitsForItsMotion()
        {
            var battle = Open("burst");
            RunUntilPlayerTurn();
            var player = battle.Players.First();
            var enemy = battle.Enemies.Single();
            var commands = UIRootManager.Instance.CommandControllers.Where(x => x.CharacterController != null).ToArray();
            var command = commands.Single(x => x.CharacterController == player);

            battle.BurstAttackState.BurstGauge.SetBurstPoint(100);
            TapAllAttacks();
            Assert.True(Player.RunUntil(() => battle.IsAttackEnd && battle.Players.All(x => x.IsIdle && x.IsBasePosition), 20), "attacks not done");
            var hitPoint = enemy.Character.HitPoint;
            Assert.True(command.CanExecuteBurstAttack);
            command.UiCommandMotion.OnEndDrag(new Vector2(0, 150));

            Assert.True(command.IsExecutingBurst);
            Assert.Equal(80f, battle.BurstAttackState.BurstGauge.BurstPoint.Value, 3);
            Assert.True(Player.RunUntil(() => enemy.Character.HitPoint == hitPoint - 285 && !battle.BurstAttackState.IsExecuting.Value, 20), "no burst hit");
            Assert.Equal(1, player.Character.BurstAttackExecutionCount);
            // A single burst that leaves the gauge short of full starts no series.
            Assert.Empty(battle.BurstAttackState.BurstAttackExecuteList);
            Assert.Contains(UIRootManager.Instance.BattleLog.GetLogList(), x => x.Contains("Burst") && x.Contains(">285<"));
            Assert.False(battle.BurstAttackState.IsCancelBurstAttack.Value);
            Assert.True(Player.RunUntil(() => !battle.Turn.IsPlayer.Value, 10), "no enemy turn after the burst");

            Assert.True(Player.RunUntil(() => battle.Turn.Count.Value == 2 && battle.Turn.IsPlayer.Value, 40), "no second turn");
            // The enemy's attack on all players logs each target's own damage: Mina (defense 2500)
            // takes ((1500 - 0.2 x 2500) / 1) x 100 / 100 / 10 = 100, halved: 50.
            Assert.Contains(UIRootManager.Instance.BattleLog.GetLogList(), x => x.Contains("Mina") && x.Contains("のダメージを受けた！") && x.Contains(">50<"));
            RunUntilPlayerTurn();
            battle.BurstAttackState.BurstGauge.SetBurstPoint(100);
            TapAllAttacks();
            Assert.True(Player.RunUntil(() => battle.IsAttackEnd && battle.Players.All(x => x.IsIdle && x.IsBasePosition), 20), "attacks not done");
            foreach (var each in commands)
            {
                each.UiCommandMotion.OnEndDrag(new Vector2(0, 150));
            }

            Assert.Equal(2, battle.BurstAttackState.BurstAttackExecuteCount);
            Assert.Equal(40f, battle.BurstAttackState.BurstGauge.BurstPoint.Value, 3);
            Assert.True(Player.RunUntil(() => battle.Turn.Count.Value == 2 && !battle.Turn.IsPlayer.Value, 20), "no enemy turn after two bursts");
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Against a shield-broken enemy each hit counts a combo and the next hit is 1 % stronger a
        /// combo: 190, 191.9 and 193.8, rounded 190 + 192 + 194. The enemy's turn starts the combo
        /// again from 0; the most reached stays for the result.
        /// </summary>
        [Fact]
        public void HitsOnABrokenShieldCountACombo()
        {
            var battle = Open("strong-enemy");
            RunUntilPlayerTurn();
            var player = battle.Players.Single();
            var enemy = battle.Enemies.Single();
            enemy.Character.IsShieldBreak.Value = true;
            var attackedThere = false;

            TapAllAttacks();

            Assert.True(Player.RunUntil(() =>
            {
                attackedThere |= player.CharacterAnimation.IsAttack && Vector3.Distance(player.transform.parent.position, player.AttackPosition) < 0.01f;
                return battle.Combo.Count.Value == 3 && player.IsAttackEnd && player.IsBasePosition;
            }, 30), "no combo");
            Assert.Equal(1000 - 576, enemy.Character.HitPoint);
            // Combos up to 10 add no combo bonus: the gauge holds the hit bonuses only (0 + 0.2 + 0.4).
            Assert.Equal(0.6f, battle.BurstAttackState.BurstGauge.BurstPoint.Value, 3);
            // The player ran to the enemy for its attacks and back to its place.
            Assert.True(attackedThere);
            Assert.True(Player.RunUntil(() => !battle.Turn.IsPlayer.Value, 30), "no enemy turn");
            Assert.Equal(0, battle.Combo.Count.Value);
            Assert.Equal(3, battle.Combo.MaxCount);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Hearts that the enemy drops (two of its own, and those its hits drop at random) are
        /// taken at the win by the living player, each healing 2 % of its 1000 most HP.
        /// </summary>
        [Fact]
        public void HeartsDroppedAreTakenAtTheWinAndHeal()
        {
            var battle = Open("one-wave");
            RunUntilPlayerTurn();
            var player = battle.Players.Single();
            var enemy = battle.Enemies.Single();
            player.Character.AddHitPoint(-900, out _);
            var hearts = battle.Heart.Hearts;

            enemy.DropHeart(2);
            Assert.Equal(2, hearts.Count);
            TapAllAttacks();

            var taken = 0;
            Assert.True(Player.RunUntil(() => (taken = hearts.Count(x => x.Target == player)) > 0, 30), "no hearts taken");
            Assert.Equal(hearts.Count, taken);
            Assert.True(Player.RunUntil(() => !hearts.Any(), 10), "hearts not taken");
            Assert.Equal(100 + 20 * taken, player.Character.HitPoint);
            Assert.True(battle.Heart.CanDrop);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A boss's wave (the second): while the boss's banner plays the camera goes to the boss;
        /// at the banner's end the turn starts and the camera comes home.
        /// </summary>
        [Fact]
        public void TheCameraGoesToTheBossWhileItsBannerPlays()
        {
            var battle = Open("boss");
            RunUntilPlayerTurn();
            TapAllAttacks();
            BossEncountController banner = null;
            Assert.True(Player.RunUntil(() => (banner = UIRootManager.Instance.UIStageProgress.BossController).BossNameText.text == "Boss" && banner.gameObject.activeSelf, 30), "no banner");
            var camera = CameraController.Instance;
            var boss = battle.Enemies.Single(x => x.Character.CharacterName == "Boss").BasePosition;
            Assert.True(Player.RunUntil(() => Vector3.Distance(camera.transform.position, new Vector3(boss.x + 1.1f, boss.y - 1.2f, -10f)) < 0.01f, 5), "camera not at the boss");

            AnimationEvent(banner, "OnAnimationExit");

            RunUntilPlayerTurn();
            Assert.True(Player.RunUntil(() => Vector3.Distance(camera.transform.position, camera.CameraBasePosition) < 0.01f && !banner.gameObject.activeSelf, 5), "camera not home");
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// The app sent to the background pauses the battle (its overlay shown, game time stopped);
        /// a tap resumes it.
        /// </summary>
        [Fact]
        public void LeavingTheAppPausesTheBattleUntilATap()
        {
            Open("strong-enemy");
            RunUntilPlayerTurn();
            var pause = new GameObject("UIPause").AddComponent<UIPauseController>();
            Assert.True(Player.RunUntil(() => !pause.BackGround.activeSelf, 5), "pause not ready");

            Player.Pause(true);
            Player.Step();

            Assert.True(pause.BackGround.activeSelf);
            Assert.True(pause.Text.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Player.Tap();
            Assert.True(Player.RunUntil(() => !pause.BackGround.activeSelf, 2), "not resumed");
            Assert.Equal(1f, Time.timeScale);
        }

        /// <summary>
        /// The menu opens over the commands and shows the quest's progress (battle 1 of 2); its
        /// retire, once confirmed, spends the AP or ticket and goes home.
        /// </summary>
        [Fact]
        public void TheMenusRetireConfirmedGoesHome()
        {
            Open("two-waves");
            RunUntilPlayerTurn();
            var ui = UIRootManager.Instance;

            ui.UiMenuController.SelfButton.onClick.Invoke();
            Assert.True(ui.IsMenuMode);
            Assert.True(ui.UiMenuController.MenuBgObj.activeSelf);
            var view = new GameObject("UIMenuView").AddComponent<UIMenuViewController>();
            Assert.Equal("1", view.StageCount1.text);
            Assert.Equal("2", view.StageCount2.text);

            view.RetireButton.onClick.Invoke();
            var notice = NoticeManager.Instance.NoticeShortController;
            Assert.True(Player.RunUntil(() => notice.gameObject.activeSelf, 5), "no confirmation");
            Assert.Equal("リタイア確認", notice.TitleText.text);
            notice.OkButton.onClick.Invoke();
            notice.OnHideEnd();

            Assert.True(Player.RunUntil(() => Player.SceneLoads.Contains("HomeScene"), 10), "not home");
            Assert.Equal(new[] { "/api/QuestApi/UseApOrTicket 200" }, Requests("/api/QuestApi/UseApOrTicket"));
            Assert.DoesNotContain("/api/QuestApi/QuestResult 200", Requests("/api/QuestApi/QuestResult"));
        }
    }
}
