/*
 * Bundles a team box gacha's members, master data, items and execution counters, and renders only
 * the member list as text through ToString.
 */
using System;
using System.Linq;


namespace Burst.Shared.Dto.TeamBoxGacha
{
    /// <summary>
    /// チームボックスガチャDtoクラス
    /// </summary>
    public class TeamBoxGachaDto
    {
        /// <summary>
        /// チームガチャメンバーDtoクラス配列
        /// </summary>
        public TeamBoxGachaMemberDto[] TeamMembers { get; set; }

        /// <summary>
        /// チームボックスガチャマスタDtoクラス
        /// </summary>
        public TeamBoxGachaMasterDto Master { get; set; }

        /// <summary>
        /// チームボックスガチャアイテムDtoクラス配列
        /// </summary>
        public TeamBoxGachaItemDto[] Items { get; set; }

        /// <summary>
        /// 実行回数（MAX回数）
        /// </summary>
        public int TotalGachaExecCount { get; set; }

        /// <summary>
        /// 残りガチャ実施回数
        /// </summary>
        public int RemainingExecCount { get; set; }

        public override string ToString()
        {
            // A null TeamMembers yields an empty string; otherwise each member is prefixed by
            // [TeamMember] and a newline and members are separated by a blank line, so two members
            // give two labelled blocks with one empty line between them.
            var teamMembers = TeamMembers == null ? string.Empty :
                string.Join(Environment.NewLine + Environment.NewLine, TeamMembers.Select(x => $"[TeamMember]{Environment.NewLine + x.ToString()}").ToArray());

            // Master, Items and both counters do not appear in this text.
            return String.Join(
                Environment.NewLine,
                "########### TeamBoxGachaDto Start ###########",
                $"[TeamMembers]{Environment.NewLine + teamMembers}",
                "########### TeamBoxGachaDto End ###########"
                );
        }
    }
}
