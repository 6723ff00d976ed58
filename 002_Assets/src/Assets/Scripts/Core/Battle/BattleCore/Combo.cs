/*
 * Tracks the current combo as a reactive count and keeps the highest value reached in MaxCount.
 * Initialize zeroes only the count and tells a running damage-total display to reset, leaving
 * MaxCount as it was.
 */
using Assets.Scripts.Components.Common;
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    public class Combo : ICount
    {
        protected readonly BattleManager BattleManager;

        public Combo(int maxCount)
        {
            BattleManager = SingletonMonoBehaviour<BattleManager>.Instance;
            Count = new ReactiveProperty<int>(0);
            MaxCount = maxCount;
        }

        public IReactiveProperty<int> Count { get; private set; }
        public int MaxCount { get; private set; }

        public void Initialize()
        {
            Count.Value = 0;

            var damageTotalController = DamagePointTotalController.RunningInstance;

            if (damageTotalController != null)
            {
                damageTotalController.OnResetCombo();
            }
        }

        public void Increment(int count = 1)
        {
            var nextValue = Count.Value + count;

            // The cap is applied before MaxCount is compared, so MaxCount never rises past
            // BattleConst.MaxComboNum here.
            if (nextValue >= BattleConst.MaxComboNum)
            {
                nextValue = BattleConst.MaxComboNum;
            }

            if (MaxCount < nextValue)
            {
                MaxCount = nextValue;
            }

            Count.Value = nextValue;
        }
    }
}
