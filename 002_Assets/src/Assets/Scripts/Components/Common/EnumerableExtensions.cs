/*
 * LINQ-style helpers over IEnumerable for iteration, search, key-based de-duplication, paging,
 * picking all maximum or all minimum elements, and random ordering. MaxByAll and MinByAll share
 * one scan, ByAll, which flips the comparison with a sign. Shuffle is WeightedSample with every
 * weight set to 1. Distinct and WeightedSample are iterators, so they run only as their result is
 * enumerated; the others either run at once or defer to LINQ.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Components.Common
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// predicate を満たす最初の要素の位置。無ければ -1
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            // Counts only the elements it visits, and enumeration stops at the first match: {4, 7,
            // 9} with x > 5 gives 1.
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// keySelector の値が同じ要素は最初の一つだけ残す
        /// </summary>
        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            // Keys are compared with the default equality comparer. HashSet.Add returns false for
            // a key it has already seen, which drops the later element.
            var keys = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (keys.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// ページ分け。page は 1 から数える
        /// </summary>
        public static IEnumerable<T> Paginate<T>(this IEnumerable<T> source, int pageSize, int page)
        {
            // Example: pageSize 10 with page 3 skips 20 elements and yields elements 20 to 29. A
            // page past the end yields nothing.
            return source.Skip((page - 1) * pageSize).Take(pageSize);
        }

        /// <summary>
        /// selector の値が最大の要素を全て返す
        /// </summary>
        public static IEnumerable<T> MaxByAll<T, TKey>(this IEnumerable<T> source, Func<T, TKey> selector)
        {
            return ByAll(source, selector, 1);
        }

        /// <summary>
        /// selector の値が最小の要素を全て返す
        /// </summary>
        public static IEnumerable<T> MinByAll<T, TKey>(this IEnumerable<T> source, Func<T, TKey> selector)
        {
            return ByAll(source, selector, -1);
        }

        /// <summary>
        /// 重みに比例した確率で一つずつ引いた順に返す（重複なし、重みが 0 以下の要素は引かない）
        /// </summary>
        public static IEnumerable<T> WeightedSample<T>(this IEnumerable<T> source, Func<T, int> weightSelector)
        {
            // weightSelector is called again for each sum and scan below, so it is expected to
            // give the same value for an item every time.
            var items = source.Where(x => weightSelector(x) > 0).ToList();
            while (items.Count > 0)
            {
                // Unity's integer Range excludes its maximum, so draw runs from 0 to total minus
                // 1.
                var draw = UnityEngine.Random.Range(0, items.Sum(weightSelector));
                // The scan subtracts weights until draw goes negative. With weights {3,1,2} and a
                // total of 6, draws 0 to 2 pick item 0, draw 3 picks item 1, and draws 4 and 5
                // pick item 2. For example, draw 4 goes to 1, then 0, then -2, and stops at index
                // 2.
                var index = 0;
                while ((draw -= weightSelector(items[index])) >= 0) index++;
                yield return items[index];
                // Removing the drawn item keeps the results free of repeats and shrinks the total
                // for the next draw.
                items.RemoveAt(index);
            }
        }

        /// <summary>
        /// 重み付き抽選の母集団を作る
        /// </summary>
        public static WeightedSampleSeed<T> ToWeightedSampleSeed<T>(this IEnumerable<T> source, Func<T, int> weightSelector)
        {
            return new WeightedSampleSeed<T>(source, weightSelector);
        }

        /// <summary>
        /// ランダムな順に並べ替える
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
        {
            // Every element weighs 1, so at each draw every remaining element is equally likely.
            return source.WeightedSample(x => 1);
        }

        private static IEnumerable<T> ByAll<T, TKey>(IEnumerable<T> source, Func<T, TKey> selector, int sign)
        {
            var comparer = Comparer<TKey>.Default;
            var result = new List<T>();
            var best = default(TKey);
            foreach (var item in source)
            {
                var key = selector(item);
                // The first element has nothing to compare against, so it is forced to start the
                // result. A sign of -1 inverts the comparer to find the minimum.
                var compared = result.Count == 0 ? 1 : sign * comparer.Compare(key, best);
                if (compared > 0)
                {
                    // A strictly better key discards the ties gathered so far. For a maximum over
                    // keys {2,5,5,1} the result goes [2], then [5], then [5,5], and the 1 is
                    // skipped.
                    result.Clear();
                    best = key;
                }
                if (compared >= 0)
                {
                    result.Add(item);
                }
            }
            // An empty source gives an empty list, and the list is built before it is returned.
            return result;
        }
    }
}
