// Replaces UniRx: CancellationToken, handed to coroutines started by Observable.FromCoroutine;
// it reports cancellation once the subscription is disposed. The default one never cancels.
namespace UniRx
{
    public struct CancellationToken
    {
        readonly ICancelable source;

        internal static readonly CancellationToken None = default;

        internal CancellationToken(ICancelable source)
        {
            this.source = source;
        }

        public bool IsCancellationRequested => source != null && source.IsDisposed;
    }
}
