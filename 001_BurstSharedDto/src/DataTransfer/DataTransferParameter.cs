/*
 * Sends a code, its password and a device token; TokenProperties returns these three values in
 * that fixed order.
 */
namespace Burst.Shared.Dto.DataTransfer
{
	public class DataTransferParameter: IPostParameter
	{
        public long Code { get; set; }

        public string Password { get; set; }

        public string DeviceToken { get; set; }

		public object[] TokenProperties()
		{
            return new object[]
				{
					this.Code,
                    this.Password,
                    this.DeviceToken
				};
		}
	}
}
