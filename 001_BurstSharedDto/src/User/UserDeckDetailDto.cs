/*
 * Describes one slot in a user's deck, user, deck, position and equipped character ID, optionally
 * with the character's full data, and flattens it into a token array.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using System.Collections.Generic;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ユーザーデッキ詳細Dtoクラス
    /// </summary>
    public class UserDeckDetailDto : IPostParameter, IApiResultDto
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
        /// デッキポジションID
        /// </summary>
        public DeckPosition DeckPositionId { get; set; }

        /// <summary>
        /// 装備キャラクターID
        /// </summary>
        public long EquipCharacterId { get; set; }

        /// <summary>
        /// ユーザー装備キャラクターDtoクラス
        /// </summary>
        public UserEquipCharacterDto UserEquipCharacter { get; set; }

        public object[] TokenProperties()
        {
            // DeckPositionId is cast to int so the array holds a plain number rather than the enum
            // value.
            var parameters = new List<object>()
            {
                Uid,
                DeckId,
                (int)DeckPositionId,
                EquipCharacterId
            };

            // With no UserEquipCharacter the array has exactly four entries; otherwise the
            // character's own values follow them.
            if (UserEquipCharacter != null)
            {
                parameters.AddRange(UserEquipCharacter.TokenProperties());
            }

            return parameters.ToArray();
        }
    }
}
