/*
 * Gathers the data for the top page, user info, decks, equipped characters, tutorial state,
 * tutorial characters and level masters keyed by rarity, and renders part of it as text.
 */
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.User;
using System;
using System.Collections.Generic;
using System.Linq;
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Top
{
    /// <summary>
    /// Topページ用DTO
    /// </summary>
    public class TopDto
    {
        /// <summary>
        /// ユーザー情報
        /// </summary>
        public UserInfoDto UserInfo { get; set; }

        /// <summary>
        /// ユーザーデッキ情報
        /// </summary>
        public UserDeckDto[] UserDecks { get; set; }

        /// <summary>
        /// ユーザー装備情報
        /// </summary>
        public UserEquipCharacterDto[] UserEquipCharacters { get; set; }

        /// <summary>
        /// チュートリアルユーザー情報
        /// </summary>
        public TutorialUserDto TutorialUser { get; set; }

        /// <summary>
        /// チュートリアルキャラクターDtoクラス配列
        /// </summary>
        public TutorialCharacterDto[] TutorialCharacters { get; set; }

        /// <summary>
        /// レベルマスター配列Dtoクラス
        /// </summary>
        public Dictionary<Rarity, LevelMasterDto[]> LevelMasters { get; set; }

        public override string ToString()
        {
            // Each deck or equipped character is labelled and printed through its own ToString,
            // with a blank line between entries; a null array gives an empty string, so its
            // section header is then followed only by a newline.
            var userDeck = UserDecks == null ? "" : string.Join(Environment.NewLine + Environment.NewLine, UserDecks.Select(x => "[UserDeck]" + Environment.NewLine + x.ToString()).ToArray());
            var userEquipCharacter = UserEquipCharacters == null ? "" : string.Join(Environment.NewLine + Environment.NewLine, UserEquipCharacters.Select(x => "[UserEquipCharacter]" + Environment.NewLine + x.ToString()).ToArray());

            // TutorialCharacters and LevelMasters are left out of this text, while TutorialUser
            // and UserInfo print on the same line as their labels through their own ToString, or
            // as empty when null.
            return string.Join(
                Environment.NewLine,
                "########### TopDto Start ###########",
                $"TutorialUser:{TutorialUser}",
                $"UserInfo:{UserInfo}",
                $"UserDecks:{Environment.NewLine + userDeck}",
                $"UserEquipCharacters:{Environment.NewLine + userEquipCharacter}",
                "########### TopDto End ###########"
                );
        }
    }
}
