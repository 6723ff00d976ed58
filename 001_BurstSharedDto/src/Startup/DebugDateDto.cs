using System;

namespace Burst.Shared.Dto.Startup
{
    /// <summary>
    /// App UI DebugFunction DateTime DTO
    /// </summary>
    public class DebugDateDto
    {
        /// <summary>
        /// Debug時間を使用するか
        /// </summary>
        public bool IsDebugDate { get; set; }
        /// <summary>
        /// Debug時間
        /// </summary>
        public DateTime DebugDate { get; set; }
    }
}
