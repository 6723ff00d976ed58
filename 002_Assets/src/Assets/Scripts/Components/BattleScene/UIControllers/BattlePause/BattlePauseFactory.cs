/*
 * Chooses the pause handler for the current battle. It returns null until both the battle manager
 * and the UI root manager exist and report ready. Otherwise it picks a mode-specific pause class
 * from the battle data flags and falls back to the generic BattlePause.
 */
using Assets.Scripts.Components.Common;
using Assets.Scripts.Core.Battle.BattleCore;
using Assets.Scripts.Core.Battle.BattleCore.GvGFirst;
using Assets.Scripts.Core.Battle.BattleCore.GvGSecond;
using Assets.Scripts.Core.Battle.BattleCore.Multi;
using Assets.Scripts.Core.Battle.BattleCore.Raid;
using Assets.Scripts.Core.Battle.BattleCore.Tutorial;

namespace Assets.Scripts.Components.BattleScene.UIControllers.BattlePause
{
    public static class BattlePauseFactory
    {
        /// <summary>
        /// The return type is fully qualified because the enclosing namespace ends in BattlePause,
        /// so the bare name would resolve to that namespace. Flags are tested in a fixed order
        /// (raid, tutorial, multi, GvG first, GvG second), and the first true flag wins even if
        /// later ones are also set.
        /// </summary>
        public static Assets.Scripts.Core.Battle.BattleCore.BattlePause Create(UIPauseController controller)
        {
            if (!BattleManager.Exists || !UIRootManager.Exists || !BattleManager.Instance.IsReady ||
                !UIRootManager.Instance.IsReady)
            {
                return null;
            }

            if (BattleDataHolder.Instance.IsRaidBattle)
            {
                return new RaidBattlePause(controller);
            }

            if (BattleDataHolder.Instance.IsTutorial)
            {
                return new TutorialBattlePause(controller);
            }

            if (BattleDataHolder.Instance.IsMultiQuest)
            {
                return new MultiBattlePause(controller);
            }

            if (BattleDataHolder.Instance.IsGvGFirst)
            {
                return new GvGFirstBattlePause(controller);
            }

            if (BattleDataHolder.Instance.IsGvGSecond)
            {
                return new GvGSecondBattlePause(controller);
            }

            return new Assets.Scripts.Core.Battle.BattleCore.BattlePause(controller);
        }
    }
}
