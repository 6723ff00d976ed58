using System.IO;
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using Burst.Tests.Common;
using Burst.Tests.Start;
using Photon.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.GvG
{
    /// <summary>
    /// The program started up to its TopScene request as the common part's tests start it, then the
    /// server answering from this part's data, the Photon cloud empty, each scene's navigator settings
    /// and a team member (uid 1001) signed in with one party.
    /// </summary>
    public abstract class GvGHost : CommonHost
    {
        public const int Uid = 1001;

        public static new string DataRoot { get; } = Path.Combine(Path.GetDirectoryName(StartHost.DataRoot), "..", "GvG", "data");

        protected static void BeginOnGvGData()
        {
            PhotonCloud.Reset();
            Begin();
            StartHost.Serve(DataRoot);
            Player.SceneLoadRequested += SceneSettings;
            GlobalObject.Instance.Set(
                new TutorialUserDto { Uid = Uid, TutorialStatus = TutorialState.End },
                new UserInfoDto { Uid = Uid, Nickname = "テスター", Rank = 12, ActionPoint = 30, MaxActionPoint = 50, MaxCharacterCount = 100, GachaPoint = 1000 },
                new[] { Deck(1) },
                Deck(1).UserDeckDetails.Select(x => x.UserEquipCharacter).ToArray());
            Player.Step();
        }

        /// <summary>A party of two: the swordsman (character 7) leads at position 1.</summary>
        protected static UserDeckDto Deck(int deckId)
        {
            return new UserDeckDto
            {
                Uid = Uid, DeckId = deckId, Name = "パーティ" + deckId,
                UserDeckDetails = new[]
                {
                    Detail(deckId, 2, 502, 8, "弓使い"),
                    Detail(deckId, 1, 501, 7, "剣士"),
                }
            };
        }

        private static UserDeckDetailDto Detail(int deckId, int position, long equipId, int characterId, string name)
        {
            return new UserDeckDetailDto
            {
                Uid = Uid, DeckId = deckId, DeckPositionId = (DeckPosition)position, EquipCharacterId = equipId,
                UserEquipCharacter = new UserEquipCharacterDto
                {
                    Id = equipId, CharacterId = characterId, Level = 10, HitPoint = 300, AttackPower = 100, Defense = 50,
                    CharacterMasterDto = new CharacterMasterDto { Id = characterId, Name = name, Rarity = 3, Element = ElementType.火, Cost = 5 }
                }
            };
        }

        /// <summary>Each scene holds its navigator settings.</summary>
        private static void SceneSettings(string scene)
        {
            new GameObject("GlobalNavigatorSettings").AddComponent<GlobalNavigatorSettings>();
        }

        public override void Dispose()
        {
            Player.SceneLoadRequested -= SceneSettings;
            base.Dispose();
            PhotonCloud.Reset();
        }
    }
}
