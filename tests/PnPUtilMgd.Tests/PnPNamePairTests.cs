/*
 * Checks that sorting PnPNamePair values orders them by name, ascending, including a pair built
 * with only a name.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.PnPUtilMgd;
using Xunit;

namespace PnPUtilMgd.Tests
{
    public class PnPNamePairTests
    {
        [Fact]
        public void NamePairsSortByNameAscending()
        {
            var pairs = new List<PnPNamePair> { new PnPNamePair("Valve", "Gate"), new PnPNamePair("Elbow", "Bend"), new PnPNamePair("Pipe") };

            pairs.Sort();

            Assert.Equal(new[] { "Elbow", "Pipe", "Valve" }, pairs.Select(pair => pair.Name));
        }
    }
}
