using System;
using System.IO;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using Burst.Tests.Common;
using Burst.Tests.Start;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.StandIn;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.QuestFriend
{
    /// <summary>
    /// The program started up to its TopScene request as the common part's tests start it, then
    /// the server answering from this part's data (or a test's own answers) and a player (uid
    /// 1001) signed in: what the quest, friend and profile screens find when they open.
    /// </summary>
    public abstract class QuestFriendHost : CommonHost
    {
        public const int Uid = 1001;

        public static new string DataRoot { get; } = Path.Combine(Path.GetDirectoryName(StartHost.DataRoot), "..", "QuestFriend", "data");

        protected static void BeginOnQuestFriendData(string dataRoot = null, UserDeckDto[] decks = null, UserEquipCharacterDto[] characters = null)
        {
            Begin();
            StartHost.Serve(dataRoot ?? DataRoot);
            GlobalObject.Instance.Set(
                new TutorialUserDto { Uid = Uid, TutorialStatus = TutorialState.End },
                new UserInfoDto { Uid = Uid, Nickname = "テスター", ActionPoint = 30, MaxActionPoint = 50, MaxDeckCost = 40, MaxCharacterCount = 100, MaxFriendCount = 50, FreeDiamond = 5, GachaPoint = 1000 },
                decks ?? new UserDeckDto[0],
                characters ?? new UserEquipCharacterDto[0]);
            Player.Step();
        }

        /// <summary>
        /// A data folder answering each path with {"Data": data}; a given type signs the answer as
        /// that shared result type.
        /// </summary>
        protected static string Answers(params (string path, object data, Type signedAs)[] answers)
        {
            var root = Directory.CreateTempSubdirectory("burst-questfriend").FullName;
            AnswerFolders.Add(root);
            foreach (var (path, data, signedAs) in answers)
            {
                var file = Path.Combine(root, path + ".json");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonConvert.SerializeObject(new { ApiErrorCode = 0, HasError = false, Data = data }));
                if (signedAs != null) File.WriteAllText(file + ".dto", signedAs.FullName);
            }
            return root;
        }

        private static readonly System.Collections.Generic.List<string> AnswerFolders = new System.Collections.Generic.List<string>();

        public override void Dispose()
        {
            base.Dispose();
            AnswerFolders.ForEach(x => Directory.Delete(x, true));
            AnswerFolders.Clear();
        }

        /// <summary>Answers the notice's button, as the end of its hide animation does.</summary>
        protected static void Press(UnityEngine.UI.Button button)
        {
            button.onClick.Invoke();
            NoticeManager.Instance.NoticeShortController.OnHideEnd();
        }
    }
}
