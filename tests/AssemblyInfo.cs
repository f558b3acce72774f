using Xunit;

// The engine stand-in keeps one scene, one clock and one PlayerPrefs file: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
