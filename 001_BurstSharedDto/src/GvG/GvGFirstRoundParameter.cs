/*
 * Posts the GvG id for a first-round request. ToString and TokenProperties expose that single
 * value, as a one-line log string and as a positional array.
 */
namespace Burst.Shared.Dto.GvG
{
    public class GvGFirstRoundParameter : IPostParameter
    {
        public int GvGId { get; set; }

        #region Override Methods

        public override string ToString()
        {
            return string.Join(" "
                , "########### GvGFirstRoundParameter Start ###########"
                , string.Format("GvGId:{0}", this.GvGId)
                , "########### GvGFirstRoundParameter End ###########"
                );
        }

		#endregion

		#region Trace Methods

		public object[] TokenProperties()
		{
			return new object[]
			{
				GvGId
			};
		}

		#endregion
	}
}
