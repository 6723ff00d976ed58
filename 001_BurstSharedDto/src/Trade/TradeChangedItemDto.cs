/*
 * Reports what changed when a trade went through, gold, added equipped characters and removed
 * character IDs, as a flat token array that ToString also prints space-separated.
 */
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Character;
using System.Linq;

namespace Burst.Shared.Dto.Trade
{
    /// <summary>
    /// トレード成立時変更情報取得結果DTOクラス
    /// </summary>
    public class TradeChangedItemDto : IApiResultDto
    {
        /// <summary>
        /// ゴールド
        /// </summary>
        public int? Gold { get; set; }

        /// <summary>
        /// 追加キャラクター装備情報
        /// </summary>
        public UserEquipCharacterDto[] AddedUserEquipCharacters { get; set; }

        /// <summary>
        /// 削除ユーザーキャラクターIDリスト
        /// </summary>
        public long[] RemovedUserEquipCharacterIds { get; set; }

        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties()
                .Where(x => x != null)
                .Select(x => x.ToString()).ToArray());
        }

        public object[] TokenProperties()
        {
            var parameters = new System.Collections.Generic.List<object>();
            // Gold is always the first entry and a null Gold becomes 0, so a null value and an
            // explicit 0 give the same array.
            parameters.Add(Gold ?? 0);

            if (AddedUserEquipCharacters != null && AddedUserEquipCharacters.Any())
            {
                parameters.AddRange(AddedUserEquipCharacters.SelectMany(x => x.TokenProperties()).ToList());
            }

            if (RemovedUserEquipCharacterIds != null && RemovedUserEquipCharacterIds.Any())
            {
                // IDs are sorted ascending before being boxed, so {5, 2} yields 2 then 5 whatever
                // order the array held.
                parameters.AddRange(RemovedUserEquipCharacterIds.OrderBy(x => x).Cast<object>().ToArray());
            }

            return parameters.ToArray();
        }
    }
}
