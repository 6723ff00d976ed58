/*
 * Builds the concrete stage gimmick for a raid stage from its master data and stores it in
 * ActivatingStageGimmick. The gimmick category is checked first. Enemy-link gimmicks are then told
 * apart by their effect type, while area effects and position HP effects share one implementation.
 * A category or enemy-link effect type that is not listed leaves ActivatingStageGimmick as it was.
 */
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.AreaEffect;
using Assets.Scripts.Core.Battle.BattleCore.StageGimmicks.EnemyLink;
using Burst.Shared.Dto.Battle.Core;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.Raid.StageGimmick
{
    public class RaidStageGimmick : StageGimmicks.StageGimmick
    {
        public RaidStageGimmick(StageGimmickMasterDto stageGimmickMaster)
            : base(stageGimmickMaster)
        {
        }

        protected override void Create(StageGimmickMasterDto stageGimmickMaster)
        {
            switch (stageGimmickMaster.GimmickCategory)
            {
                case BattleConstBase.StageGimmickCategory.エネミーリンク:
                    // Each enemy-link effect type maps to one link class: no damage to guardian,
                    // attack/defense buff to buffer, burst attack buff to burst.
                    switch (stageGimmickMaster.GimmickEffectType)
                    {
                        case BattleConstBase.StageGimmickEffectType.ダメージ無し:
                            ActivatingStageGimmick = new GimmickGuardianLink(stageGimmickMaster);
                            break;
                        case BattleConstBase.StageGimmickEffectType.AttackDefenseバフ:
                            ActivatingStageGimmick = new GimmickBufferLink(stageGimmickMaster);
                            break;
                        case BattleConstBase.StageGimmickEffectType.BurstAttackバフ:
                            ActivatingStageGimmick = new GimmickBurstLink(stageGimmickMaster);
                            break;
                    }
                    break;
                // Both categories fall through to the same GimmickAreaEffect.
                case BattleConstBase.StageGimmickCategory.エリアエフェクト:
                case BattleConstBase.StageGimmickCategory.PositionHpEffect:
                    ActivatingStageGimmick = new GimmickAreaEffect(stageGimmickMaster);
                    break;
            }
        }
    }
}
