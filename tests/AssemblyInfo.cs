using Xunit;

// The tests share the stand-in's schemes and the package files, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
