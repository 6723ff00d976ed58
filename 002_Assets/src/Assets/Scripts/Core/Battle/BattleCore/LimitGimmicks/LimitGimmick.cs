/*
 * Holds the battle's limit-gimmick state: flags that allow or block enemy actions, damage totals
 * for the turn, and hooks for gauge input and turn changes. The default methods do nothing.
 * IsActivating is false here, so gauge input is ignored unless a subclass overrides it and sets
 * ActivatingLimitGimmick. AbstractLimitGimmick clears the CanExecute flags while a limit attack
 * runs and sets them again on player turn change.
 */
using System.Collections;
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Raid;
using LimitGimmickModeType = Burst.Shared.Dto.Battle.Const.BattleConstBase.LimitGimmickModeType;
using PlayerType = Burst.Shared.Dto.Battle.Const.BattleConstBase.PlayerType;

namespace Assets.Scripts.Core.Battle.BattleCore.LimitGimmicks
{
    public class LimitGimmick
    {
        /// <summary>
        /// Enemy actions start allowed and no gimmick is attached.
        /// </summary>
        public LimitGimmick()
        {
            this.LimitGimmickMaster = null;
            this.ActivatingLimitGimmick = null;
            this.CanExecuteEnemyAttack = true;
            this.CanExecuteEnemyBurstAttack = true;
            this.CanExecuteEnemySkill = true;
        }

        public RaidLimitGimmickMasterDto LimitGimmickMaster { get; private set; }
        public AbstractLimitGimmick ActivatingLimitGimmick { get; protected set; }
        public virtual bool IsActivating { get { return false; } }
        public virtual bool IsExecuting
        {
            get
            {
                return false;
            }
        }
        public bool CanExecuteEnemyAttack { get; set; }
        public bool CanExecuteEnemyBurstAttack { get; set; }
        public bool CanExecuteEnemySkill { get; set; }
        /// <summary>
        /// Counts only gauge damage that passed the checks and was flagged as the caller's own. The
        /// caller clears it with ResetAddTotalDamageForTurn.
        /// </summary>
        public int AddTotalDamageForTurn { get; private set; }

        public void ResetAddTotalDamageForTurn()
        {
            this.AddTotalDamageForTurn = 0;
        }

        /// <summary>
        /// Only damage against the enemy side counts, and only while a gimmick is active. The
        /// gimmick itself may still drop the damage if its gauge is locked.
        /// </summary>
        public void IncrementCurrentGaugeValue(int addDamage, PlayerType playerType, bool isMine)
        {
            if (!this.IsActivating || playerType != PlayerType.Enemy)
            {
                return;
            }

            this.ActivatingLimitGimmick.IncrementCurretGauge(addDamage);

            if (isMine)
            {
                this.AddTotalDamageForTurn += addDamage;
            }
        }

        /// <summary>
        /// Uses the same checks as IncrementCurrentGaugeValue but sets the mode and gauge directly.
        /// </summary>
        public void SetCurrentGaugeValue(LimitGimmickModeType modeType, int currentGaugeValue, PlayerType playerType)
        {
            if (this.IsActivating && playerType == PlayerType.Enemy)
            {
                this.ActivatingLimitGimmick.SetCurrentGauge(modeType, currentGaugeValue);
            }
        }

        /// <summary>
        /// By default the parameter is returned unchanged.
        /// </summary>
        public virtual BattleArithmeticParameter ExecuteAttackCalculateAction(BattleArithmeticParameter parameter)
        {
            return parameter;
        }

        public virtual IEnumerator ExecuteChangePalyerTurn()
        {
            yield break;
        }

        public virtual IEnumerator ExecuteDecrementCastTurn()
        {
            yield break;
        }

        public virtual IEnumerator ExecuteChangeEnemyTurn()
        {
            yield break;
        }

        public virtual void OnLimitAttackExecuteAnimationEvent() { }

        public virtual void OnLimitAttackEndAnimationEvent() { }

        public virtual void OnLimitAttackEffectSeAnimationEvent() { }
    }
}
