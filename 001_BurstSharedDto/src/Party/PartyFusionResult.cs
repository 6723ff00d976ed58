/*
 * Response after a fusion, holding the fusion state, the gold afterwards, and the character and
 * experience before and after. ToString prints each field in a labelled banner for debugging, and
 * TokenProperties lists the same six values in the same order.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using Burst.Shared.Dto.Common;
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    /// <summary>
    /// キャラクター合成実行後のレスポンスを保持するクラス
    /// </summary>
    public class PartyFusionResult : IApiResultDto
    {
        /// <summary>
        /// 合成結果(終了はしているか)
        /// </summary>
        public FusionResult FusionResult { get; set; }

        /// <summary>
        /// 合成後のゴールド
        /// </summary>
        public int AfterGold { get; set; }

        /// <summary>
        /// 合成前キャラクター
        /// </summary>
        public UserEquipCharacterDto BeforeCharacter { get; set; }

        /// <summary>
        /// 合成前キャラクターの経験値
        /// </summary>
        public ExpDto BeforeExp { get; set; }

        /// <summary>
        /// 合成後キャラクター
        /// </summary>
        public UserEquipCharacterDto AfterCharacter { get; set; }

        /// <summary>
        /// 合成後キャラクターの経験値
        /// </summary>
        public ExpDto AfterExp { get; set; }

        /// <summary>
        /// デバッグ用
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Join(" ", "########### PartyFusionResult Start ###########",
              string.Format("FusionResult:{0}", FusionResult),
              string.Format("AfterGold:{0}", AfterGold),
              string.Format("BeforeCharacter:{0}", BeforeCharacter),
              string.Format("BeforeExp:{0}", BeforeExp),
              string.Format("AfterCharacter:{0}", AfterCharacter),
              string.Format("AfterExp:{0}", AfterExp),
              "########### PartyFusionResult End ###########");
        }

        public object[] TokenProperties()
        {
            // Values are added as they are: the FusionResult enum is boxed, and the character and
            // experience objects stay single entries rather than being expanded, so null members
            // remain null entries. Reordering this array changes the position of each token after
            // the change.
            return new object[]
             {
                FusionResult,
                AfterGold,
                BeforeCharacter,
                BeforeExp,
                AfterCharacter,
                AfterExp
            };
        }
    }
}
