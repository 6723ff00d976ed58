/*
 * Chooses per-device tuning from a device model string. Create maps the string to a
 * DeviceModelSettingType, then returns a new settings object for that type on every call. One
 * exact model string selects the special settings, which lower Unity's background loading priority
 * and the WWW thread priority. Any other string, null included, falls to Others and gets the
 * default settings, whose methods do nothing.
 */
namespace Core.DeviceModelSettings {
    /// <summary>
    /// 対象のデバイスモデルの対応クラスを返すファクトリーです。
    /// </summary>
    public static class DeviceModelSettingsFactory {
        #region Methods

        /// <summary>
        /// 対象のデバイスモデルの対応クラスを返します。
        /// </summary>
        /// <param name="deviceModel">デバイスモデル</param>
        /// <returns>デバイス対応クラス</returns>
        public static IDeviceModelSettings Create(string deviceModel) {
            var deviceModelSettingType = GetDeviceModelSettingType(deviceModel);
            switch (deviceModelSettingType) {
                case DeviceModelSettingType.AquosCrystal305Sh:
                    return new AquosCrystal305ShDeviceSettings();
                default:
                    return new DefaultDeviceSettings();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 指定されたデバイスモデルのデバイス対応種別を返します。
        /// </summary>
        /// <param name="deviceModel">デバイスモデル</param>
        /// <returns>デバイス対応種別</returns>
        private static DeviceModelSettingType GetDeviceModelSettingType(string deviceModel) {
            // The match is exact and case-sensitive, so a model string that differs in case or
            // spacing is treated as Others.
            switch (deviceModel) {
                case "SHARP 305SH":
                    return DeviceModelSettingType.AquosCrystal305Sh;
                default:
                    return DeviceModelSettingType.Others;
            }
        }

        #endregion
    }
}
