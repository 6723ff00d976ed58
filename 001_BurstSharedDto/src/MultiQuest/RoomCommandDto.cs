namespace Burst.Shared.Dto.MultiQuest
{
    /// <summary>
    /// ルーム用のコマンドのDTO
    /// </summary>
    public class RoomCommandDto
    {
        /// <summary>
        /// HP
        /// </summary>
        public int Hoge { get; set; }
    }
}
