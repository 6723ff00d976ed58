/*
 * Builds the logged-in state the party screens read. Character makes a DTO with its master and its
 * fusion and sell data. Deck places the given members in positions by their argument order. Login
 * stores a player past the tutorial, along with the decks and characters, in
 * GlobalObject.Instance. Tests call Login before creating the screen managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Party
{
    /// <summary>The logged-in player the party screens read from GlobalObject.</summary>
    internal static class PartyData
    {
        /// <summary>
        /// Every character, deck, deck detail and user info built here carries this uid, so all of
        /// them belong to the same player.
        /// </summary>
        public const int Uid = 777;

        /// <summary>
        /// The master's MinHp is the given hp and its MaxHp is twice that; for example, hp 120
        /// gives a MaxHp of 240.
        /// </summary>
        public static UserEquipCharacterDto Character(long id, int masterId, int rarity = 1, ElementType element = ElementType.火, int cost = 5, int hp = 100, int sellGold = 100)
        {
            return new UserEquipCharacterDto
            {
                Id = id,
                Uid = Uid,
                CharacterId = masterId,
                Level = 1,
                PlusLuck = 1,
                HitPoint = hp,
                AttackPower = 50,
                Defense = 30,
                AddTime = new DateTime(2000, 1, 1).AddMinutes(id),
                CharacterMasterDto = new CharacterMasterDto
                {
                    Id = masterId, Name = "キャラ" + masterId, Rarity = rarity, Element = element, Cost = cost,
                    MinHp = hp, MaxHp = hp * 2, MinAttack = 50, MaxAttack = 100, MinDefense = 30, MaxDefense = 60,
                    MaxPlusHp = 10, MaxPlusAttack = 10, MaxPlusDefense = 10, AttackCount = 2
                },
                FusionSellMasterDto = new CharacterFusionSellMasterDto { SellGold = sellGold, FusionExp = 10 }
            };
        }

        public static UserDeckDto Deck(int deckId, string name, params UserEquipCharacterDto[] members)
        {
            return new UserDeckDto
            {
                Uid = Uid,
                DeckId = deckId,
                Name = name,
                UserDeckDetails = members.Select((x, i) => new { x, i }).Where(y => y.x != null).Select(y => new UserDeckDetailDto
                {
                    Uid = Uid, DeckId = deckId, DeckPositionId = (DeckPosition)(y.i + 1), EquipCharacterId = y.x.Id, UserEquipCharacter = y.x
                }).ToArray()
            };
        }

        /// <summary>What the top screen leaves in GlobalObject for a player past the tutorial.</summary>
        public static void Login(UserEquipCharacterDto[] characters, UserDeckDto[] decks, long leaderEquipId, int gold = 1000)
        {
            var global = GlobalObject.Instance;
            global.Set(new TutorialUserDto { Uid = Uid, TutorialStatus = TutorialState.End },
                new UserInfoDto { Uid = Uid, Gold = gold, MaxDeckCost = 50, MaxCharacterCount = 100, LeaderEquipId = leaderEquipId },
                decks, characters);
            // The level masters start empty, with no rarity in the dictionary.
            global.LevelMasters = new Dictionary<Rarity, LevelMasterDto[]>();
            // The first deck is the current one, matching the deck id 1 that the tests build.
            global.CurrentDeckId = 1;
        }
    }
}
