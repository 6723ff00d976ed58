/*
 * Describes one help detail entry by category, subcategory and name, and renders it as a
 * multi-line text block for logging.
 */
using System;
using System.Linq;

namespace Burst.Shared.Dto.Help
{
    public class HelpDetailDto
    {
        public int Category { get; set; }
        public int SubCategory { get; set; }
        public String Name { get; set; }

        public override string ToString()
        {
            // Joins with Environment.NewLine so that each field sits on its own line between the
            // start and end marker lines; string.Format prints a null Name as an empty value.
            return String.Join(Environment.NewLine, new[] 
            {
                "########### HelpDetailDto Start ###########",
                String.Format("Category:{0}", Category),
                String.Format("SubCategory:{0}", SubCategory),
                String.Format("Name:{0}", Name),
                "########### HelpDetailDto End ###########"
            });
        }
    }
}
