// The fax server stand-in's data folder (an environment variable) and the service's WCF port are
// shared by the whole process, so the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
