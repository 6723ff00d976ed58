using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Burst.Shared.Common;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using Burst.Tests.Start;
using Photon.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Burst.Tests.TeamTrade
{
    /// <summary>
    /// The program started to TopScene on the start's data, then the server answering from this
    /// part's data and player 1001 signed in; the Photon cloud empty and the device's location on.
    /// Every scene loaded meanwhile gets its navigator settings, as each scene holds one.
    /// </summary>
    internal static class TeamTradeHost
    {
        public const int Uid = 1001;

        public static string DataRoot { get; } = Path.Combine(Here(), "data");

        public static void Begin(int gold = 0, UserEquipCharacterDto[] characters = null, long leaderEquipId = 0)
        {
            PhotonCloud.Reset();
            StartHost.Begin(StartHost.DataRoot);
            Action<string> settings = scene => new GameObject("GlobalNavigatorSettings").AddComponent<GlobalNavigatorSettings>();
            Player.SceneLoadRequested += settings;
            StartHost.CreateStartupScene();
            var started = Player.RunUntil(() => Application.loadedLevelName == "TopScene", 20);
            Player.SceneLoadRequested -= settings;
            if (!started) throw new InvalidOperationException("the start did not load TopScene");
            StartHost.Serve(DataRoot);
            Player.LocationEnabled = true;
            GlobalObject.Instance.Set(
                new TutorialUserDto { Uid = Uid, TutorialStatus = AppCode.TutorialState.End },
                new UserInfoDto { Uid = Uid, Nickname = "テスター", Gold = gold, LeaderEquipId = leaderEquipId, MaxCharacterCount = 100 },
                new UserDeckDto[0],
                characters ?? new UserEquipCharacterDto[0]);
        }

        public static void End()
        {
            PhotonCloud.Reset();
            Player.Reset();
        }

        /// <summary>Runs the frame loop until done; else fails naming what and the exceptions raised.</summary>
        public static void Until(Func<bool> done, string what)
        {
            if (!Player.RunUntil(done, 10))
                throw new Xunit.Sdk.XunitException(what + string.Concat(Player.Exceptions.Select(x => Environment.NewLine + x)));
        }

        /// <summary>A prefab as a project holds it: the component the code takes from it, filled before it wakes.</summary>
        public static GameObject Prefab<T>(Action<T> fill = null) where T : Component
        {
            var prefab = new GameObject(typeof(T).Name);
            prefab.SetActive(false);
            var component = prefab.AddComponent<T>();
            if (fill != null) fill(component);
            prefab.SetActive(true);
            return prefab;
        }

        /// <summary>The profile panel prefab with its seven icons.</summary>
        public static GameObject ProfilePrefab()
        {
            var prefab = Prefab<ProfilePrefabController>(x => x.Icons = Enumerable.Range(0, 7).Select(i => new GameObject("icon" + i)).ToArray());
            prefab.SetActive(false);
            return prefab;
        }

        /// <summary>A button with its image and its label, as the screens' buttons are made.</summary>
        public static Button LabelledButton(string name)
        {
            var button = new GameObject(name);
            var image = button.AddComponent<Image>();
            new GameObject("Text").AddComponent<Text>().transform.SetParent(button.transform, false);
            var component = button.AddComponent<Button>();
            component.image = image;
            return component;
        }

        /// <summary>The short notice once it shows the given title.</summary>
        public static NoticeShortController Notice(string title)
        {
            var notice = NoticeManager.Instance.NoticeShortController;
            Until(() => notice.gameObject.activeSelf && notice.TitleText.text == title, "no notice " + title + " (shown: " + notice.TitleText.text + ")");
            return notice;
        }

        private static string Here([CallerFilePath] string sourceFile = null)
        {
            return Path.GetDirectoryName(sourceFile);
        }
    }
}
