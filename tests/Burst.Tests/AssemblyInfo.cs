using Xunit;

// The Unity stand-in runs one frame loop on one thread with static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
