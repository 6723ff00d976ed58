/*
 * Sends a team id and a team name. ToString prints a multi-line block framed by start and end
 * markers, with one labelled field per line. TokenProperties returns the id first and then the
 * name.
 */
using System;
using System.Linq;

namespace Burst.Shared.Dto.Team
{
	public class TeamChangeNameParameter : IPostParameter
	{
        /// <summary>
        /// チームID
        /// </summary>
        public long TeamId { get; set; }

        /// <summary>
        /// チーム名
        /// </summary>
        public string TeamName { get; set; }

        public override string ToString()
        {
            return string.Join(Environment.NewLine
                , "########### TeamChangeNameParameter Start ###########"
                , string.Format("TeamId:{0}", this.TeamId)
                , string.Format("TeamName:{0}", this.TeamName)
                , "########### TeamChangeNameParameter End ###########");
        }

		public object[] TokenProperties()
		{
            return new object[] 
            {
                this.TeamId,
                this.TeamName,
            };
		}
	}
}
