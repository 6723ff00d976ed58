/*
 * Stage gimmick for tutorial battles that always reports itself inactive. IsActivating is fixed at
 * false, whatever the two stage gimmick masters handed to the base contain.
 */
using Burst.Shared.Dto.Battle.Const;
using Burst.Shared.Dto.Battle.Core;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial.StageGimmick
{
    public class TutorialStageGimmick : Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.StageGimmick
    {
        public TutorialStageGimmick(
            StageGimmickMasterDto stageGimmickMaster01,
            StageGimmickMasterDto stageGimmickMaster02)
            : base(stageGimmickMaster01, stageGimmickMaster02)
        {
        }

        /// <summary>
        /// ステージギミック 発動中 .
        /// </summary>
        /// <returns>発動状態</returns>
        public  override bool IsActivating => false;
    }
}
