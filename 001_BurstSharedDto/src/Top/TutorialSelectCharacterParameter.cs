/*
 * Sends the character ID picked in the tutorial as a one-element token array.
 */
using System.Linq;

namespace Burst.Shared.Dto.Top
{
    /// <summary>
    /// チュートリアルキャラクター選択結果パラメタ
    /// </summary>
    public class TutorialSelectCharacterParameter : IPostParameter
    {
        /// <summary>
        /// 選択したキャラクターID
        /// </summary>
        public int CharacterId { get; set; }

        public override string ToString()
        {
            // The text is built from TokenProperties, so it is just the ID, e.g. "12"; the null
            // filter drops nothing here because the only entry is a boxed int.
            return string.Join(" ", TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            return new object[]
            {
                CharacterId
            };
        }
    }
}
