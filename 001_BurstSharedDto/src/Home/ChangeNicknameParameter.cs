/*
 * Wraps the requested new nickname; ToString frames it with start and end banners, and
 * TokenProperties returns it alone, null included if unset.
 */
using System.Linq;

namespace Burst.Shared.Dto.Home
{
	public class ChangeNicknameParameter : IPostParameter
	{
		/// <summary>
		/// 新しいニックネーム
		/// </summary>
		public string Nickname { get; set; }

		public override string ToString()
		{
			return string.Join(" ", new[]
			{
				"########### ChangeNicknameParameter Start ###########",
				$"Nickname:{Nickname}",
				"########### ChangeNicknameParameter End ###########",
			});
		}

		public object[] TokenProperties()
		{
			return new object[]
			{
				Nickname
			};
		}
	}
}
