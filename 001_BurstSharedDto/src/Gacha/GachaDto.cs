/*
 * Pairs a gacha's master data with its image IDs and the asset bundle name used by its detail
 * screen.
 */
namespace Burst.Shared.Dto.Gacha
{
    public class GachaDto
    {
        public GachaMasterDto GachaMaster { get; set; } //ガチャ情報
        public int[] ImageIds { get; set; } //イメージID
        public string DetailAssetBundleName { get; set; } //詳細画面のアセットバンドル名
    }
}
