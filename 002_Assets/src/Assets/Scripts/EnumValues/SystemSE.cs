/*
 * Implicit values from 0; スターゲット is set to 3, and the members after it follow on from 4.
 */
namespace Assets.Scripts.EnumValues
{
    public enum SystemSE
    {
        ボタン,
        ポップアップ開く,
        ポップアップ閉じる,
        アイテムゲット,
        スターゲット = 3,
        ゲージ,
        フリック,
        バードサウンド,
    }
}
