namespace Burst.Shared.Dto.TeamBoxGacha
{
    /// <summary>
    /// チームボックスガチャマスタDto
    /// </summary>
    public class TeamBoxGachaMasterDto
    {
        /// <summary>
        /// Masterのjson文字列を返却
        /// </summary>
        public string Master { get; set; }
    }
}
