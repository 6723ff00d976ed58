/*
 * Extension method that reports whether any equipped character already has experience or stat
 * bonuses.
 */
using Burst.Shared.Dto.Character;
using System.Linq;
using System.Collections.Generic;

namespace Assets.Scripts.Core.Party
{
    public static class PartyUtil
    {
        /// <summary>
        /// 合成済みのものが含まれるかを判定
        /// </summary>
        /// <param name="userEquipCharacters"></param>
        /// <returns></returns>
        public static bool ExistsAlreadyFusion(this IEnumerable<UserEquipCharacterDto> userEquipCharacters)
        {
            // PlusLuck must exceed 1, not 0, to count, and an empty sequence returns false.
            return userEquipCharacters.Any(x => x.Exp > 0 || x.PlusHitPoint > 0 || x.PlusAttack > 0 || x.PlusDefense > 0 || x.PlusLuck > 1);
        }
    }
}
