/*
 * Pairs a GvG id with a notice date and renders both on one line.
 */
using System;

namespace Burst.Shared.Dto.GvG
{
    public class GvGNoticeDto
    {
        public int GvGId { get; set; }

        public DateTime NoticeDate { get; set; }

        #region Override Methods

        /// <summary>
        /// NoticeDate prints as raw Ticks, so the output does not depend on culture-specific date
        /// formatting.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" "
                , "########### GvGNoticeDto Start ###########"
                , string.Format("GvGId:{0}", this.GvGId)
                , string.Format("NoticeDate:{0}", this.NoticeDate.Ticks)
                , "########### GvGNoticeDto End ###########"
                );
        }

        #endregion
    }
}
