using System.Collections.Generic;

namespace Burst.Shared.Dto.Login
{
    /// <summary>
    /// ログインボーナス一覧 DTO
    /// </summary>
    public class LoginBonusDto
    {
        //トータルログイン
        public int TotalLogin { get; set; }
        //連続ログイン
        public int CurrentLoginCount { get; set; }
        //連続ログインのログインボーナス
        public List<LoginBonusRewardDto> ContinuousRewardDtos { get; set; }
        //累積ログインのログインボーナス
        public List<LoginBonusRewardDto> ElapsedDaysRewardDtos { get; set; }
        //月パスログインボーナス
        public LoginBonusRewardDto MonthlyPassRewardDto { get; set; }
    }
}
