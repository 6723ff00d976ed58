/*
 * Defines the JSON shapes stored as Photon custom properties for trading.
 * TradePhotonRoomProperties wraps the host's TradePhotonPlayerProperties for room search, and
 * TradePhotonPlayerProperties describes one user. The JsonProperty keys are what is stored, so C#
 * names can change freely, but changing a key breaks reading data written under the old one.
 */
using static Burst.Shared.Common.AppCode;
using Newtonsoft.Json;
using Assets.Scripts.Core;

namespace Assets.Scripts.Components.TradeSceneName.PhotonVersion
{
    [System.Serializable]
    public class TradePhotonRoomProperties
    {
        /// <summary>
        /// SearchRooms reads Host.Location to measure each room's distance from the searching
        /// player.
        /// </summary>
        [JsonProperty("host")]
        public TradePhotonPlayerProperties Host { get; set; }
    }

    [System.Serializable]
    public class TradePhotonPlayerProperties
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        [JsonProperty("uid")]
        public int Uid { get; set; }
        /// <summary>
        /// ニックネーム
        /// </summary>
        [JsonProperty("nick")]
        public string Nickname { get; set; }
        /// <summary>
        /// リーダーキャラ
        /// </summary>
        [JsonProperty("lead")]
        public int LeaderId { get; set; }
        /// <summary>
        /// 属性
        /// </summary>
        [JsonProperty("el")]
        public ElementType ElementType { get; set; }
        /// <summary>
        /// 位置情報
        /// </summary>
        [JsonProperty("loca")]
        public GeoLocation Location { get; set; }
    }
}
