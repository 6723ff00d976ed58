/*
 * Holds a latitude/longitude pair serialized under the short JSON keys "la" and "lo". It builds
 * the current position from one of three sources and measures the great-circle distance between
 * two positions.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Assets.Scripts.Components.Common;
using Assets.Scripts.Configuration;

namespace Assets.Scripts.Core {
    [Serializable]
	public class GeoLocation {
        // Dummy location
        private const float DummyLatitude = 35.69091f;
        private const float DummyLongitude = 139.7005f;

        public GeoLocation() {}
        
        public GeoLocation(float latitude, float longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public static GeoLocation GetGeoLocation() {
            // Validation is required even when an override or the dummy location would be used, so
            // this throws first in every case.
            if (!LocationServiceManager.Validated) {
                throw new ApplicationException("Validation required.");
            }

            // The client-settings override comes first, then the dummy constant, then the device's
            // last location reading.
            if (ClientSettings.IsOverrideLocation())
            {
                return new GeoLocation(ClientSettings.GetLatitude(), ClientSettings.GetLongitude());
            }

            if (SingletonMonoBehaviour<GlobalObject>.Instance.UseDummyLocation)
            {
                return new GeoLocation(DummyLatitude, DummyLongitude);
            }

            // lastData is the most recent reading from Unity's location service, not a fresh fix.
            var lastData = Input.location.lastData;
            return new GeoLocation(lastData.latitude, lastData.longitude);
        }


        /// <summary>
        /// 緯度
        /// </summary>
        [JsonProperty("la")]
        public float Latitude { set; get; }

        /// <summary>
        /// 経度
        /// </summary>
        [JsonProperty("lo")]
        public float Longitude { set; get; }

        /// <summary>
        /// 距離を測る
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public float GetDistanceTo(GeoLocation other)
        {
            // 値が有効な数値でなければ例外
            if (float.IsNaN(Latitude) || float.IsNaN(Longitude) || float.IsNaN(other.Latitude) || float.IsNaN(other.Longitude))
            {
                // NaN in either point stops here, and a null other fails earlier with
                // NullReferenceException.
                throw new ArgumentException("緯度または経度が有効な数値ではありません。");
            }

            var earthRadius = 6376500; // 地球の半径

            // ラジアンに変換
            var lat1 = this.Latitude * (Mathf.PI / 180);
            var long1 = this.Longitude * (Mathf.PI / 180);
            var lat2 = other.Latitude * (Mathf.PI / 180);
            // deltaLongitude holds the longitude difference, as the formula below uses it.
            var deltaLongitude = other.Longitude * (Mathf.PI / 180) - long1;

            // Haversine formula: a is the squared half-chord between the points and c the central
            // angle in radians. Two equator points 1 degree of longitude apart give c ≈ 0.017453,
            // about 111,291 after scaling by earthRadius, in the units of that radius.
            var a = Mathf.Pow(Mathf.Sin((lat2 - lat1) / 2), 2) + Mathf.Cos(lat1) * Mathf.Cos(lat2) * Mathf.Pow(Mathf.Sin(deltaLongitude / 2), 2);
            var c = 2 * Mathf.Atan2(Mathf.Sqrt(a), Mathf.Sqrt(1 - a));

            return earthRadius * c;
        }
		
		public override string ToString () {
			return String.Join(
				Environment.NewLine,
		        String.Format("Latitude :{0}", Latitude),
		        String.Format("Longitude :{0}", Longitude)
			);
		}
    }
}
