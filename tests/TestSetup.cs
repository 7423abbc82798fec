using Xunit;

// The Unity stand-in's world is one per process, as Unity's is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
