/*
 * Declares the device model kinds for device model settings.
 */
namespace Core.DeviceModelSettings {
    /// <summary>
    /// デバイス対応種別です。
    /// </summary>
    public enum DeviceModelSettingType {
        Others,
        AquosCrystal305Sh,
    }
}
