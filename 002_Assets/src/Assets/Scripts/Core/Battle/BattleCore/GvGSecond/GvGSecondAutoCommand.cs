/*
 * Auto-command variant for the second GvG round whose CanExecute is always false, so this property
 * always reports auto play as unavailable.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    public class GvGSecondAutoCommand : AutoCommand
    {
        public GvGSecondAutoCommand() :base()
        {
        }

        public override bool CanExecute { get { return false; } }
    }
}
