/*
 * Result of a rebirth: the gold afterwards, the reborn character and the IDs of removed
 * characters. The tokens are AfterGold, the character object, then the removed IDs in ascending
 * order.
 */
using Burst.Shared.Dto.Character;
using System.Collections.Generic;
using System.Linq;

namespace Burst.Shared.Dto.Party
{
    public class PartyRebirthResult : IApiResultDto
    {
        public int AfterGold { get; set; }
        /// <summary>
        /// 転生後のキャラクター
        /// </summary>
        public UserEquipCharacterDto AfterRebirthCharacter { get; set; }
        /// <summary>
        /// 消滅したキャラクターのID
        /// </summary>
        public long[] RemovedIds { get; set; }

        /// <summary>
        /// デバッグ用
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Join(" ", this.TokenProperties().Where(x => x != null).Select(x => x.ToString()).ToArray());
        }
        public object[] TokenProperties()
        {
            List<object> collection = new List<object>();
            collection.Add(this.AfterGold);
            collection.Add(this.AfterRebirthCharacter);
            if (this.RemovedIds != null && this.RemovedIds.Any())
            {
                // Cast<object> boxes each long for the List<object>. ToString skips a null
                // character, so AfterGold 500, no character and RemovedIds {9, 4} give "500 4 9".
                collection.AddRange(this.RemovedIds.OrderBy(x => x).Cast<object>().ToArray());
            }
            return collection.ToArray();
        }
    }
}
