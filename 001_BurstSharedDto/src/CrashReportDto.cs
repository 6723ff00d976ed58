/*
 * Carries one crash report: when it happened, the user and device it came from, and its content.
 */
using System;

namespace Burst.Shared.Dto
{
    /// <summary>クラッシュレポートのDTO</summary>
    public class CrashReportDto
    {
        /// <summary>
        /// As a DateTimeOffset, the timestamp keeps the sender's UTC offset.
        /// </summary>
        public DateTimeOffset Timestamp { get; set; }
        public int Uid { get; set; }
        public string DeviceGuid { get; set; }
        public string DeviceModel { get; set; }
        public string OperatingSystem { get; set; }
        public string Content { get; set; }
    }
}
