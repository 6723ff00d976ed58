/*
 * Carries the app, product, receipt, signature and price of a completed purchase and renders them
 * as "Key:value" lines in a fixed order.
 */
using System;
using System.Linq;

namespace Burst.Shared.NotGaming.Dto
{
    /// <summary>
    /// 購入成功時に送信するDTO
    /// </summary>
    public class PurchaseSucceedDto
    {
        public string AppVersion { get; set; }
        public string AppEnvironment { get; set; }
        public string Platform { get; set; }
        /// <summary>
        /// A null Uid prints as an empty value after "Uid:".
        /// </summary>
        public int? Uid { get; set; }
        public string ProductId { get; set; }
        public string Receipt { get; set; }
        public string Signature { get; set; }
        /// <summary>
        /// Price is a plain int, so it prints as 0 when never set.
        /// </summary>
        public int Price { get; set; }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, new []
            {
                string.Format("AppVersion:{0}", AppVersion),
                string.Format("AppEnvironment:{0}", AppEnvironment),
                string.Format("Platform:{0}", Platform),
                string.Format("Uid:{0}", Uid),
                string.Format("ProductId:{0}", ProductId),
                string.Format("Receipt:{0}", Receipt),
                string.Format("Signature:{0}", Signature),
                string.Format("Price:{0}", Price)
            });
        }
    }
}
