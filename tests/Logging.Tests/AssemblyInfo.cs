using Xunit;

// NLog's LogManager, Console.Out and the trace listeners are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
