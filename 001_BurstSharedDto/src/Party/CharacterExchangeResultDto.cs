/*
 * Returns the characters produced by an exchange; its tokens are each character's own tokens, with
 * the characters sorted by Id and flattened into one array.
 */
using Burst.Shared.Dto.Character;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    public class CharacterExchangeResultDto : IApiResultDto
    {
        public UserEquipCharacterDto[] UserEquipCharacters { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            List<object> collection = new List<object>();
            // With a null or empty array the token array is empty and ToString returns an empty
            // string.
            if (this.UserEquipCharacters != null && this.UserEquipCharacters.Any())
            {
                collection.AddRange(this.UserEquipCharacters.OrderBy(x => x.Id)
                    .SelectMany(x => x.TokenProperties()).ToArray());
            }
                
            return collection.ToArray();
        }
    }
}
