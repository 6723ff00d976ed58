/*
 * Returns a numeric code, its password and the date they expire.
 */
using System;

namespace Burst.Shared.Dto.DataTransfer
{
	public class CreateCodeResultDto
	{
        public long Code {get;set;}
        public string Password {get;set;}
        public DateTime ExpireDate { get; set; }
	}
}
