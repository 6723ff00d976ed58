/*
 * Counter contract that exposes its value as a UniRx IReactiveProperty<int>; Increment's count
 * parameter defaults to 1.
 */
using UniRx;

namespace Assets.Scripts.Core.Battle.BattleCore
{
    internal interface ICount
    {
        IReactiveProperty<int> Count { get; }

        void Initialize();

        void Increment(int count = 1);
    }
}
