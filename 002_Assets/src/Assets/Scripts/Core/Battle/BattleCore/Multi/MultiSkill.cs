/*
 * Routes a character's skill through the network in a multiplayer battle, so it runs on every
 * client. ExecuteMotion marks the skill as executing and calls SendExecute, which sends the event
 * only from the active user's client on player turns or from the host on enemy turns. The motion
 * itself plays when ReceiveExecute calls the base ExecuteMotion. OnSkillEnd records each target's
 * finished animation and, once all are done, clears the executing flags. ReceiveCalculate applies
 * the stage gimmick, reflection or absorption, and then damage to one target.
 */
using System.Linq;
using Assets.Scripts.Components.Common;
using static Burst.Shared.Common.AppCode;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore.Multi
{
    public class MultiSkill : Skill
    {
        public MultiSkill(AbstractCharacterController characterController, BattleSkillMasterDto skillMaster) : base(characterController, skillMaster)
        {
        }
        public override void ExecuteMotion(AbstractCharacterController[] targets, bool canExecute)
        {
            // Set before sending, so the skill counts as executing even on clients whose
            // SendExecute returns without sending anything.
            _isExecuting.Value = true;

            // 演出を発行する側の敵プレイヤーアニメーションチェック用
            SendExecute(targets.Select(x => x.Character.DeckPosition).ToArray(), targets.First().PlayerType, canExecute);
        }
        public override void OnSkillEnd(DeckPosition targetDeckPosition)
        {
            // Each target's deck position gets one entry; a repeated report only overwrites its
            // entry with true.
            if (AnimationEndDictionary.ContainsKey(targetDeckPosition))
            {
                AnimationEndDictionary[targetDeckPosition] = true;
            }
            else
            {
                AnimationEndDictionary.Add(targetDeckPosition, true);
            }

            // The check passes when every stored entry is true, and this method only ever stores
            // true.
            if (AnimationEndDictionary.All(x => x.Value))
            {
                AnimationEndDictionary.Clear();

                IsExecuteMotion = false;
                _isExecuting.Value = false;

                // Player skills stop here, and only the host ends an enemy skill, so
                // EnemySkill.Exit runs once for the room.
                if (CharacterController.PlayerType == BattleConstBase.PlayerType.Player) return;
                if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost) return;

                BattleManager.EnemySkill.Exit(CharacterController.Character.DeckPosition);
            }
        }
        public override void SendExecute(DeckPosition[] targets, BattleConstBase.PlayerType playerType, bool canExecute)
        {
            // On player turns only the active user's client may send; on enemy turns only the host
            // does.
            if (BattleManager.Turn.IsPlayer.Value)
            {
                if (!BattleManager.Turn.IsMine) return;
            }
            else
            {
                if (!SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Room.IsHost) return;
            }

            SingletonMonoBehaviour<MultiQuestPhotonManager>.Instance.Events.SendExecuteSkill(CharacterController.Character.DeckPosition,
                                                                               targets,
                                                                               playerType,
                                                                               canExecute);
        }
        public override void ReceiveExecute(AbstractCharacterController[] targets, bool canExecute)
        {
            // Calls the base method rather than this class's override, so a received event plays
            // the motion without being sent again.
            base.ExecuteMotion(targets, canExecute);
        }
        /// <summary>
        /// The stage gimmick adjusts the result first; reflection then takes precedence over
        /// absorption, and Damage receives the gimmick-adjusted result.
        /// </summary>
        public override void ReceiveCalculate(AttackResultDto result)
        {
            var target = BattleManager.GetTargetCharacterController(result.TargetDeckPosition);

            // スキル攻撃用のステージギミック処理
            result = SingletonMonoBehaviour<BattleManager>.Instance.Battle.StageGimmick.ExecuteSkillAttackResultAction(result, true, true);

            // 吸収・反射反映
            if (target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキル反射))
            {
                target.Character.ExecuteReflection(BattleConstBase.CharacterAbnormalState.攻撃スキル反射, result);
            }
            else if (target.Character.HasAbnormalState(BattleConstBase.CharacterAbnormalState.攻撃スキル吸収))
            {
                target.Character.ExecuteAbsorption(BattleConstBase.CharacterAbnormalState.攻撃スキル吸収, result);
            }

            target.CharacterMotion.Damage(result, BattleConstBase.CharacterAttackType.攻撃スキル);
        }
    }
}
