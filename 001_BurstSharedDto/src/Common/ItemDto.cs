/*
 * Item record for a user whose tokens carry the UID, the equip category and element as integers,
 * the item ID and the count. Name is left out of the tokens.
 */
using static Burst.Shared.Common.AppCode;

namespace Burst.Shared.Dto.Common
{
    /// <summary>
    /// アイテム
    /// </summary>
    public class ItemDto : IPostParameter, IApiResultDto
    {
        public int Uid { get; set; }
        public EquipCategory EquipCategory { get; set; }
        public ElementType ElementType { get; set; }
        public int ItemId { get; set; }
        public string Name { get; set; }
        public int ItemNum { get; set; }

        /// <summary>
        /// The enums are cast so that the tokens hold plain numbers.
        /// </summary>
        public object[] TokenProperties()
        {
            return new object[]
            {
                Uid, 
                (int)EquipCategory,
                (int)ElementType,
                ItemId,
                ItemNum
            };
        }
    }
}
