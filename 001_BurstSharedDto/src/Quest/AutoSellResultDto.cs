/*
 * Holds the result of selling characters automatically when returning from a quest: how many
 * characters were sold and how much gold was gained.
 */
namespace Burst.Shared.Dto.Quest
{
    /// <summary>クエストから帰還する時の自動売却結果クラス。</summary>
    public class AutoSellResultDto
    {
        /// <summary>売却キャラ数。</summary>
        public int SoldCharacterCount { get; set; }

        /// <summary>手に入れたゴールド数。</summary>
        public int AddGold { get; set; }

        /// <summary>
        /// Builds one line from a start marker, each value as Name:value and an end marker, joined
        /// by single spaces. For example, 3 sold for 150 gold gives ...Start...
        /// SoldCharacterCount:3 AddGold:150 ...End....
        /// </summary>
        public override string ToString()
        {
            var list = new[] {"########### AutoSellResultDto Start ###########",
                              string.Format("SoldCharacterCount:{0}", this.SoldCharacterCount), string.Format("AddGold:{0}", this.AddGold),
                              "########### AutoSellResultDto End ###########"};

            return string.Join(" ", list);
        }
    }
}
