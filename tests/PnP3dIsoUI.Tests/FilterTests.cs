/*
 * These tests check that ISOUIHelper.ParseFilter turns each OR branch into a FilterProfile holding
 * its Type values, EndType values and negated comparisons (under PropertiesNot). Text without a
 * complete condition yields an empty list, and empty text yields null.
 */
using System.Linq;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Xunit;

namespace PnP3dIsoUI.Tests
{
    /// <summary>The iso settings' filter text split into the component, end type and property choices the settings UI shows.</summary>
    public class FilterTests
    {
        [Fact]
        public void ParseFilter_SplitsOrBranchesIntoComponentsEndTypesAndProperties()
        {
            var profiles = ISOUIHelper.ParseFilter("Type='PIPE' OR (Type='FLANGE' AND EndType='FL' AND NOT Size > 4)");

            Assert.Equal(2, profiles.Count);
            // The profiles come back with the later OR branch (FLANGE) at index 0.
            FilterProfile flanges = profiles[0], pipes = profiles[1];
            Assert.Equal(new[] { "PIPE" }, pipes.Components);
            Assert.Equal(new[] { "FLANGE" }, flanges.Components);
            Assert.Equal(new[] { "FL" }, flanges.EndTypes);
            Assert.Equal("> 4", flanges.PropertyProfiles.Single().PropertiesNot["Size"]);
        }

        [Fact]
        public void ParseFilter_OfTextThatIsNoCondition_GivesNoProfile()
        {
            Assert.Empty(ISOUIHelper.ParseFilter("Type = "));
            Assert.Null(ISOUIHelper.ParseFilter(""));
        }
    }
}
