/*
 * Request for renaming a deck; TokenProperties returns DeckId then Name, and ToString wraps both
 * in a labelled banner.
 */
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// パーティの名前変更にはリーダーの位置と、パーティ名が必要
    /// </summary>
    public class PartyChangeNameParamter : IPostParameter
    {
        public int DeckId { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return string.Join(" ", "########### PartyChangeNameParamter Start ###########",
              string.Format("DeckId:{0}", DeckId),
              string.Format("Name:{0}", Name),
              "########### PartyChangeNameParamter End ###########");
        }
        public object[] TokenProperties()
        {
            // Name goes in unchanged, so a null Name stays a null entry here, while ToString
            // prints it as "Name:" with nothing after it.
            return new object[]
      {
        DeckId,
        Name
      };
        }
    }
}
