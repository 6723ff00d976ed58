/*
 * Sends a team id and a uid. ToString prints them on separate labelled lines between start and end
 * markers, and TokenProperties returns the id first and then the uid.
 */
using System;
using System.Linq;

namespace Burst.Shared.Dto.Team
{
	public class TeamParameter : IPostParameter
	{
        /// <summary>
        /// チームID
        /// </summary>
        public long TeamId { get; set; }

        public int Uid { get; set; }

		public override string ToString()
		{
            return string.Join(Environment.NewLine
				, "########### TeamParameter Start ###########"
				, string.Format("TeamId:{0}", this.TeamId)
				, string.Format("Uid:{0}", this.Uid) 
				, "########### TeamParameter End ###########");
		}

		public object[] TokenProperties()
		{
            return new object[]
            {
                this.TeamId,
                this.Uid,
            };
		}
	}
}
