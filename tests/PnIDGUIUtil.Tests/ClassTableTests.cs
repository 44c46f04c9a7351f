/*
 * Checks PnPUtilClass.IsTableValid on a Pumps table whose BitwiseFlagValue attribute is set from a
 * string, or left unset, for one P&ID standard at a time; each data row gives the expected answer.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace PnIDGUIUtil.Tests
{
    /// <summary>Which classes a P&amp;ID standard offers: bits of the table's BitwiseFlagValue.</summary>
    public class ClassTableTests
    {
        private static PnPTable Table(string flags)
        {
            var table = new PnPTable("Pumps");
            // A null flags string leaves the attribute off entirely, so the last data row covers a
            // table with no BitwiseFlagValue at all.
            if (flags != null)
                table.SetTableAttribute("BitwiseFlagValue", flags, "int");
            return table;
        }

        [Theory]
        [InlineData("10", PnidStandard.Jis, true)]
        [InlineData("10", PnidStandard.Iso, false)]
        [InlineData("16", PnidStandard.UScs, true)]
        [InlineData("4", PnidStandard.UScs, false)]
        [InlineData("0", PnidStandard.eDIN_Metric, true)]
        [InlineData("x", PnidStandard.Jis, false)]
        [InlineData(null, PnidStandard.eDIN_Metric, false)]
        public void TableIsOfferedWhenItsStandardBitIsSet(string flags, PnidStandard standard, bool offered)
        {
            Assert.Equal(offered, PnPUtilClass.IsTableValid(Table(flags), standard));
        }
    }
}
