/*
 * Byte-sized event codes with explicit values from 6 to 48. Because every value is set by hand, 18
 * and 37 are left unassigned, and nothing below 6 is used. A new member needs a value that is not
 * already taken and fits in a byte, 0 to 255.
 */
namespace Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion
{
    internal enum MultiQuestPhotonEventCode : byte
    {
        Stamp = 6,
        LoadBattleScene = 7,
        ExecuteAutoAttack = 8,
        ExecuteAttack = 9,
        CalculateAttack = 10,
        ExecuteBurstAttack = 11,
        CalculateBurstAttack = 12,
        ReadyBurstChain = 13,
        ExecuteBurstChain = 14,
        IncrementBurstChainRollCount = 15,
        CalculateBurstChain = 16,
        ExecuteSkill = 17,
        /// <summary>
        /// No member uses 18, so ReadyChangeTurn sits at 19.
        /// </summary>
        ReadyChangeTurn = 19,
        ChangeTurn = 20,
        CancelBurstAttack = 21,
        ReadySelfBattle = 22,
        ReadySelfNextBattle = 23,
        ReadyAllBattle = 24,
        ReadyAllNextBattle = 25,
        MultiQuestDrawResult = 26,
        CalculateSkillAttack = 27,
        StageGimmickTurnChangeRoutine = 28,
        ReadyStageGimmick = 29,
        CompleteStageGimmick = 30,
        ExecuteAuraGimmick = 31,
        ReadyAuraGimmick = 32,
        CompleteAuraGimmick = 33,

        DrawChaseAction = 34,
        ReadySelfChaseChance = 35,
        ReadyChaseChance = 36,
        /// <summary>
        /// No member uses 37; ReadyChaseChance is 36 and ExitChaseAction is 38.
        /// </summary>
        ExitChaseAction = 38,
        ExecuteChaseAttack = 39,

        Continue = 40,
        StageGimmickCountDownSuccess = 41,
        ReadyHeartAbsorbed = 42,
        HeartAbsorbed = 43,
        ExecuteGuard = 44,
        CompletedChangeTurn = 45,
        ChaseChanceSucceed = 46,
        StageGimmickCountDownStop = 47,
        StageGimmickTarget = 48,
    }
}
