/*
 * Holds a fixed pool of positively weighted items for repeated draws with replacement. Items and
 * their weights sit in parallel arrays at the same index, and the total is summed once in the
 * constructor, so each Sample is a single scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Components.Common
{
    /// <summary>
    /// 重み付き抽選の母集団。Sample は毎回母集団全体から一つ引く（引いた要素も残る）
    /// </summary>
    public class WeightedSampleSeed<T>
    {
        private readonly T[] _items;

        private readonly int[] _weights;

        private readonly int _totalWeight;

        public WeightedSampleSeed(IEnumerable<T> source, Func<T, int> weightSelector)
        {
            // Items with no positive weight can never be drawn.
            _items = source.Where(x => weightSelector(x) > 0).ToArray();
            _weights = _items.Select(weightSelector).ToArray();
            _totalWeight = _weights.Sum();
        }

        /// <summary>
        /// 重みに比例した確率で一つ引く。引けるものが無ければ default
        /// </summary>
        public T Sample()
        {
            if (_totalWeight <= 0) return default(T);

            // With weights {3,1,2}, draw 3 leaves 0 after item 0 and -1 after item 1, so item 1 is
            // returned.
            var draw = UnityEngine.Random.Range(0, _totalWeight);
            for (var i = 0; i < _items.Length; i++)
            {
                draw -= _weights[i];
                if (draw < 0) return _items[i];
            }
            return _items[_items.Length - 1];
        }
    }
}
