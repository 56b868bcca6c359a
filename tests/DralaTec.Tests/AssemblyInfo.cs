using Xunit;

// Xamarin.Forms' state is process-wide: tests that start the app run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
