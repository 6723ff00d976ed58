/*
 * Raid skill that runs the base motion and, before it, broadcasts some of the player's skill uses
 * through RaidBattlePhotonManager.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid
{
    public class RaidSkill : Skill
    {
        public RaidSkill(AbstractCharacterController characterController, BattleSkillMasterDto skillMaster) : base(characterController, skillMaster)
        {
        }

        #region method

        public override void ExecuteMotion(AbstractCharacterController[] targets, bool canExecute)
        {
            // Sending comes before the base motion, and canExecute is passed on unchanged to both.
            SendExecute(targets, canExecute);
            // ReSharper disable once BaseMethodCallWithDefaultParameter
            base.ExecuteMotion(targets, canExecute);
        }

        /// <summary>
        /// Only controllers whose PlayerType is Player send anything, so enemy skills never
        /// broadcast from here.
        /// </summary>
        public override void SendExecute(AbstractCharacterController[] targets, bool canExecute)
        {
            // 味方のカード使用を送信
            if (CharacterController.PlayerType == Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType.Player)
            {
                // 効果が全体の場合は、指定されたターゲットを選択してスキル発動
                if (SkillMaster.IsAllParty ||
                    SkillMaster.TargetType == Burst.Shared.Dto.Battle.Const.BattleConstBase.TargetType.Ally &&
                    SkillMaster.Category == Burst.Shared.Dto.Battle.Const.BattleConstBase.SkillCategory.状態異常)
                {
                    SingletonMonoBehaviour<RaidBattlePhotonManager>.Instance.Events.SendExecuteSkill(SkillMaster,
                        canExecute);
                }
            }
        }

        #endregion
    }
}
