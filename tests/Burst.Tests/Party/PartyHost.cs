using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Burst.Tests.Common;
using Burst.Tests.Start;
using UnityEngine;
using UnityEngine.StandIn;

namespace Burst.Tests.Party
{
    /// <summary>
    /// What the party screens find when they open: the program started as the common part's tests
    /// start it, and the server answering from this part's data.
    /// </summary>
    internal sealed class PartyHost : CommonHost
    {
        public static new string DataRoot { get; } = Path.Combine(Here(), "data");

        private static GameObject _shelf;

        public PartyHost()
        {
            Begin();
            _shelf = null;
            Serve("data");
            Player.Step();
        }

        /// <summary>The server answering from a data folder of this part's tests.</summary>
        public static void Serve(string folder)
        {
            StartHost.Serve(Path.Combine(Here(), folder));
        }

        /// <summary>Requests of the path (as "path status"), in order.</summary>
        public string[] Requested(string path)
        {
            return Requests(path);
        }

        /// <summary>
        /// Keeps a prefab that a test built out of the running scene, as Unity keeps prefabs: under
        /// an inactive object, so only its copies start.
        /// </summary>
        public static GameObject Shelve(GameObject prefab)
        {
            if (_shelf == null)
            {
                _shelf = new GameObject("Prefabs");
                _shelf.SetActive(false);
            }
            prefab.transform.SetParent(_shelf.transform, false);
            return prefab;
        }

        /// <summary>A prefab of the scene, with the component's own parts.</summary>
        public static GameObject Prefab<T>() where T : Component
        {
            var prefab = Shelve(new GameObject(typeof(T).Name));
            prefab.AddComponent<T>();
            return prefab;
        }

        /// <summary>
        /// The confirm panel of the fusion and plus screens sits deeper than the stand-in fills a
        /// scene's parts: its prefabs are given as the scene has them.
        /// </summary>
        public static void FillFusionConfirm(FusionAnimationController animation)
        {
            animation.FusionConfirmPrefabController.CharacterIconPrefab = Prefab<CharacterIconController>();
            animation.FusionConfirmPrefabController.PartyPlusItemIconPrefab = Prefab<PlusItemIconPrefabController>();
            animation.FusionConfirmPrefabController.CharacterNamePrefab = Prefab<CharacterNameController>();
        }

        /// <summary>Runs frames until done; a failure names what was awaited and what was thrown.</summary>
        public static void Wait(Func<bool> done, string what, double seconds = 10)
        {
            Xunit.Assert.True(Player.RunUntil(done, seconds), what + Environment.NewLine + string.Join(Environment.NewLine, Player.Exceptions));
        }

        private static string Here([CallerFilePath] string sourceFile = null)
        {
            return Path.GetDirectoryName(sourceFile);
        }
    }
}
