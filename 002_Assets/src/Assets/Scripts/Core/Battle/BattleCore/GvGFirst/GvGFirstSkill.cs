/*
 * Broadcasts some player skills to the other players through the first-round Photon manager, then
 * plays the normal skill motion.
 */
using System;
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Core.Battle.BattleCore.GvGFirst
{
    public class GvGFirstSkill : Skill
    {
        public GvGFirstSkill(AbstractCharacterController characterController, BattleSkillMasterDto skillMaster) : base(characterController, skillMaster)
        {
        }

        public override void ExecuteMotion(AbstractCharacterController[] targets, bool canExecute)
        {
            // Sent before the base motion runs, with the same canExecute flag.
            SendExecute(targets, canExecute);

            base.ExecuteMotion(targets, canExecute);
        }

        public override void SendExecute(AbstractCharacterController[] targets, bool canExecute)
        {
            if (CharacterController.PlayerType == BattleConstBase.PlayerType.Player)
            {
                // Only all-party skills, or status-effect skills aimed at allies, are sent; enemy
                // skills and every other player skill stay local.
                if (SkillMaster.IsAllParty ||
                    (SkillMaster.TargetType == BattleConstBase.TargetType.Ally &&
                     SkillMaster.Category == BattleConstBase.SkillCategory.状態異常))
                {
                    SingletonMonoBehaviour<GvGFirstRoundPhotonManager>.Instance.Events.SendExecuteSkill(SkillMaster, canExecute);
                }
            }
            
        }
    }
}
