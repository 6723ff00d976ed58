using System;
using System.IO;
using System.Linq;
using Burst.Shared.Dto.User;
using Burst.Tests.Start;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// The program started up to its TopScene request on the start's data, then the server answering
    /// from this part's data, and a player (uid 1001) signed in: what the quest, friend and profile
    /// screens find when they open.
    /// </summary>
    internal static class QuestFriendHost
    {
        public const int Uid = 1001;

        public static string DataRoot { get; } = Path.Combine(Path.GetDirectoryName(StartHost.DataRoot), "..", "QuestFriend", "data");

        public static void Begin(string dataRoot = null)
        {
            StartHost.Begin(StartHost.DataRoot);
            // The loaded scene's own navigator settings come with it, as a scene holds them.
            Action<string> settings = scene => new GameObject("GlobalNavigatorSettings").AddComponent<GlobalNavigatorSettings>();
            Player.SceneLoadRequested += settings;
            StartHost.CreateStartupScene();
            var started = Player.RunUntil(() => Application.loadedLevelName == "TopScene", 20);
            Player.SceneLoadRequested -= settings;
            Assert.True(started, "no start");
            StartHost.Serve(dataRoot ?? DataRoot);
            GlobalObject.Instance.Set(
                new TutorialUserDto { Uid = Uid, TutorialStatus = TutorialState.End },
                new UserInfoDto { Uid = Uid, Nickname = "テスター", ActionPoint = 30, MaxActionPoint = 50, MaxDeckCost = 40, MaxCharacterCount = 100, MaxFriendCount = 50, FreeDiamond = 5 },
                new UserDeckDto[0],
                new Burst.Shared.Dto.Character.UserEquipCharacterDto[0]);
        }

        /// <summary>
        /// A data folder answering each path with {"Data": data}; a given type signs the answer as
        /// that shared result type.
        /// </summary>
        public static string Answers(params (string path, object data, Type signedAs)[] answers)
        {
            var root = Directory.CreateTempSubdirectory("burst-questfriend").FullName;
            foreach (var (path, data, signedAs) in answers)
            {
                var file = Path.Combine(root, path + ".json");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonConvert.SerializeObject(new { ApiErrorCode = 0, HasError = false, Data = data }));
                if (signedAs != null) File.WriteAllText(file + ".dto", signedAs.FullName);
            }
            return root;
        }
    }
}
