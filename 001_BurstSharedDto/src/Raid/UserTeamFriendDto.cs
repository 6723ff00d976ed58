/*
 * Holds the uids of a player's team members and friends as two int arrays, and writes both as a
 * single text line.
 */
namespace Burst.Shared.Dto.Raid
{
    using System.Linq;

    /// <summary>チーム＆フレンド情報</summary>
    public class UserTeamFriendDto
    {
        /// <summary>チームメンバー</summary>
        public int[] TeamUids { get; set; }

        /// <summary>フレンドメンバー</summary>
        public int[] FriendUids { get; set; }

        public override string ToString()
        {
            // Uids are sorted ascending and each one gets its own prefix, so { 9, 4 } gives
            // [TeamUids] 4 [TeamUids] 9. A null array gives an empty string.
            string teamUidStr = this.TeamUids != null
                                    ? string.Join(" ", this.TeamUids.OrderBy(x => x).Select(x => "[TeamUids] " + x.ToString()).ToArray())
                                    : string.Empty;

            string friendUidStr = this.FriendUids != null
                                      ? string.Join(" ", this.FriendUids.OrderBy(x => x).Select(x => "[FriendUids] " + x.ToString()).ToArray())
                                      : string.Empty;

            var list = new[] {"########### UserTeamFriendDto Start ###########",
                              string.Format("TeamUids:{0}", teamUidStr),
                              string.Format("[FriendUids]{0}", " " + friendUidStr),
                              "########### UserTeamFriendDto End ###########"};

            return string.Join(" ", list);
        }
    }
}
