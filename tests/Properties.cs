using Xunit;

// The programs keep one open port in static fields, and the stand-in is set through the
// environment, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
