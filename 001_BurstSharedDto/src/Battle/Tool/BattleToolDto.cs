/*
 * Bundles the attack-motion and burst-attack master arrays into one object; both stay null until
 * set.
 */
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Character;

namespace Burst.Shared.Dto.Battle.Tool
{
    public class BattleToolDto
    {
        public AttackMotionMasterDto[] AttackMotionMasters { get; set; }
        public BurstAttackMasterDto[] BurstAttackMasters { get; set; }

    }
}
