// Tests that open loopback ports or touch process-wide state run in one collection, not in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
