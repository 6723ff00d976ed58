/*
 * Returned when a sanctuary is entered. It holds the sanctuary type, its end time, app settings,
 * and an error code with a message.
 */
namespace Burst.Shared.Dto.Quest
{
    using System;
    using static Burst.Shared.Common.AppCode;
    using Burst.Shared.Dto.Configuration;

    /// <summary>聖域に侵入したときに返すディスパッチクラス</summary>
    public class SanctuaryTopDto : IApiResultDto
    {
        public GvGSanctuaryType SanctuaryType { get; set; }

        public DateTime SanctuaryEndDate { get; set; }

        public FlexibleAppSettingsItem FlexibleAppSettingsItem { get; set; }

        public BattleApiErrorCode ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Only three values go into the tokens: the type cast to int, the end date as Ticks, and
        /// the settings object. ErrorCode and ErrorMessage are not included.
        /// </summary>
        public object[] TokenProperties()
        {
            return new object[] {(int) this.SanctuaryType, this.SanctuaryEndDate.Ticks, this.FlexibleAppSettingsItem};
        }
    }
}
