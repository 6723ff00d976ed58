/*
 * Wraps a single news ID for a post request, giving it as a one-element token array and as a
 * one-line text form.
 */
using System.Linq;

namespace Burst.Shared.Dto.News
{
    /// <summary>
    /// お知らせParameter
    /// </summary>
    public class NewsParameter : IPostParameter
    {
        /// <summary>
        /// お知らせID
        /// </summary>
        public int Id { get; set; }

        public override string ToString()
        {
            // Parts are joined with spaces rather than newlines, so the banners and "Id:5" for Id
            // 5 stay on one line.
            return string.Join(
                " ",
                "########### NewsParameter Start ###########",
                $"Id:{Id}",
                "########### NewsParameter End ###########");
        }

        public object[] TokenProperties()
        {
            return new object[]
            {
                Id
            };
        }
    }
}
