using System;
using System.IO;
using System.Runtime.CompilerServices;
using Burst.Shared.Common;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using Burst.Tests.Start;
using UnityEngine;
using UnityEngine.StandIn;

namespace Burst.Tests.HomeShop
{
    /// <summary>
    /// The program started as StartHost starts it, on this part's data, until TopScene has
    /// loaded; then a player past the tutorial, signed in as the top screen leaves it. Every
    /// scene loaded meanwhile gets its navigator settings, as each scene holds one; a test adds
    /// the root object of the screen it runs.
    /// </summary>
    internal static class HomeShopHost
    {
        public static string DataRoot { get; } = Path.Combine(Here(), "data");

        private static string _loadedScene;

        /// <summary>The last scene whose load has completed.</summary>
        public static string LoadedScene
        {
            get { return _loadedScene; }
        }

        public static void StartSignedIn(UserInfoDto userInfo)
        {
            StartHost.Begin(DataRoot);
            _loadedScene = null;
            Player.SceneLoadRequested += OnSceneLoaded;
            StartHost.CreateStartupScene();
            if (!Player.RunUntil(() => _loadedScene == "TopScene", 20))
            {
                throw new InvalidOperationException("the start did not load TopScene");
            }

            var tutorialUser = new TutorialUserDto { TutorialStatus = AppCode.TutorialState.End };
            GlobalObject.Instance.Set(tutorialUser, userInfo, new UserDeckDto[0], new UserEquipCharacterDto[0]);
        }

        public static void End()
        {
            Player.SceneLoadRequested -= OnSceneLoaded;
            Player.Reset();
        }

        /// <summary>Presses OK on the short notice, as its hide animation would end.</summary>
        public static void PressOk(NoticeShortController notice)
        {
            notice.OkButton.onClick.Invoke();
            notice.OnHideEnd();
        }

        /// <summary>Runs the frame loop for a while.</summary>
        public static void Wait(double seconds)
        {
            var end = Time.realtimeSinceStartup + seconds;
            Player.RunUntil(() => Time.realtimeSinceStartup >= end, seconds + 5);
        }

        private static void OnSceneLoaded(string scene)
        {
            _loadedScene = scene;
            new GameObject("GlobalNavigatorSettings").AddComponent<GlobalNavigatorSettings>();
        }

        private static string Here([CallerFilePath] string sourceFile = null)
        {
            return Path.GetDirectoryName(sourceFile);
        }
    }
}
