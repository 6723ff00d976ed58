/*
 * Contract for an attack whose Calculate returns AttackResultDto arrays of the type AddResult
 * takes, with two animation-event callbacks.
 */
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public interface IAttack
    {

        bool Execute();

        AttackResultDto[] Calculate();

        void AddResult(AttackResultDto[] attackResults);

        void OnExecuteAnimationEvent();

        void OnEndAnimationEvent();

        bool SendExecute(bool isForced = false);
    }
}
