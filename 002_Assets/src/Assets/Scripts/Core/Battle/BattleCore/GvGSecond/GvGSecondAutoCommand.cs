using Assets.Scripts.Components.Common;
using Assets.Scripts.Components.Raid.Api.Battle.RaidSecond.GimmickTrigger;
using Assets.Scripts.Components.Unity.Battle.Component;
using Assets.Scripts.Core.Battle.BattleCore.Yielder;
using Assets.Scripts.Core.Utility;
using Assets.Scripts.EnumValues;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Raid.RaidSecond;
using Burst.Shared.Dto.Raid.RaidSecond.GimmickTrigger;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGSecond
{
    public class GvGSecondAutoCommand : AutoCommand
    {
        public GvGSecondAutoCommand() :base()
        {
        }

        /// <summary>
        /// Auto command is always unavailable in the second round.
        /// </summary>
        public override bool CanExecute { get { return false; } }
    }
}
