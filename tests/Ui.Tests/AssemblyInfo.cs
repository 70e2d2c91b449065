// The language, paths and services are process-wide statics.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
