/*
 * Describes one player's entry in a raid battle. It holds the raid, user and deck ids, exp and
 * gold rates, hit points and attack totals, and result fields that may be unset. It also holds the
 * player's rank, nickname, leader character and three item lists. ToString builds a single line
 * from these. Each item list is sorted and prefixed, unset nullable values get a fallback, and
 * nested objects add their own text.
 */
namespace Burst.Shared.Dto.Raid
{
    using System;
    using System.Linq;
    using Burst.Shared.Dto.Character;
    using Burst.Shared.Dto.Common;

    public class UserRaidBattleMemberDto
    {
        /// <summary>
        /// RaidId is a long, while the user and deck ids are ints.
        /// </summary>
        public long RaidId { get; set; }
        public int  JoinUid { get; set; }
        public int  DeckId  { get; set; }

        public int ExpUpRate  { get; set; }
        public int GoldUpRate { get; set; }

        public int HitPoint         { get; set; }
        public int MaxHitPoint      { get; set; }
        public int MaxAttackPoint   { get; set; }
        public int TotalAttackPoint { get; set; }

        /// <summary>
        /// These four values are nullable, so they can be left unset until the battle produces
        /// them.
        /// </summary>
        public DateTime? EscapeTime { get; set; }
        public int?      Ranking    { get; set; }
        public bool?     MvpFlg     { get; set; }
        public bool?     LastAtkFlg { get; set; }

        public bool IsLose { get; set; }

        public int    Rank    { get; set; }
        public string NickName { get; set; }

        public UserEquipCharacterDto LeaderCharacterDto { get; set; }

        public ItemDto[] LuckItems        { get; set; }
        public ItemDto[] RareSoulItems    { get; set; }
        public ItemDto[] RareTreasureItems { get; set; }

        public override string ToString()
        {
            // Null and empty lists both give an empty string. Items are sorted by Uid, then
            // EquipCategory, then ItemId, so later keys only decide ties. For example, uids 4 and
            // 2 print as [LuckItems]-text for 2, then for 4.
            string luckItemStr = this.LuckItems != null && this.LuckItems.Any()
                                     ? string.Join(" ", this.LuckItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[LuckItems]-" + x.ToString()).ToArray())
                                     : string.Empty;

            // Uses the same empty check and three-key sort as the luck items, with a
            // [RareSoulItems]- prefix.
            string rareSoulItemStr = this.RareSoulItems != null && this.RareSoulItems.Any()
                                         ? string.Join(" ", this.RareSoulItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[RareSoulItems]-" + x.ToString()).ToArray())
                                         : string.Empty;

            // Uses the same rule again with a [RareTreasureItems]- prefix, so the three lists can
            // be told apart in the joined text.
            string rareTreasureItemStr = this.RareTreasureItems != null && this.RareTreasureItems.Any()
                                             ? string.Join(" ", this.RareTreasureItems.OrderBy(x => x.Uid).ThenBy(x => x.EquipCategory).ThenBy(x => x.ItemId).Select(x => "[RareTreasureItems]-" + x.ToString()).ToArray())
                                             : string.Empty;


            var list = new[] {"########### UserRaidBattleMemberDto Start ###########",
                              string.Format("RaidId:{0}", this.RaidId),
                              string.Format("JoinUid:{0}", this.JoinUid),
                              string.Format("DeckId:{0}", this.DeckId),
                              string.Format("ExpUpRate:{0}", this.ExpUpRate), string.Format("GoldUpRate:{0}", this.GoldUpRate),
                              string.Format("HitPoint:{0}", this.HitPoint), string.Format("MaxHitPoint:{0}", this.MaxHitPoint),
                              string.Format("MaxAttackPoint:{0}", this.MaxAttackPoint), string.Format("TotalAttackPoint:{0}", this.TotalAttackPoint),
                              string.Format("EscapeTime:{0}", this.EscapeTime.HasValue ? this.EscapeTime.Value.Ticks : 0), string.Format("Ranking:{0}", this.Ranking.HasValue ? this.Ranking.Value : 0),
                              string.Format("MvpFlg:{0}", this.MvpFlg.HasValue), string.Format("LastAtkFlg:{0}", this.LastAtkFlg.HasValue),
                              string.Format("IsLose:{0}", this.IsLose),
                              string.Format("Rank:{0}", this.Rank),
                              string.Format("LeaderCharacterDto:{0}", this.LeaderCharacterDto),
                              string.Format("LuckItems:{0}", luckItemStr),
                              string.Format("RareSoulItems:{0}", rareSoulItemStr),
                              string.Format("RareTreasureItems:{0}", rareTreasureItemStr),
                              "########### UserRaidBattleMemberDto End ###########"};

            return string.Join(" ", list);
        }
    }
}
