using System;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Gacha
{
    /// <summary>
    /// ガチャマスター Dto
    /// </summary>
    public class GachaMasterDto
    {
        /// <summary>
        /// ガチャID
        /// </summary>
        public int GachaId { get; set; }

        /// <summary>
        /// オープンID
        /// </summary>
        public int OpenId { get; set; }

        /// <summary>
        /// ガチャタイプ
        /// </summary>
        public GachaType GachaType { get; set; }

        /// <summary>
        /// 名前
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 説明
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// ガチャ開始日時
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// ガチャ終了日時
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 使用装備カテゴリ
        /// </summary>
        public EquipCategory UseEquipCategory { get; set; }

        /// <summary>
        /// 使用装備ID
        /// </summary>
        public int UseEquipId { get; set; }

        /// <summary>
        /// 使用個数
        /// </summary>
        public int UseNum { get; set; }

        /// <summary>
        /// The label "Id" shows GachaId. OpenId and the cost fields UseEquipCategory, UseEquipId
        /// and UseNum are not printed. Dates use the current culture's default format.
        /// </summary>
        public override string ToString()
        {
            return string.Join(System.Environment.NewLine, new[]
            {
                string.Format("Id:{0}", GachaId),
                string.Format("GachaType:{0}", GachaType),
                string.Format("Name:{0}", Name),
                string.Format("Desc:{0}", Desc),
                string.Format("StartDate:{0}", StartDate),
                string.Format("EndDate:{0}", EndDate),
            });
        }
    }
}
