/*
 * Carries only the opinion text sent by the client.
 */
namespace Burst.Shared.Dto.Contact
{
	public class OpinionParamter
	{
        /// <summary>
        /// 意見
        /// </summary>
        public string Opinion{ get; set; }
	}
}
