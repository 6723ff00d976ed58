/*
 * Holds one stored opinion record: its history id, user id, opinion text and the time it was
 * added.
 */
using System;

using Burst.Shared.Dto.Character;

namespace Burst.Shared.Dto.Contact
{
	public class ContactDto
	{
        public long HistoryId { get; set; }

        public int Uid { get; set; }

        public string Opinion { get; set; }

        public DateTimeOffset AddTime { get; set; }
	}
}
