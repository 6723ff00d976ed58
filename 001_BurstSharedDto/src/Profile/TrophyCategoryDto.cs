/*
 * Groups a user's trophies under one trophy category with the category's completion rate, and
 * derives a completion flag from that rate.
 */
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Profile
{
    public class TrophyCategoryDto
    {
        //カテゴリー
        public TrophyCategory TrophyCategory { get; set; }
        //ユーザートロフィー一覧
        public UserTrophyDto[] UserTrophys { get; set; }

        /// <summary>
        /// 達成率
        /// </summary>
        public int CompRate { get; set; }

        /// <summary>
        /// 達成フラグ
        /// </summary>
        public bool IsComp
        {
            get
            {
                // CompRate is treated as a percentage, so any value of 100 or more counts as
                // complete. For example, 99 gives false, while 100 or 120 give true.
                return CompRate >= 100;
            }
        }
    }
}
