using Xunit;

// The program keeps process-wide state (the translator, the UI-thread handler, settings): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
