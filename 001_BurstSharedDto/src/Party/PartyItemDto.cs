/*
 * Response listing the user's evolution items, sanctuary evolution items and plus items. It has
 * only a multi-line ToString, built from three sections, each of which is empty when its list is
 * null.
 */
using Burst.Shared.Dto.User;
using System;
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// 強化アイテムのデータ取得を行うレスポンスクラス
    /// </summary>
    public class PartyItemDto
    {
        public UserEquipEvolutionItemListDto[] UserEquipEvolutionItemList { get; set; }
        public UserEquipEvolutionItemListDto[] UserEquipSanctuaryEvolutionList { get; set; }
        public UserEquipPlusItemListDto[] UserEquipPlusItemList { get; set; }

        public override string ToString()
        {
            // Each entry is prefixed with the section header and a newline, and a blank line
            // separates entries; for items A and B the text is the header, A, a blank line, the
            // header again, then B. An empty array also gives an empty string.
            var v =
                UserEquipEvolutionItemList != null
                ? string.Join(Environment.NewLine + Environment.NewLine, UserEquipEvolutionItemList.ToArray().Select(x => string.Concat("[UserEquipEvolutionItemList]", Environment.NewLine, x.ToString())))
                : string.Empty;

            var vs =
                UserEquipSanctuaryEvolutionList != null
                ? string.Join(Environment.NewLine + Environment.NewLine, UserEquipSanctuaryEvolutionList.ToArray().Select(x => string.Concat("[UserEquipSanctuaryEvolutionList]", Environment.NewLine, x.ToString())))
                : string.Empty;

            var p =
                UserEquipPlusItemList != null
                ? string.Join(Environment.NewLine + Environment.NewLine, UserEquipPlusItemList.ToArray().Select(x => string.Concat("[UserEquipPlusItemList]", Environment.NewLine, x.ToString())))
                : string.Empty;

            // Each section label is followed by a newline, so a null list still leaves the label
            // on its own line.
            return string.Join(Environment.NewLine,
                "########### PartyItemDto Start ###########",
                string.Format("[UserEquipEvolutionItemList]{0}", Environment.NewLine + v),
                string.Format("[UserEquipSanctuaryEvolutionList]{0}", Environment.NewLine + vs),
                string.Format("[UserEquipPlusItemList]{0}", Environment.NewLine + p),
                "########### PartyItemDto End ###########");
        }
    }
}
