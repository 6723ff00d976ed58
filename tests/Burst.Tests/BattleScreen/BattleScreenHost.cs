using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using Burst.Tests.Common;
using Burst.Tests.Start;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.BattleScreen
{
    /// <summary>
    /// The program started up to its TopScene request as the common part's tests start it, then the
    /// server answering from this part's data and a player (uid 1001) signed in; the battle scene's
    /// objects as the scene holds them.
    /// </summary>
    public abstract class BattleScreenHost : CommonHost
    {
        public const int Uid = 1001;

        public static new string DataRoot { get; } = Path.Combine(Path.GetDirectoryName(StartHost.DataRoot), "..", "BattleScreen", "data");

        protected static void BeginOnBattleData(string dataFolder = "data")
        {
            Begin();
            StartHost.Serve(Path.Combine(DataRoot, "..", dataFolder));
            GlobalObject.Instance.Set(
                new TutorialUserDto { Uid = Uid, TutorialStatus = TutorialState.End },
                new UserInfoDto { Uid = Uid, Nickname = "テスター", ActionPoint = 30, MaxActionPoint = 50, MaxCharacterCount = 100, FreeDiamond = 7, GachaPoint = 99999990 },
                new UserDeckDto[0],
                new UserEquipCharacterDto[0]);
            Player.Step();
        }

        /// <summary>Calls the method an animation's event names, as the animation reaching it would.</summary>
        protected static void AnimationEvent(Component component, string method)
        {
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(component, null);
        }

        /// <summary>The battle the server's CreateBattle answer holds (in this part's data, or in the data folder given).</summary>
        protected static BattleApiModel Battle(string dataFolder = null)
        {
            var answer = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder ?? DataRoot, "api", "BattleApi", "CreateBattle.json")));
            return answer["Data"].ToObject<BattleApiModel>();
        }

        /// <summary>
        /// The battle scene's manager on that battle, as the battle API leaves its data holder; the
        /// manager stays disabled, so it builds the battle without starting it.
        /// </summary>
        protected static BattleManager BuildBattle()
        {
            new GameObject("BattleData").AddComponent<BattleDataHolder>().SetData(Uid, Battle());
            new GameObject("BattleResourceManager").AddComponent<BattleResourceManager>();
            var manager = new GameObject("BattleManager").AddComponent<BattleManager>();
            manager.enabled = false;
            return manager;
        }

        /// <summary>The music's state is static, kept for the app's life: a later test starts from none playing.</summary>
        public override void Dispose()
        {
            base.Dispose();
            foreach (var name in new[] { "_playingBgm", "_preparingBgm", "_playingGroup", "Source" })
            {
                typeof(BgmController).GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, null);
            }

            foreach (var name in new[] { "BgmObjects", "_loadedClip" })
            {
                ((IDictionary)typeof(BgmController).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            }

            // So are the assets loaded from bundles: a later test loads its own.
            ((IDictionary)typeof(AssetCache).GetField("CacheDictionary", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }

        /// <summary>
        /// The battle scene's root objects on that battle (or the data folder's), with its UI's
        /// command panels and hidden views, its spawners and result cut-ins; the manager started.
        /// </summary>
        protected static BattleManager CreateBattleScene(string dataFolder = null)
        {
            new GameObject("BattleData").AddComponent<BattleDataHolder>().SetData(Uid, Battle(dataFolder));
            new GameObject("BattleResourceManager").AddComponent<BattleResourceManager>();
            var ui = new GameObject("UIRootManager");
            ui.SetActive(false);
            new GameObject("Transition").AddComponent<TransitionController>().transform.SetParent(ui.transform, false);
            var root = ui.AddComponent<UIRootManager>();
            root.CommandControllers = Enumerable.Range(1, 5).Select(i => CommandPanel(ui, (DeckPosition)i)).ToArray();
            // The views that the scene keeps hidden until they are opened.
            foreach (var hidden in new Component[] { root.UiSkillViewController, root.UiBattleLogViewController, root.UiSettings, root.UiRaidGaugeController, root.UiRaidOrderController })
            {
                hidden.gameObject.SetActive(false);
            }
            ui.SetActive(true);
            new GameObject("CharacterLoader").AddComponent<CharacterLoader>();
            var background = new GameObject("BackGround");
            background.AddComponent<SpriteRenderer>();
            background.AddComponent<BackGroundController>().ColorObjects =
                Enumerable.Range(0, 5).Select(i => new GameObject("Color" + i).AddComponent<SpriteRenderer>().gameObject).ToArray();
            new GameObject("BattleEffectLoader").AddComponent<BattleEffectLoader>();
            new GameObject("BattleSoundEffectManager").AddComponent<BattleSoundEffectManager>();
            new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<CameraController>();
            var spawners = new GameObject("Spawners");
            spawners.AddComponent<DamagePointSpawner>();
            spawners.AddComponent<GuardBreakSpawner>();
            spawners.AddComponent<DamageEffectSpawner>();
            spawners.AddComponent<ItemSpawnerController>();
            spawners.AddComponent<ChaseActionSpawner>();
            spawners.AddComponent<SkillSpawner>();
            spawners.AddComponent<ShotSpawner>();
            spawners.AddComponent<StageGimmickSpawner>();
            spawners.AddComponent<AuraGimmickSpawner>();
            new GameObject("QuestResult").AddComponent<QuestResultController>();
            new GameObject("BattleResultCutIn").AddComponent<BattleResultCutInController>();
            var manager = new GameObject("BattleManager").AddComponent<BattleManager>();
            // The burst chain's result hides itself until a chain ends.
            manager.BurstChainCountDown.BurstChainResult.gameObject.SetActive(false);
            manager.PlayerParentObjects = Enumerable.Range(1, 5).Select(i => Place("Player" + i)).ToArray();
            manager.EnemyParentObjects = Enumerable.Range(1, 5).Select(i => Place("Enemy" + i)).ToArray();
            return manager;
        }

        /// <summary>The command panel of a deck position: its button, its animator and its three attack gauges.</summary>
        private static UICommandController CommandPanel(GameObject root, DeckPosition position)
        {
            var panel = new GameObject("Command" + (int)position);
            panel.transform.SetParent(root.transform, false);
            panel.AddComponent<Button>();
            panel.AddComponent<Animator>();
            var command = panel.AddComponent<UICommandController>();
            command.DeckPosition = position;
            command.AttackCountSliders = Enumerable.Range(0, 3).Select(i =>
            {
                var slider = Child<Slider>(panel, "Attack" + i);
                slider.fillRect = Child<Image>(slider.gameObject, "Fill").rectTransform;
                return slider;
            }).ToArray();
            return command;
        }

        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        /// <summary>A character's place in the scene, with its guard break text.</summary>
        private static GameObject Place(string name)
        {
            var place = new GameObject(name);
            var text = new GameObject("GuardBreakText");
            text.AddComponent<SpriteRenderer>();
            text.AddComponent<GuardBreakTextController>();
            text.transform.SetParent(place.transform, false);
            return place;
        }
    }
}
