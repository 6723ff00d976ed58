using System;

namespace Burst.Shared.Dto.Sample
{
    /// <summary>
    /// サンプルDtoクラス
    /// </summary>
    public class SampleParameter
    {
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// ADD_TIME
        /// </summary>
        public DateTimeOffset AddTime { get; set; }
        /// <summary>
        /// UPDATE_TIME
        /// </summary>
        public DateTimeOffset UpdateTime { get; set; }
    }
}
