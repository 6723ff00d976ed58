/*
 * Records a team id and the time at which that team is to be revived. Because the setters are
 * private, the constructor is the only place these values are set.
 */
using System;

namespace Burst.Shared.Dto.GvG
{
    public class GvGSecondAllDeadDto
    {
        public GvGSecondAllDeadDto(long teamId, DateTime revivalDate)
        {
            TeamId = teamId;
            RevivalDate = revivalDate;
        }

        /// <summary>
        /// チームＩＤ
        /// </summary>
        public long TeamId { get; private set; }

        /// <summary>
        /// 蘇生を受ける日時
        /// </summary>
        public DateTime RevivalDate { get; private set; }
    }
}
