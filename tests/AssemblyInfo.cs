// Windows Forms under Mono does not take forms shown from several threads at once: the test classes
// run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
