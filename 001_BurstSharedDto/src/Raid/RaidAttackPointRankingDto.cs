/*
 * Holds one row of the damage ranking: the joiner's uid, nickname, overall rank, total damage and
 * leader character. ToString renders the row as one line for logs.
 */
using Burst.Shared.Dto.Character;
using System.Linq;

namespace Burst.Shared.Dto.Raid
{
    /// <summary>
    /// 与ダメランキングDto
    /// </summary>
    public class RaidAttackPointRankingDto
    {
        /// <summary>参戦者UID</summary>
        public int JoinUid { get; set; }

        /// <summary>ニックネーム</summary>
        public string NickName { get; set; }

        /// <summary>全体の中でのランク</summary>
        public int Rank { get; set; }

        /// <summary>総与ダメ</summary>
        public int TotalAttackPoint { get; set; }

        /// <summary>リーダーキャラ情報</summary>
        public UserEquipCharacterDto LeaderCharacter { get; set; }

        /// <summary>
        /// ログ用ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Pieces are joined by single spaces between start and end markers. string.Format
            // writes a null NickName or LeaderCharacter as an empty value after the colon, for
            // example "NickName:". The leader character is printed through its own ToString.
            return string.Join(" ",
                                "########### RaidAttackPointRankingDto Start ###########",
                                string.Format("JoinUid:{0}", JoinUid),
                                string.Format("NickName:{0}", NickName),
                                string.Format("Rank:{0}", Rank),
                                string.Format("TotalAttackPoint:{0}", TotalAttackPoint),
                                string.Format("LeaderCharacter:{0}", LeaderCharacter),
                                "########### RaidAttackPointRankingDto End ###########"
                                );
        }
    }
}
