/*
 * Describes one shop product: its ids, name, price, the equipment and count it gives, its order,
 * purchase terms and purchasability, set names, image path and gacha settings. It works as both a
 * result and a request. Its token values are also folded into ShopDto's token.
 */
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Shop
{
    /// <summary>
    /// ショップ詳細情報DTO
    /// </summary>
    public class ShopDetail : IApiResultDto, IPostParameter
    {
        /// <summary>ショップID</summary>
        public int ShopId { get; set; }

        /// <summary>プロダクトID</summary>
        public string ProductId { get; set; }

        /// <summary>名称</summary>
        public string Name { get; set; }

        /// <summary>課金金額</summary>
        public int Price { get; set; }

        /// <summary>装備カテゴリ</summary> 
        public int EquipCategory { get; set; }

        /// <summary>装備ID</summary> 
        public int EquipId { get; set; }

        /// <summary>個数</summary> 
        public int Num { get; set; }

        /// <summary>並び順</summary> 
        public int Order { get; set; }

        /// <summary>購入条件タイプ</summary>
        public int TermsOfPurchaseType { get; set; }

        /// <summary>購入可能状態 ※クライアントでアイテム未所持チェックは行わない事</summary>
        public CanPurchaseResult CanPurchase { get; set; }

        /// <summary>アイテムセット名</summary>
        public string[] ItemSetNames { get; set; }

        /// <summary>期間限定ショップの画像のパス</summary>
        public string LimitedImagePath { get; set; }

        /// <summary>ガチャ排出の回数</summary>
        public int DropGachaNum { get; set; }

        /// <summary>ガチャ排出のレアリティ</summary>
        public int DropGachaRarity { get; set; }

        /// <summary>
        /// トークン生成時の検証対象プロパティ
        /// </summary>
        /// <returns></returns>
        public object[] TokenProperties()
        {
            // Only the ids, equipment, count, price, purchase terms and purchasability are
            // included. Name, Order, ItemSetNames, LimitedImagePath and the gacha values are left
            // out. CanPurchase is cast to int. The order, with Price after Num, is fixed and
            // always gives 8 values.
            return new object[] {ShopId,ProductId,EquipCategory,EquipId,Num,Price,TermsOfPurchaseType,(int)CanPurchase};
        }
    }
}
