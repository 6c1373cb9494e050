using Xunit;

// The program keeps its panel data in process-wide singletons (Configuration, Tract, Settings),
// so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
