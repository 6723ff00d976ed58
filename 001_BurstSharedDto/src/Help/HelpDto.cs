/*
 * Describes one help category by its name and its detail entries, and flattens the whole tree into
 * space-separated text for logging.
 */
using System.Linq;

namespace Burst.Shared.Dto.Help
{
    public class HelpDto
    {
        public int Category { get; set; } //ヘルプカテゴリー
        public string Name { get; set; } //ヘルプ名
        public HelpDetailDto[] HelpDetails { get; set; } //ヘルプ詳細マスター

        public override string ToString()
        {
            // A null HelpDetails array gives an empty string. Otherwise each detail's multi-line
            // dump gets a [HelpDetails] prefix and the dumps are joined with spaces, so the
            // newlines inside HelpDetailDto's output stay in the result.
            var helpDetails = HelpDetails == null
                ? string.Empty
                : string.Join(" ", HelpDetails.Select(x => "[HelpDetails] " + x.ToString()).ToArray());
            // The section label is followed directly by the detail text, so when details exist the
            // label appears once for the section and again before each detail.
            return string.Join(" ", new[]
            {
                "########### HelpDto Start ###########",
                string.Format("Category:{0}", Category),
                string.Format("Name:{0}", Name),
                string.Format("[HelpDetails]{0}", helpDetails),
                "########### HelpDto End ###########",
            });
        }

    }
}
