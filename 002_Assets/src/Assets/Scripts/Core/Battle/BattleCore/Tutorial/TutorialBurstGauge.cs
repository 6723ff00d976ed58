/*
 * Burst gauge for tutorial battles whose value is set by the tutorial state manager instead of
 * being accumulated here.
 */
using Assets.Scripts.Components.Common;
using Burst.Shared.Dto.Battle.Const;

namespace Assets.Scripts.Core.Battle.BattleCore.Tutorial
{
    public class TutorialBurstGauge : BurstGauge
    {
        public TutorialBurstGauge()
        {
        }

        /// <summary>
        /// バースト値を加算.
        /// </summary>
        /// <param name="addBurstPoint">バースト値</param>
        public override void AddBurstPoint(float addBurstPoint)
        {
            // 結果が true の場合のみ値が有効となっている。
            if (SingletonMonoBehaviour<BattleTutorialStateManager>.Instance.TryAddBurstGauge(addBurstPoint, out float result))
            {
                // The manager's result replaces the gauge value rather than being added to it.
                // When TryAddBurstGauge fails, the gauge keeps its value and addBurstPoint is
                // dropped.
                this._burstPoint.Value = result;
            }
        }
    }
}
