/*
 * Carries the difference between server and device time, in seconds, for using AP or a ticket;
 * TokenProperties returns that single value.
 */
namespace Burst.Shared.Dto.Quest
{
    /// <summary> APもしくはチケット使用のパラメーター </summary>
    public class UseApOrTicketParameter : IPostParameter
    {
        public UseApOrTicketParameter(int timestamp)
        {
            Timestamp = timestamp;
        }

        /// <summary>
        /// サーバー時刻と端末時刻の差(秒)
        /// </summary>
        public int Timestamp { get; set; }

        public object[] TokenProperties()
        {
            return new object[] { Timestamp };
        }
    }
}
