/*
 * Pairs a trophy's master data with whether the user has earned it and, when earned, the date it
 * was earned.
 */
using System;

namespace Burst.Shared.Dto.Profile
{
    public class UserTrophyDto
    {
        //トロフィーマスターデータ
        public TrophyMasterDto TrophyMaster { get; set; }
        //取得したかどうか
        public bool IsGet { get; set; }
        //取得した日付（取得していない場合はnull）
        public DateTime? GetDate { get; set; }
    }
}
