/*
 * Gives each multiplayer event a byte code taken from the matching MultiQuestPhotonEventCode
 * member, so the sending code and the handler that switches on the enum use the same numbers. Each
 * constant is a compile-time cast. A member whose value does not fit in a byte stops the constant
 * from compiling, and renumbering the enum changes these codes with it.
 */
namespace Assets.Scripts.Components.MultiQuestSceneName.PhotonVersion
{
    /// <summary>
    /// The event codes that MultiQuestPhotonEvents sends, as the bytes of the MultiQuestPhotonEventCode
    /// members that MultiQuestPhotonEventHandler reads them as.
    /// </summary>
    internal static class PhotonCustomEventCodes
    {
        /// <summary>
        /// Most constants share the name of their enum member. Because they are constants, their
        /// values are copied into the code that uses them when that code is compiled.
        /// </summary>
        public const byte StampMessage = (byte)MultiQuestPhotonEventCode.Stamp;
        /// <summary>
        /// The name speaks of readiness, but the code is LoadBattleScene's, so the receiving side
        /// treats it as that member.
        /// </summary>
        public const byte ReadyMultiQuestBattle = (byte)MultiQuestPhotonEventCode.LoadBattleScene;
        public const byte MultiQuestDrawResult = (byte)MultiQuestPhotonEventCode.MultiQuestDrawResult;
        public const byte ReadySelfBattle = (byte)MultiQuestPhotonEventCode.ReadySelfBattle;
        public const byte ReadyAllNextBattle = (byte)MultiQuestPhotonEventCode.ReadyAllNextBattle;
        public const byte ExecuteAutoAttack = (byte)MultiQuestPhotonEventCode.ExecuteAutoAttack;
        /// <summary>
        /// The MultiQuest suffix exists only here; the code is that of the enum member
        /// ExecuteGuard.
        /// </summary>
        public const byte ExecuteGuardMultiQuest = (byte)MultiQuestPhotonEventCode.ExecuteGuard;
        public const byte ExecuteAttack = (byte)MultiQuestPhotonEventCode.ExecuteAttack;
        public const byte CalculateAttack = (byte)MultiQuestPhotonEventCode.CalculateAttack;
        public const byte ExecuteBurstAttack = (byte)MultiQuestPhotonEventCode.ExecuteBurstAttack;
        public const byte CalculateBurstAttack = (byte)MultiQuestPhotonEventCode.CalculateBurstAttack;
        public const byte ReadyBurstChain = (byte)MultiQuestPhotonEventCode.ReadyBurstChain;
        public const byte ExecuteBurstChain = (byte)MultiQuestPhotonEventCode.ExecuteBurstChain;
        public const byte IncrementBurstChainRollCount = (byte)MultiQuestPhotonEventCode.IncrementBurstChainRollCount;
        public const byte CalculateBurstChain = (byte)MultiQuestPhotonEventCode.CalculateBurstChain;
        public const byte ExecuteSkill = (byte)MultiQuestPhotonEventCode.ExecuteSkill;
        public const byte CalculateSkillAttack = (byte)MultiQuestPhotonEventCode.CalculateSkillAttack;
        public const byte ReadyChangeTurn = (byte)MultiQuestPhotonEventCode.ReadyChangeTurn;
        public const byte ChangeTurn = (byte)MultiQuestPhotonEventCode.ChangeTurn;
        public const byte CompletedChangeTurn = (byte)MultiQuestPhotonEventCode.CompletedChangeTurn;
        public const byte CancelBurstAttack = (byte)MultiQuestPhotonEventCode.CancelBurstAttack;
        public const byte StageGimmickCountDownSuccess = (byte)MultiQuestPhotonEventCode.StageGimmickCountDownSuccess;
        public const byte StageGimmickCountDownStop = (byte)MultiQuestPhotonEventCode.StageGimmickCountDownStop;
        public const byte StageGimmickTarget = (byte)MultiQuestPhotonEventCode.StageGimmickTarget;
        public const byte StageGimmickTurnChangeRoutine = (byte)MultiQuestPhotonEventCode.StageGimmickTurnChangeRoutine;
        public const byte ReadyStageGimmick = (byte)MultiQuestPhotonEventCode.ReadyStageGimmick;
        public const byte CompleteStageGimmick = (byte)MultiQuestPhotonEventCode.CompleteStageGimmick;
        public const byte ExecuteAuraGimmick = (byte)MultiQuestPhotonEventCode.ExecuteAuraGimmick;
        public const byte ReadyAuraGimmick = (byte)MultiQuestPhotonEventCode.ReadyAuraGimmick;
        public const byte CompleteAuraGimmick = (byte)MultiQuestPhotonEventCode.CompleteAuraGimmick;
        public const byte DrawChaseAction = (byte)MultiQuestPhotonEventCode.DrawChaseAction;
        public const byte ReadySelfChaseChance = (byte)MultiQuestPhotonEventCode.ReadySelfChaseChance;
        public const byte ReadyChaseChance = (byte)MultiQuestPhotonEventCode.ReadyChaseChance;
        public const byte ChaseChanceSucceed = (byte)MultiQuestPhotonEventCode.ChaseChanceSucceed;
        public const byte ExitChaseAction = (byte)MultiQuestPhotonEventCode.ExitChaseAction;
        public const byte ExecuteChaseAttack = (byte)MultiQuestPhotonEventCode.ExecuteChaseAttack;
        public const byte Continue = (byte)MultiQuestPhotonEventCode.Continue;
        public const byte ReadyHeartAbsorbed = (byte)MultiQuestPhotonEventCode.ReadyHeartAbsorbed;
        public const byte HeartAbsorbed = (byte)MultiQuestPhotonEventCode.HeartAbsorbed;
    }
}
