/*
 * Carries a store purchase request: the shop master id, the product id, and the receipt,
 * signature, transaction state, transaction id and original JSON the store returned. ToString
 * prints each field on its own labelled line, and TokenProperties returns the same seven values in
 * the same order.
 */
using System;
using System.Linq;

namespace Burst.Shared.Dto.Shop
{
	public class ShopParameter : IPostParameter
	{
		/// <summary>
		/// ショップマスターID
		/// リストバレを防止するため要求時に入れ込む
		/// </summary>
		public int ShopId {get;set;}

		/// <summary>
		/// プロダクトID
		/// </summary>
		public string ProductId { get; set; }


        /// <summary>
        /// アップルストアがクライアントに渡したデータ
        /// </summary>
        public string Receipt { get; set; }


        /// <summary>
        /// グーグルのストアがクライアントに渡したデータ
        /// </summary>
        public string Signature { get; set; }


        /// <summary>
        /// トランザクションの状態
        /// </summary>
        public string TransactionState { get; set; }


        /// <summary>
        /// トランザクションのID
        /// </summary>
        public string TransactionId { get; set; }
        

        /// <summary>
        /// ストアから送られた元のデータ
        /// </summary>
        public string OriginalJson { get; set; }


		/// <summary>
		/// A null string field prints as its label followed by nothing, since string.Format renders
		/// null arguments as empty.
		/// </summary>
		public override string ToString()
		{
			return string.Join(Environment.NewLine
				,string.Format("ShopId:{0}",this.ShopId)
				, string.Format("ProductId:{0}", this.ProductId)
				, string.Format("Receipt:{0}", this.Receipt)
                , string.Format("Signature:{0}", this.Signature)
                , string.Format("TransactionState:{0}", this.TransactionState)
                , string.Format("TransactionId:{0}", this.TransactionId)
                , string.Format("OriginalJson:{0}", this.OriginalJson)
                );
		}

		/// <summary>
		/// The order is fixed as ShopId, ProductId, Receipt, Signature, TransactionState,
		/// TransactionId, OriginalJson; reordering changes the token sequence.
		/// </summary>
		public object[] TokenProperties()
		{
            return new object[]
            {
                this.ShopId,
                this.ProductId,
                this.Receipt,
                this.Signature,
                this.TransactionState,
                this.TransactionId,
                this.OriginalJson
            };
		}
	}
}
