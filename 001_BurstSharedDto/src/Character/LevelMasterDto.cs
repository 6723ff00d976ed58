namespace Burst.Shared.Dto.Character
{
    /// <summary>
    /// レベルマスタ情報
    /// </summary>
    public class LevelMasterDto
    {
        /// <summary>
        /// レベル
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 経験値
        /// </summary>
        public int Exp { get; set; }
    }
}
