using System.Collections.Generic;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Profile
{
    /// <summary>
    /// トロフィー情報DTO
    /// </summary>
    public class TrophyDto
    {
        /// <summary>
        /// プレイヤーID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// ニックネーム
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// トロフィーカテゴリ情報
        /// </summary>
        public TrophyCategoryDto[] TrophyCategorys { get; set; }

        /// <summary>
        /// トロフィーグレードによる獲得数
        /// </summary>
        public Dictionary<TrophyGrade, int> TrophyGetCountDict { get; set; }
    }
}
