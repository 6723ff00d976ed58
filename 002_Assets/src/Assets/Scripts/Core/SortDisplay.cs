/*
 * Twelve members with implicit values 0 to 11, in declaration order.
 */
namespace Assets.Scripts.Core
{
    public enum SortDisplay
    {
        入手順,
        レア度,
        攻撃力,
        防御力,
        HP,
        Cost,
        Lv,
        属性,
        Luck,
        スキル,
        パッシブスキル,
        バーストゲージ回復
    }
}
