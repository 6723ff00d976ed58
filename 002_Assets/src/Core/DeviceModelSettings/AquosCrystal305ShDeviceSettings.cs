using UnityEngine;

namespace Core.DeviceModelSettings {
    /// <summary>
    /// AQUOS CRYSTAL 305SHのデバイス対応クラスです。
    /// </summary>
    public class AquosCrystal305ShDeviceSettings : IDeviceModelSettings {
        #region Methods

        /// <summary>
        /// デバイス対応処理を反映します。
        /// </summary>
        public void StartUpSetting() {
            // Lowers Unity's background asset-loading priority for the whole app on this model.
            // This takes less main-thread time per frame, but loads take longer.
            Application.backgroundLoadingPriority = ThreadPriority.Low;
        }

        /// <summary>
        /// デバイス対応処理を反映します。
        /// </summary>
        /// <param name="www">WWW</param>
        public void WwwSetting(WWW www) {
            // Applies the same low priority to each WWW download passed in. It must be called on
            // every request, because it is not a global setting.
            www.threadPriority = ThreadPriority.Low;
        }

        #endregion
    }
}
