using Xunit;

// The stand-in's scene, time and input are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
