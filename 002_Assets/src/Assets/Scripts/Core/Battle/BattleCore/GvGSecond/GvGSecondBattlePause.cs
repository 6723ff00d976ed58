/*
 * Battle pause for the second GvG round: CaneExecute is always false, and Initialize is overridden
 * with an empty body, so the base initialization is not called from here.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    public class GvGSecondBattlePause : BattlePause
    {
        public GvGSecondBattlePause(UIPauseController controller) : base(controller)
        {

        }

        public override bool CaneExecute { get { return false; } }

        public override void Initialize()
        {

        }
    }
}
