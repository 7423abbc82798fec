using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The Unity stand-in's world is one per process, as Unity's is: tests run one at a time, and the Facebook test
// screen, which starts the game's services a second time, runs last.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("FacebookTestScreenLast", "Tests")]

public class FacebookTestScreenLast : ITestCollectionOrderer {
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
        testCollections.OrderBy(c => c.DisplayName.Contains(nameof(FacebookTestScreenTests)) ? 1 : 0);
}
