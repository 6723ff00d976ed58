/*
 * Extension methods that bind an observable to a UI Text component: each value is written to
 * text.text and errors go to the supplied onError.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        /// <summary>
        /// The string overload assigns each value as it is, with no ToString call.
        /// </summary>
        public static IDisposable SubscribeToText(this IObservable<string> source, Text text, Action<Exception> onError)
        {
            return source.Subscribe(x => text.text = x, onError);
        }

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Action<Exception> onError)
        {
            return source.Subscribe(x => text.text = x.ToString(), onError);
        }

        /// <summary>
        /// The selector chooses the string that is shown; for example, x =&gt; x.ToString("0.0")
        /// displays 3.14159 as 3.1.
        /// </summary>
        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Func<T, string> selector, Action<Exception> onError)
        {
            return source.Subscribe(x => text.text = selector(x), onError);
        }
    }
}
