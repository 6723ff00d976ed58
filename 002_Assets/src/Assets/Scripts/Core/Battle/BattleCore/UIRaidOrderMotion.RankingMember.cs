/*
 * Hook for adding a player who is missing from the raid ranking; this base version always returns
 * null.
 */
using Burst.Shared.Dto.Raid;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public partial class UIRaidOrderMotion
    {
        /// <summary>
        /// ランキングに居ないプレイヤーのランキングデータを作る。作れない場合はnull(ランキングを持つモードだけが作る)
        /// </summary>
        protected virtual RaidAttackPointRankingDto CreateRankingMember(int userId, int nowTotalPoint)
        {
            return null;
        }
    }
}
