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
        /// ページ分け。page は 1 から数える
        /// </summary>
        public static IEnumerable<T> Paginate<T>(this IEnumerable<T> source, int pageSize, int page)
        {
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

        private static IEnumerable<T> ByAll<T, TKey>(IEnumerable<T> source, Func<T, TKey> selector, int sign)
        {
            var comparer = Comparer<TKey>.Default;
            var result = new List<T>();
            var best = default(TKey);
            foreach (var item in source)
            {
                var key = selector(item);
                var compared = result.Count == 0 ? 1 : sign * comparer.Compare(key, best);
                if (compared > 0)
                {
                    result.Clear();
                    best = key;
                }
                if (compared >= 0)
                {
                    result.Add(item);
                }
            }
            return result;
        }
    }
}
