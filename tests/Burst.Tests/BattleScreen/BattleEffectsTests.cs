/*
 * Tests for what the battle shows and plays. Each test starts on the battle data and builds either
 * the battle alone (BuildBattle) or the whole battle scene (CreateBattleScene). It adds the
 * component under test to a new GameObject and drives it with direct calls. Player.RunUntil then
 * advances frames so that loads, tweens and fades can finish before visible state is read: audio
 * sources, sprites, colours, label texts, scales and fill amounts. Several tests pass a condition
 * that only records the extreme of a value and returns false, so the run lasts its full limit.
 */
using System.Linq;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.BattleScreen
{
    /// <summary>
    /// What the battle shows and plays: its sound effects, the damage numbers and HP gauge, the
    /// burst gauge, the guard break text, the full cut-in and the result animation.
    /// </summary>
    public class BattleEffectsTests : BattleScreenHost
    {
        [Fact]
        public void SoundEffectsAreLoadedThenPlayedByName()
        {
            BeginOnBattleData();
            BuildBattle();
            var sounds = new GameObject("BattleSoundEffectManager").AddComponent<BattleSoundEffectManager>();

            // The sound bundles load asynchronously; IsReadySounds turns true once they have
            // loaded.
            Assert.True(Player.RunUntil(() => BattleManager.Instance.IsReadySounds, 20), "sounds not loaded");
            sounds.PlayGuardBreakSe();
            // An attack call with 999 must leave the guard attack source silent, as checked below.
            sounds.PlayAttackSe(999);

            // Each AudioSource is named after its sound effect key, and the sources are found by
            // those names.
            var sources = sounds.GetComponentsInChildren<AudioSource>();
            Assert.True(sources.Single(x => x.name == "GuardBreakSeKey").isPlaying);
            Assert.False(sources.Single(x => x.name == "GuardAttackSeKey").isPlaying);
            Assert.Contains("/assetbundles/Android/battle/se/guard/guardbreak 200", Requests("/assetbundles/Android/battle/se/guard/guardbreak"));
        }

        /// <summary>
        /// The battle's background shows the first battle's picture from its bundle; a chase
        /// darkens it and brings up the speed lines, which go again with the base colour.
        /// </summary>
        [Fact]
        public void TheBackgroundShowsTheBattlesPictureAndTheChaseColour()
        {
            BeginOnBattleData();
            CreateBattleScene();
            var background = BackGroundController.Instance;
            // The background picture comes from a bundle, so IsReady is awaited before its sprite
            // is read.
            Assert.True(Player.RunUntil(() => background.IsReady, 20), "background not loaded");
            // As the scene holds them: the colour layers hidden, the chase one left faded out.
            foreach (var layer in background.ColorObjects.Take(4)) layer.SetActive(false);
            var chase = background.ColorObjects[3];
            chase.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0f);

            Assert.Equal("1", background.GetComponent<SpriteRenderer>().sprite.name);

            // The chase colour is layer 3 and the speed lines are layer 4.
            background.OnChangeColor(BattleConst.BackGroundColorType.ChaseAction);
            Assert.True(chase.activeSelf);
            Assert.Equal(1f, chase.GetComponent<SpriteRenderer>().color.a);   // its scene alpha, undoing a fade-out
            Assert.True(background.ColorObjects[4].activeSelf);

            background.OnChangeColor(BattleConst.BackGroundColorType.基本);
            Assert.False(background.ColorObjects[4].activeSelf);
            // The fade-out ends with the layer deactivated and its alpha back at 0.
            Assert.True(Player.RunUntil(() => !chase.activeSelf, 2), "chase colour not faded out");
            Assert.Equal(0f, chase.GetComponent<SpriteRenderer>().color.a);
            // Only exceptions thrown from BackGroundController fail this test; others raised
            // during the run are ignored.
            Assert.DoesNotContain(Player.Exceptions, x => x.StackTrace.Contains(nameof(BackGroundController)));
        }

        [Fact]
        public void HitsShowTheirNumbersTheRunningTotalAndTheTargetsHitPoints()
        {
            BeginOnBattleData();
            var manager = CreateBattleScene();
            // Damage numbers are shown through each enemy's CharacterMotion, so the test waits
            // until every enemy has one.
            Assert.True(Player.RunUntil(() => manager.IsReadyPlayers && manager.Enemies.All(x => x.CharacterMotion != null), 20), "battle not ready");
            var gauge = new GameObject("UIEnemy").AddComponent<UIEnemyController>();
            Assert.True(Player.RunUntil(() => gauge.EnemyNameLabel.text == "スライム", 5), "no target shown");
            // Before any hit, the enemy HP label shows 100, a percentage.
            Assert.Equal("100", gauge.EnemyHpLabel.text);
            var enemy = manager.Enemies.Single(x => x.Character.DeckPosition == DeckPosition.Position1);

            foreach (var damage in new[] { -120, -60 })
            {
                // AddHitPoint changes the hit points, while ShowDamagePoint only shows the number,
                // so each hit needs both calls.
                enemy.Character.AddHitPoint(damage, out _);
                enemy.CharacterMotion.ShowDamagePoint(new AttackResultDto(DeckPosition.Position1, BattleConstBase.PlayerType.Player, 1, 1) { EffectPoint = damage });
            }

            // 300 - 180 = 120 left: 40 %.
            Assert.Equal("40", gauge.EnemyHpLabel.text);
            // The running total adds both hits: 120 + 60 = 180.
            Assert.True(Player.RunUntil(() => DamagePointTotalController.RunningInstance.Text.text == "180", 5), "no total");
            // Numbers are searched among the pool's children, inactive ones included, and among
            // the active objects, so each one is found whether it is pooled or still showing.
            var numbers = DamagePointSpawner.Instance.GetComponentsInChildren<DamagePointEachController>(true)
                .Concat(Object.FindObjectsOfType<DamagePointEachController>())
                .Select(x => x.GetComponentInChildren<Text>(true).text).Distinct();
            Assert.Contains("120", numbers);
            Assert.Contains("60", numbers);
            // Once faded out, every hit's number is back in the pool.
            Assert.True(Player.RunUntil(() => !Object.FindObjectsOfType<DamagePointEachController>().Any(x => x.GetComponentInChildren<Text>(true).text == "60"), 5), "number not returned");

            // Resetting the combo hides the running total.
            manager.Combo.Initialize();
            Assert.False(DamagePointTotalController.RunningInstance.Text.enabled);
        }

        [Theory]
        [InlineData(50f, 0.5f)]
        [InlineData(100f, 1f)]
        [InlineData(0f, 0.001f)]
        public void TheBurstGaugeFillsToTheBurstPoint(float point, float fill)
        {
            BeginOnBattleData();
            var manager = BuildBattle();
            var image = new GameObject("BurstGauge").AddComponent<Image>();
            var gauge = image.gameObject.AddComponent<UIBurstGaugeController>();
            // One frame passes so the gauge component can start before the point is set.
            Player.Step();

            manager.BurstAttackState.BurstGauge.SetBurstPoint(point);

            // The fill eases there over half a second; only an empty or full gauge is snapped exactly.
            Player.RunUntil(() => false, 1);
            // 0 % 100 and 100 % 100 are both 0, so those cases get the 0.0001 tolerance; an empty
            // gauge is expected to show 0.001, not 0, while 50 is allowed 0.05 either side of 0.5.
            Assert.Equal(fill, image.fillAmount, point % 100 == 0 ? 0.0001f : 0.05f);
        }

        [Theory]
        [InlineData(true, 1.3f)]
        [InlineData(false, 1f)]
        public void GuardBreakTextPopsOnlyAtTheBreak(bool isJustBreak, float largestScale)
        {
            BeginOnBattleData();
            var text = new GameObject("GuardBreakText").AddComponent<GuardBreakTextController>();
            // The text starts inactive, so OnShow is what must activate it.
            text.gameObject.SetActive(false);
            var largest = 0f;

            text.OnShow(new Vector3(2, 1), isJustBreak);
            // The largest x scale is sampled on every frame over the 1.2 run.
            Player.RunUntil(() => { largest = Mathf.Max(largest, text.transform.localScale.x); return false; }, 1.2);

            Assert.True(text.gameObject.activeSelf);
            Assert.Equal(new Vector3(2, 1), text.transform.position);
            // Only a break pops the text to 1.3 or more, and it always settles back at scale 1.
            Assert.True(largest >= largestScale, $"largest {largest}");
            Assert.Equal(1f, text.transform.localScale.x, 3);
        }

        /// <summary>
        /// A guard that holds shrinks to the shield left of its base (30 of 40: 0.75), never past
        /// full size, then hides back at full size.
        /// </summary>
        [Theory]
        [InlineData(30, 0.75f)]
        [InlineData(60, 1f)]
        public void AHeldGuardShrinksToTheShieldLeft(int shieldBreakRate, float smallest)
        {
            BeginOnBattleData();
            // The guard battle data sits in a data-guard folder next to DataRoot.
            var manager = CreateBattleScene(System.IO.Path.Combine(DataRoot, "..", "data-guard"));
            Assert.True(Player.RunUntil(() => manager.IsReadyPlayers && manager.Enemies.All(x => x.CharacterMotion != null), 20), "battle not ready");
            var enemy = manager.Enemies.Single();
            var guard = enemy.CharacterMotion.GuardController;
            // least starts at 2, above any scale expected here, so the first sample always
            // replaces it.
            var least = 2f;

            enemy.CharacterMotion.ShieldAttack(new AttackResultDto(DeckPosition.Position1, BattleConstBase.PlayerType.Player, 1, 1) { IsGuardShield = true, ShieldBreakRate = shieldBreakRate }, BattleConstBase.CharacterAttackType.通常攻撃);
            Assert.True(guard.gameObject.activeSelf);
            // The smallest scale is sampled until the guard hides itself.
            Player.RunUntil(() => { least = Mathf.Min(least, guard.transform.localScale.x); return !guard.gameObject.activeSelf; }, 2);

            // With a rate of 60, 60 of 40 would be 1.5, so the guard is expected to stay at 1.
            Assert.Equal(smallest, least, 3);
            Assert.False(guard.gameObject.activeSelf);
            Assert.Equal(1f, guard.transform.localScale.x);
        }

        [Theory]
        [InlineData(BattleConstBase.CharacterAttackType.バーストアタック, ElementType.闇, "BURST ATTACK", 135, 0, 204)]
        [InlineData(BattleConstBase.CharacterAttackType.リミットアタックmax, ElementType.光, "MAX LIMIT", 255, 200, 0)]
        [InlineData(BattleConstBase.CharacterAttackType.通常攻撃, ElementType.火, null, 255, 42, 0)]
        public void TheFullCutInShowsTheAttackAndTheElementsColour(BattleConstBase.CharacterAttackType attackType, ElementType element, string text, byte r, byte g, byte b)
        {
            BeginOnBattleData();
            BuildBattle();
            // A sound effect manager is present but disabled.
            new GameObject("BattleSoundEffectManager").AddComponent<BattleSoundEffectManager>().enabled = false;
            var cutIn = new GameObject("CutIn").AddComponent<ObservableFullCutInAnimationTrigger>();
            // The character carries only a name, an element and a position, with no attack
            // motions.
            var character = new Assets.Scripts.Core.Battle.BattleCore.Character(new BattleCharacterBase { Name = "剣士", ElementType = element, DeckPosition = DeckPosition.Position1, AttackMotions = new AttackMotionBase[0] }, BattleConstBase.PlayerType.Player);

            cutIn.SetCharacter(character, DeckPosition.Position1, "一閃", attackType);

            // An attack type without a label, here the normal attack, leaves the background text
            // disabled.
            Assert.Equal(text != null, cutIn.BackGroundText.enabled);
            if (text != null) Assert.Equal(text, cutIn.BackGroundText.text);
            // The colour is compared as Color32 bytes, so float rounding in Color cannot fail the
            // check.
            Assert.Equal(new Color32(r, g, b, 255), (Color32)cutIn.BackGroundImage.color);
        }

        [Theory]
        [InlineData(BattleConstBase.BattleStatus.敗北, false, true)]
        [InlineData(BattleConstBase.BattleStatus.勝利, false, false)]
        public void ALostBattleShowsTheLoseAnimationAfterASecond(BattleConstBase.BattleStatus status, bool winShown, bool loseShown)
        {
            BeginOnBattleData();
            var manager = BuildBattle();
            var resources = BattleResourceManager.Instance;
            new GameObject("BattleResultCutIn").AddComponent<BattleResultCutInController>();
            // The manager must have picked up the result cut-in before the status changes.
            Assert.True(Player.RunUntil(() => manager.BattleResultCutInController != null, 3), "no result cut-in");

            manager.Battle.BattleStatus.Value = status;
            // A run of 1.5 covers the one-second delay before the result animation.
            Player.RunUntil(() => false, 1.5);

            // The only battle is the last: its win hands over to the quest result instead.
            Assert.Equal(winShown, resources.GameResultRearPanel.GetComponentsInChildren<BattleResultAnimationController>(true).Single().gameObject.activeSelf);
            // The front panel's animation is expected only for the defeat status.
            Assert.Equal(loseShown, resources.GameResultFrontPanel.GetComponentsInChildren<BattleResultAnimationController>(true).Single().gameObject.activeSelf);
        }
    }
}
