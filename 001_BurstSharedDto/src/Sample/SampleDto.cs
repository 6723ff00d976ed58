namespace Burst.Shared.Dto.Sample
{
    /// <summary>
    /// サンプルDtoクラス
    /// </summary>
    public class SampleDto
    {
        /// <summary>
        /// サンプルデータ
        /// </summary>
        public string SampleData { get; set; }

    }
}
