/*
 * Runs coroutines in sequence or in parallel on a host MonoBehaviour, wraps actions as coroutines,
 * and chains click-driven steps with UniRx. A sequential run starts each routine only after the
 * previous one ends. A parallel run starts them all first and then waits on each handle, so it
 * lasts as long as the slowest routine. The onComplete overloads call the callback from an outer
 * coroutine after the last wait. ConvertToCoroutine and WaitCoroutine are iterators, so their
 * actions run only once the returned enumerator is started.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Extensions
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// コルーチンを配列の順に一つずつ実行する
        /// </summary>
        public static Coroutine StartCoroutineContinue(this MonoBehaviour self, params IEnumerator[] routines)
        {
            return self.StartCoroutineContinue(routines, null);
        }

        /// <summary>
        /// コルーチンを順に一つずつ実行し、全て終わったら onComplete を呼ぶ
        /// </summary>
        public static Coroutine StartCoroutineContinue(this MonoBehaviour self, IEnumerable<IEnumerator> routines, UnityAction onComplete)
        {
            return self.StartCoroutine(Continue(self, routines, onComplete));
        }

        private static IEnumerator Continue(MonoBehaviour self, IEnumerable<IEnumerator> routines, UnityAction onComplete)
        {
            foreach (var routine in routines)
            {
                // Waiting on the nested coroutine keeps the next routine from starting until this
                // one, and anything it waits on, has finished.
                yield return self.StartCoroutine(routine);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// コルーチンを同時に開始し、全て終わるまで待つ
        /// </summary>
        public static Coroutine StartCoroutineParallel(this MonoBehaviour self, params IEnumerator[] routines)
        {
            return self.StartCoroutine(Parallel(self, routines));
        }

        /// <summary>
        /// コルーチンを runner 上で同時に開始し、全て終わるまで待つ
        /// </summary>
        public static Coroutine StartCoroutineParallel(this IEnumerator[] routines, MonoBehaviour runner)
        {
            return runner.StartCoroutineParallel(routines);
        }

        /// <summary>
        /// コルーチンを同時に開始し、全て終わったら onComplete を呼ぶ
        /// </summary>
        public static Coroutine StartCoroutineParallel(this MonoBehaviour self, IEnumerable<IEnumerator> routines, UnityAction onComplete)
        {
            // ToArray enumerates the sequence up front, so every routine is obtained before any of
            // them starts.
            return self.StartCoroutine(Parallel(self, routines.ToArray(), onComplete));
        }

        private static IEnumerator Parallel(MonoBehaviour self, IEnumerator[] routines, UnityAction onComplete)
        {
            yield return self.StartCoroutine(Parallel(self, routines));
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private static IEnumerator Parallel(MonoBehaviour self, IEnumerator[] routines)
        {
            // ToArray forces every StartCoroutine call to happen now. Left lazy, each routine
            // would start only when the loop reached it, and the routines would run one after
            // another.
            var running = routines.Select(self.StartCoroutine).ToArray();
            foreach (var coroutine in running)
            {
                // The routines are already running, so waiting on each in turn ends when the
                // slowest ends. For example, routines of 1 s and 3 s finish together after 3 s.
                yield return coroutine;
            }
        }

        /// <summary>
        /// 処理をコルーチンにする。onError が無ければ例外はそのまま投げる
        /// </summary>
        public static IEnumerator ConvertToCoroutine(this MonoBehaviour self, UnityAction action, UnityAction onComplete = null, UnityAction<System.Exception> onError = null)
        {
            // With onError set, an exception from action goes to onError and onComplete is
            // skipped. Without onError, the filter lets the exception propagate out of MoveNext to
            // whatever is running the coroutine.
            try
            {
                action();
            }
            catch (System.Exception ex) when (onError != null)
            {
                onError(ex);
                yield break;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        /// <summary>
        /// コルーチンを順に一つずつ実行する
        /// </summary>
        public static Coroutine StartCoroutineContinue(this MonoBehaviour self, IEnumerable<IEnumerator> routines)
        {
            return self.StartCoroutineContinue(routines, null);
        }

        /// <summary>
        /// 処理をコルーチンにする。action の後で yielder を待つ
        /// </summary>
        public static IEnumerator ConvertToCoroutine(this MonoBehaviour self, UnityAction action, YieldInstruction yielder)
        {
            action();
            yield return yielder;
        }

        /// <summary>
        /// 処理をコルーチンにする。before を待ってから action を呼び、after を待つ
        /// (generic so that a call passing two nulls still means the onComplete/onError overload)
        /// </summary>
        public static IEnumerator ConvertToCoroutine<TYield>(this MonoBehaviour self, UnityAction action, TYield before, TYield after)
            where TYield : YieldInstruction
        {
            // A null instruction here waits a single frame.
            yield return before;
            action();
            yield return after;
        }

        /// <summary>
        /// yieldInstruction を待ってから action を呼ぶ
        /// </summary>
        public static IEnumerator WaitCoroutine(this MonoBehaviour self, YieldInstruction yieldInstruction, UnityAction action = null)
        {
            yield return yieldInstruction;
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// 手順を順に実行する。偶数番目はタップで、奇数番目は前の手順から一秒後に実行する
        /// （タップで吹き出しの一行を出し、一秒後に次へ進むタップを待つ）。self が破棄されると止まる
        /// </summary>
        public static void AddRxComponent(this MonoBehaviour self, params System.Action<Unit>[] steps)
        {
            var chain = Observable.Return(Unit.Default);
            for (var i = 0; i < steps.Length; i++)
            {
                // A step at an even index waits for the next mouse button 0 press after the
                // previous step; a step at an odd index runs one second after it. For four steps:
                // press, step 0, one second, step 1, press, step 2, one second, step 3.
                chain = i % 2 == 0
                    ? chain.SelectMany(Observable.EveryUpdate().Where(_ => Input.GetMouseButtonDown(0)).Take(1).AsUnitObservable())
                    : chain.Delay(System.TimeSpan.FromSeconds(1));
                chain = chain.Do(steps[i]);
            }

            // The subscription is disposed with self, so destroying self drops any pending steps.
            // With no steps, the chain just emits once and completes.
            chain.Subscribe().AddTo(self);
        }
    }
}
