/*
 * Reports what a purchase granted: diamonds, characters and a monthly pass expiry. TokenProperties
 * returns three values and turns the optional expiry into ticks, or into 0 when it is absent.
 */
using System;

using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;

namespace Burst.Shared.Dto.Shop
{
	public class ShopBuyResult : IApiResultDto
	{
		/// <summary>
		/// 付与したダイヤ数
		/// </summary>
		public int AdditionalDiamond { get; set; }

		/// <summary>
		/// 付与したキャラクター
		/// </summary>
		public UserEquipCharacterDto[] AdditionalCharacters { get; set; }

        /// <summary>
        /// 月額パスの切れる日
        /// </summary>
        public DateTime? MonthlyPassExpire { get; set; }

		/// <summary>
		/// The character array goes in as a single object; it is not flattened per character.
		/// </summary>
		public object[] TokenProperties()
		{
            return new object[] { 
            this.AdditionalDiamond,
            this.AdditionalCharacters,
            (this.MonthlyPassExpire.HasValue ? this.MonthlyPassExpire.Value.Ticks : (long)0)
        };
		}
	}
}
