/*
 * Adds UniRx subject helpers that complete a subject only when it has subscribers and emit a Unit
 * value without naming it.
 */
namespace Assets.Scripts.Extensions.UniRx
{
    using global::UniRx;

    public static class SubjectExtensions
    {
        public static void RaiseOnCompletedOnDestroy<T>(this Subject<T> subject)
        {
            // A null subject, or one that nobody has subscribed to yet, is skipped without error.
            if (subject != null && subject.HasObservers)
            {
                subject.OnCompleted();
            }
        }

        /// <summary>
        /// 値を持たない通知を流す
        /// </summary>
        public static void OnNext(this Subject<Unit> subject)
        {
            subject.OnNext(Unit.Default);
        }
    }
}
