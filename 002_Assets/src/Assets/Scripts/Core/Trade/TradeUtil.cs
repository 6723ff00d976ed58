/*
 * Checks that at least one trade item is selected and tells the user when none is.
 */
using System.Linq;

namespace Assets.Scripts.Core.Trade
{
    public static class TradeUtil
    {
        public static bool ExistsSelectItem(int count)
        {
            if (0 < count)
            {
                return true;
            }

            // Zero or negative counts show a short notice and return false.
            NoticeManager.Instance.CreateNoticeShort(
                "トレード品未選択",
                string.Join(System.Environment.NewLine, "トレードに出すアイテムが", "何も選択されていません。")
                );

            return false;
        }
    }
}
