using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Assets.Scripts.Components.Common;
using Burst.Tests.BattleScreen;
using UnityEngine;
using UnityEngine.StandIn;

namespace Burst.Tests.BattleCore
{
    /// <summary>
    /// The battle scene of <see cref="BattleScreenHost"/> on a battle of data/&lt;scenario&gt; (the
    /// server's CreateBattle answer); the battle screen's data answers the rest (asset bundles, AP
    /// or ticket, quest result). The test plays the animation clips:
    /// <see cref="Clips"/> fires each clip's events by name, as Unity's Animator does.
    /// </summary>
    public abstract class BattleCoreHost : BattleScreenHost
    {
        private static string ScenarioRoot { get; } = Path.Combine(Here(), "data");

        protected static BattleManager Manager
        {
            get { return SingletonMonoBehaviour<BattleManager>.Instance; }
        }

        /// <summary>The scene that the battle leads to holds its own navigator settings.</summary>
        private static readonly Action<string> NextSceneSettings = scene => new GameObject("GlobalNavigatorSettings").AddComponent<GlobalNavigatorSettings>();

        public override void Dispose()
        {
            Player.SceneLoadRequested -= NextSceneSettings;
            base.Dispose();
        }

        /// <summary>
        /// The start, then the battle scene on the battle of data/&lt;scenario&gt; (or of a folder's
        /// full path); what the earlier scenes leave (a co-op room, ...) is made before the scene.
        /// </summary>
        protected static BattleManager Open(string scenario, Action earlierScenes = null)
        {
            BeginOnBattleData();
            Player.SceneLoadRequested += NextSceneSettings;
            new GameObject("Clips").AddComponent<Clips>();
            earlierScenes?.Invoke();
            return CreateBattleScene(Path.Combine(ScenarioRoot, scenario));
        }

        /// <summary>
        /// Runs frames until the battle's players and enemies stand at their places and the
        /// player's menu opens.
        /// </summary>
        protected static void RunUntilPlayerTurn()
        {
            var ui = UIRootManager.Instance;
            if (!Player.RunUntil(() => Manager.IsReadyPlayers && Manager.Enemies.Any()
                    && Manager.Players.All(x => x.IsInitialized && x.IsBasePosition) && !Manager.Turn.IsChanging.Value
                    && ui.AutoCommand != null && ui.AutoCommand.CanClick && !ui.IsAttackMode, 30))
                throw new InvalidOperationException("the battle did not start");
        }

        /// <summary>Each player's command button tapped once for each of its attacks.</summary>
        protected static void TapAllAttacks()
        {
            foreach (var command in UIRootManager.Instance.CommandControllers.Where(x => x.CharacterController != null))
            {
                for (var i = 0; i < command.AttackMaxCount; i++)
                {
                    command.SelfButton.onClick.Invoke();
                }
            }
        }

        private static string Here([CallerFilePath] string sourceFile = null)
        {
            return Path.GetDirectoryName(sourceFile);
        }
    }

    /// <summary>
    /// Plays the clips of the battle scene each frame, firing the events that their animation
    /// curves hold, by name as the Animator does: the attack clip's hits and end, the burst
    /// clip's execution and end, the damage effect's hit, the transition's end and the result
    /// cut-ins' end.
    /// </summary>
    internal class Clips : MonoBehaviour
    {
        // Clips that play once per activation of their object, fired already in this activation.
        private readonly HashSet<Component> _playing = new HashSet<Component>();
        private readonly HashSet<Component> _shown = new HashSet<Component>();
        private readonly HashSet<Delegate> _hits = new HashSet<Delegate>();

        private void LateUpdate()
        {
            _playing.RemoveWhere(x => x == null || !x.gameObject.activeInHierarchy);
            _shown.RemoveWhere(x => x == null || !x.gameObject.activeInHierarchy);

            foreach (var transition in FindObjectsOfType<TransitionController>().Where(Starts))
            {
                Fire(transition, "AnimationPassive");
            }

            // An attack or burst state starts its clip; the clip's end returns the state to idle or
            // to the next queued motion, which starts the clip again.
            foreach (var controller in FindObjectsOfType<AbstractCharacterController>().Where(x => x.IsInitialized))
            {
                var trigger = controller.GetComponent<ObservableCharacterAnimationTrigger>();
                var motion = controller.Attack.Motion;
                if (controller.CharacterAnimation.IsAttack && motion != null)
                {
                    for (var i = 0; i < motion.HitCount; i++)
                    {
                        Fire(trigger, "OnAttackExecuteAnimationEvent");
                    }
                    Fire(trigger, "OnAttackEndAnimationEvent", motion.AttackCount);
                }

                var burst = controller.BurstAttack != null ? controller.BurstAttack.Motion : null;
                if (controller.CharacterAnimation.IsBurstAttack && burst != null)
                {
                    for (var i = 0; i < burst.HitCount; i++)
                    {
                        Fire(trigger, "OnBurstAttackExecuteAnimationEvent");
                    }
                    Fire(trigger, "OnBurstAttackEndAnimationEvent");
                }
            }

            // A damage effect hits once for each damage it is spawned for.
            foreach (var damage in FindObjectsOfType<DamageController>().Where(x => x.gameObject.activeInHierarchy))
            {
                if (damage.DamageAction != null && _hits.Add(damage.DamageAction))
                {
                    Fire(damage, "OnDamage");
                }
            }

            foreach (var result in FindObjectsOfType<BattleResultAnimationController>().Where(Starts))
            {
                Fire(result, "AnimationPassive");
            }

            var questResult = SingletonMonoBehaviour<QuestResultController>.Instance;
            if (questResult != null && questResult.VictoryFont != null && questResult.VictoryFont.activeInHierarchy
                && _playing.Add(questResult.VictoryFont.transform))
            {
                questResult.OnAnimationEnd();
            }
        }

        /// <summary>An object that has been shown plays its clip, which ends a frame later.</summary>
        private bool Starts(Component clip)
        {
            return clip.gameObject.activeInHierarchy && !_shown.Add(clip) && _playing.Add(clip);
        }

        private static void Fire(Component target, string eventName, params object[] args)
        {
            var method = target.GetType().GetMethod(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(target, args);
        }
    }
}
