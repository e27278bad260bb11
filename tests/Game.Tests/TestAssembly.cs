using Xunit;

// The engine stand-in, the game's singletons and the server stand-in's port are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
