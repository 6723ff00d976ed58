using UnityEngine;

namespace Core.DeviceModelSettings {
    /// <summary>
    /// デフォルトのデバイス対応クラスです。
    /// </summary>
    public class DefaultDeviceSettings : IDeviceModelSettings {
        #region Methods

        /// <summary>
        /// デバイス対応処理を反映します。
        /// </summary>
        public void StartUpSetting() {
        }

        /// <summary>
        /// デバイス対応処理を反映します。
        /// </summary>
        /// <param name="www">WWW</param>
        public void WwwSetting(WWW www) {
        }

        #endregion
    }
}
