/*
 * Result of an evolution: the gold after the operation and the evolved character. TokenProperties
 * holds the character as one object rather than expanding its tokens.
 */
using Burst.Shared.Dto.Character;
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    public class PartyEvolutionResult : IApiResultDto
    {
        public int AfterGold { get; set; }
        /// <summary>
        /// 進化後のキャラクター
        /// </summary>
        public UserEquipCharacterDto AfterEvolutionCharacter { get; set; }

        /// <summary>
        /// デバッグ用
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // string.Format prints a null AfterEvolutionCharacter as empty text, so the banner
            // still forms.
            return string.Join(" ", "########### PartyEvolutionResult Start ###########",
              string.Format("AfterGold:{0}", AfterGold),
              string.Format("AfterEvolutionCharacter:{0}", AfterEvolutionCharacter),
              "########### PartyEvolutionResult End ###########");
        }
        public object[] TokenProperties()
        {
            return new object[]
      {
        AfterGold,
        AfterEvolutionCharacter
      };
        }
    }
}
