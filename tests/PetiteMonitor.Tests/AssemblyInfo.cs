// Tests share the static Globals, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
