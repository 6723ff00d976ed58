/*
 * Carries a user ID and new nickname for a nickname update, as a token array and as a one-line
 * text form.
 */
namespace Burst.Shared.Dto.User
{
    /// <summary>
    /// ニックネーム更新パラメタクラス
    /// </summary>
    public class UpdateNicknameParameter : IPostParameter
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public int Uid { get; set; }
        /// <summary>
        /// ニックネーム
        /// </summary>
        public string Nickname { get; set; }

        public override string ToString()
        {
            // Parts are joined with spaces, so the banners and both labelled values stay on one
            // line.
            return string.Join(
                " ",
                "########### UpdateNicknameParameter Start ###########",
                $"Uid:{Uid}",
                $"Nickname:{Nickname}",
                "########### UpdateNicknameParameter End ###########");
        }

        public object[] TokenProperties()
        {
            // Uid comes first, then Nickname; a null Nickname stays as a null entry.
            return new object[]
            {
                Uid,
                Nickname
            };
        }
    }
}
