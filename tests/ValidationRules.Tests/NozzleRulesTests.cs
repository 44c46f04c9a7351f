/*
 * Runs the excess and missing nozzle rules against one shared project setup. In it the model's
 * pump P-101 has nozzles N1 and N2, while the P&ID's pump of that tag has only N1. The same data
 * therefore yields one error from one rule and none from the other.
 */
using System.Linq;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.Validation;
using Xunit;

namespace ValidationRules.Tests
{
    /// <summary>090's nozzle rules comparing the 3D model's equipment with the P&amp;ID's of the same tag.</summary>
    [Collection("The current plant project")]
    public class NozzleRulesTests
    {
        /// <summary>
        /// Rows made before Part("Piping") form the P&amp;ID side. Own attaches each nozzle row to
        /// its pump, and each test disposes the returned project.
        /// </summary>
        private static InteropProject MakeProject()
        {
            InteropProject project = new InteropProject(true);
            project.Drawing("P1.dwg", "40");
            int pidPump = project.Link(project.Row("Equipment", "P-101"), "40");
            project.Own(pidPump, project.Row("Nozzles", "N1"));
            project.Part("Piping");
            project.Drawing("M1.dwg", "50", "51", "52");
            int modelPump = project.Link(project.Row("Equipment", "P-101"), "50");
            project.Link(project.Own(modelPump, project.Row("Nozzle", "N1")), "51");
            project.Link(project.Own(modelPump, project.Row("Nozzle", "N2")), "52");   // one nozzle more than the P&ID's pump
            return project;
        }

        [Fact]
        public void TheModelsPumpWithANozzleMoreIsReportedAsExcess()
        {
            using (InteropProject project = MakeProject())
            {
                AcPpValidationManager manager = project.Validate(ExcessNozzlesRule.ConstGuid(), "M1.dwg");

                ExcessNozzlesError error = Assert.IsType<ExcessNozzlesError>(Assert.Single(manager.Errors));
                Assert.Equal(0x50, error.ObjectId.DwgHandle);
                Assert.Equal("P-101", error.DisplayName);
                // The count is 2 model nozzles minus 1 P&ID nozzle.
                Assert.Equal("Nozzles differing in number: 1", error.Details.Single().HelperString);
            }
        }

        [Fact]
        public void NoNozzleIsMissingFromThatPump()
        {
            using (InteropProject project = MakeProject())
            {
                AcPpValidationManager manager = project.Validate(MissingNozzlesRule.ConstGuid(), "M1.dwg");

                // N1, the P&ID pump's only nozzle, is also on the model pump.
                Assert.Empty(manager.Errors);
            }
        }
    }
}
