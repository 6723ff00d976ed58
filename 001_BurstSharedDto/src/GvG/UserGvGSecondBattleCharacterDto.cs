/*
 * Holds one character in a user's second-round deck: matching, team and user ids, deck position,
 * character id, name and element, current and maximum HP, attack and defense.
 * UserGvGSecondBattleMemberDto lists these and orders them by deck position when it prints.
 */
namespace Burst.Shared.Dto.GvG
{
    /// <summary>
    /// 2回戦バトルキャラクター情報
    /// </summary>
    public class UserGvGSecondBattleCharacterDto
    {
        public long SecondMatchingId { get; set; }
        public long TeamId { get; set; }
        public int Uid { get; set; }
        public Burst.Shared.Common.AppCode.DeckPosition DeckPositionId { get; set; }
        public int CharacterId { get; set; }
        public string CharacterName { get; set; }
        public Burst.Shared.Common.AppCode.ElementType CharacterElement { get; set; }
        public int HitPoint { get; set; }
        public int MaxHitPoint { get; set; }
        public int Attack { get; set; }
        public int Defense { get; set; }

        public override string ToString()
        {
            // DeckPositionId and CharacterElement print as integers, not enum names. The line
            // therefore carries the same value whatever the enum members are called. The other
            // fields print in declaration order.
            return string.Join(" ",
                "########### UserGvGSecondBattleCharacterDto Start ###########",
                string.Format("SecondMatchingId:{0}", SecondMatchingId),
                string.Format("TeamId:{0}", TeamId),
                string.Format("Uid:{0}", Uid),
                string.Format("DeckPositionId:{0}", (int)DeckPositionId),
                string.Format("CharacterId:{0}", CharacterId),
                string.Format("CharacterName:{0}", CharacterName),
                string.Format("CharacterElement:{0}", (int)(CharacterElement)),
                string.Format("HitPoint:{0}", HitPoint),
                string.Format("MaxHitPoint:{0}", MaxHitPoint),
                string.Format("Attack:{0}", Attack),
                string.Format("Defense:{0}", Defense),
                "########### UserGvGSecondBattleCharacterDto End ###########"
            );
        }
    }
}
