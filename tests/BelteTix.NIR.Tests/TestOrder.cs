using Xunit;

// The device stand-in's fixed port and the one test database are shared by every test class.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
