/*
 * Holds a user's ID and tutorial state, printed as two labelled lines.
 */
using static Burst.Shared.Common.AppCode;
using System;
using System.Linq;

namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// チュートリアルユーザー情報
    /// </summary>
    public class TutorialUserDto
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }

        /// <summary>
        /// チュートリアルステータス
        /// </summary>
        public TutorialState TutorialStatus { get; set; }

        public override string ToString()
        {
            // There are no start or end banners, so Uid 7 prints as "Uid:7", a newline, then the
            // TutorialStatus line.
            return string.Join(
                Environment.NewLine,
                $"Uid:{Uid}",
                $"TutorialStatus:{TutorialStatus}"
                );
        }
    }
}
