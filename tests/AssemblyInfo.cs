// Tests share the engine stand-in's static state.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
