/*
 * Describes what a player puts up in the exchange and supplies the values that AuthLogic hashes
 * into a request token. TradeSelectItemDto holds one kind marker plus optional lists of
 * characters, gold, evolution items and quest tickets. Its TokenProperties puts each part's own
 * TokenProperties in a fixed position. Lists are sorted by their ids first, so the same selection
 * gives the same values whatever order the client built it in.
 */
using System.Linq;
using Burst.Shared.Common;

namespace Burst.Shared.Dto
{
    /// <summary>交換所の出品内容DTO</summary>
    public class TradeSelectItemDto : IPostParameter
    {
        /// <summary>取引する物の種類</summary>
        public AppCode.TradeItemType TradeItemType { get; set; }
        /// <summary>キャラクター情報</summary>
        public TradeCharacterDto[] TradeCharacters { get; set; }
        /// <summary>ゴールド情報</summary>
        public TradeGoldDto TradeGold { get; set; }
        /// <summary>進化アイテム情報</summary>
        public TradeEvolutionItemDto[] TradeEvolutionItems { get; set; }
        /// <summary>クエストチケット情報</summary>
        public TradeQuestTicketDto[] TradeQuestTickets { get; set; }

        /// <summary>
        /// 改変されていないかチェックする時に使用する値
        /// </summary>
        /// <returns>トークンの為にハッシュにするプロパティのリスト</returns>
        public object[] TokenProperties()
        {
            // The enum goes in boxed, so AuthLogic hashes its member name from ToString, not its
            // number. An absent part becomes a plain new object() rather than null, so AuthLogic's
            // null filter keeps it and the later parts keep their positions.
            return new object[]
            {
                TradeItemType,
                TradeCharacters != null ? TradeCharacters.OrderBy(x => x.EquipId).Select(x => x.TokenProperties()).ToArray() : new object(),
                TradeGold != null ? TradeGold.TokenProperties() : new object(),
                TradeEvolutionItems != null ? TradeEvolutionItems.OrderBy(x => x.Id).Select(x => x.TokenProperties()).ToArray() : new object(),
                TradeQuestTickets != null ? TradeQuestTickets.OrderBy(x => x.Id).Select(x => x.TokenProperties()).ToArray() : new object(),
            };
        }
    }

    /// <summary>交換所のキャラクター出品内容DTO</summary>
    public class TradeCharacterDto : IPostParameter
    {
        /// <summary>キャラクターの装備ID</summary>
        public long EquipId { get; set; }
        /// <summary>キャラクターID</summary>
        public int CharacterId { get; set; }
        /// <summary>属性</summary>
        public AppCode.ElementType ElementType { get; set; }

        /// <summary>
        /// 改変されていないかチェックする時に使用する値
        /// </summary>
        /// <returns>トークンの為にハッシュにするプロパティのリスト</returns>
        public object[] TokenProperties()
        {
            // ElementType is cast to int, so it is hashed as a number, for example 水 gives "2";
            // TradeItemType in TradeSelectItemDto is hashed by name instead.
            return new object[]
            {
                EquipId,
                CharacterId,
                (int)ElementType
            };
        }
    }

    /// <summary>交換所のゴールド出品内容DTO</summary>
    public class TradeGoldDto : IPostParameter
    {
        public int Gold { get; set; }

        /// <summary>
        /// 改変されていないかチェックする時に使用する値
        /// </summary>
        /// <returns>トークンの為にハッシュにするプロパティのリスト</returns>
        public object[] TokenProperties()
        {
            return new object[]
            {
                Gold
            };
        }
    }

    /// <summary>交換所の進化アイテム出品内容DTO</summary>
    public class TradeEvolutionItemDto : IPostParameter
    {
        /// <summary>進化アイテムID</summary>
        public int Id { get; set; }

        /// <summary>消費数</summary>
        public int ItemCount { get; set; }

        /// <summary>
        /// 改変されていないかチェックする時に使用する値
        /// </summary>
        /// <returns>トークンの為にハッシュにするプロパティのリスト</returns>
        public object[] TokenProperties()
        {
            // Order matters: when this DTO is passed to AuthLogic directly, Id 5 with ItemCount 3
            // joins as "5-3", and swapping the two would give "3-5".
            return new object[]
            {
                Id,
                ItemCount
            };
        }
    }

    /// <summary>交換所のクエストチケット出品情報</summary>
    public class TradeQuestTicketDto : IPostParameter
    {
        /// <summary>クエストチケットID</summary>
        public int Id { get; set; }

        /// <summary>消費数</summary>
        public int ItemCount { get; set; }

        /// <summary>
        /// 改変されていないかチェックする時に使用する値
        /// </summary>
        /// <returns>トークンの為にハッシュにするプロパティのリスト</returns>
        public object[] TokenProperties()
        {
            return new object[]
            {
                Id,
                ItemCount
            };
        }
    }
}
