/*
 * Returns a box-extension result code, with a maximum character count and diamond data.
 */
namespace Burst.Shared.Dto.Shop
{
	public class ShopExtendBoxDto
	{
        public Burst.Shared.Common.AppCode.ExecuteExtendBoxResult Result { get; set; }
        public int MaxCharacterCount { get; set; }

        public Burst.Shared.Dto.Common.DiamondDto Diamond { get; set; }
	}
}
