/*
 * Request naming one present by Id; its single token is that Id, and ToString prints it inside a
 * labelled banner.
 */
using System.Linq;

namespace Burst.Shared.Dto.PresentBox
{
    public class PresentParameter : IPostParameter
    {
        public long Id { get; set; }

        public override string ToString()
        {
            return string.Join(" ", "########### PresentParameter Start ###########",
                string.Format("Id:{0}", Id),
                "########### PresentParameter End ###########");
        }

        public object[] TokenProperties()
        {
            return new object[] { Id };
        }
    }
}
