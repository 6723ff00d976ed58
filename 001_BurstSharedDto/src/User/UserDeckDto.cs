/*
 * Describes a user's deck with its name and slot details and flattens it into a token array,
 * starting with Uid and DeckId and then each detail's values in array order; Name is not included.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザーデッキDtoクラス
    /// </summary>
    public class UserDeckDto : IPostParameter, IApiResultDto
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// デッキID
        /// </summary>
        public int DeckId { get; set; }

        /// <summary>
        /// ユーザーデッキ名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ユーザーデッキ詳細Dtoクラス配列
        /// </summary>
        public UserDeckDetailDto[] UserDeckDetails { get; set; }

        public object[] TokenProperties()
        {
            var parameters = new List<object>()
            {
                Uid,
                DeckId
            };

            if (UserDeckDetails != null)
            {
                // Each detail adds at least four entries, so two details without characters give 2
                // + 4 × 2 = 10 entries; a null array leaves just the two leading values.
                parameters.AddRange(UserDeckDetails.SelectMany(x => x.TokenProperties()).ToList());
            }

            return parameters.ToArray();
        }
    }
}
