/*
 * Maps an age category to a fixed charging cap, with smaller caps for the younger categories.
 */
namespace Assets.Scripts.Core.ShopUtil
{
    public static class ShopUtil
    {
        /// <summary>
        /// 年代ごとのチャージ上限額を取得する。
        /// </summary>
        /// <param name="ageCategory"></param>
        /// <returns></returns>
        public static int GetChargingLimit(AgeCategory ageCategory)
        {
            switch (ageCategory)
            {
                case AgeCategory.Under16:
                    return 5000;
                case AgeCategory.Between16And19:
                    return 20000;
                // Over20 and any unlisted category both get int.MaxValue, which in effect means no
                // cap.
                case AgeCategory.Over20:
                    return int.MaxValue;
                default:
                    return int.MaxValue;
            }
        }
    }
}
