using Xunit;

// Each test runs the app as a child process: one at a time, so that none waits on another for the CPU.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
