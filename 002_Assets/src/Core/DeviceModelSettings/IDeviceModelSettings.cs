using UnityEngine;

namespace Core.DeviceModelSettings {
    /// <summary>
    /// 端末モデルごとの対応処理です。
    /// </summary>
    public interface IDeviceModelSettings {
        /// <summary>
        /// 起動時の対応処理を反映します。
        /// </summary>
        void StartUpSetting();

        /// <summary>
        /// 通信ごとの対応処理を反映します。
        /// </summary>
        void WwwSetting(WWW www);
    }
}
