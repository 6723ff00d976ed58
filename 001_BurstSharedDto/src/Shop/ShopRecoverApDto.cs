namespace Burst.Shared.Dto.Shop
{
	/// <summary>
	/// Result reports the outcome of the AP recovery, with the diamond state after it.
	/// </summary>
	public class ShopRecoverApDto
	{
        public Burst.Shared.Common.AppCode.ExecuteRecoveryApResult Result {get;set;}

        public Burst.Shared.Dto.Common.DiamondDto Diamond {get;set;}
	}
}
