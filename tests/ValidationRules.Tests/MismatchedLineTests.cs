/*
 * Checks two validation rules that compare a 3D model item with the P&ID item of the same tag.
 * Each test builds a project and declares the same schemas in the PnId and Piping parts. It then
 * adds one P&ID drawing and one model drawing and runs a single rule, chosen by its guid, against
 * M1.dwg. It expects exactly one error that points at the model's object and carries the P&ID's
 * row id.
 */
using System.Linq;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.Validation;
using Xunit;

namespace ValidationRules.Tests
{
    /// <summary>090's mismatched line rule: a valve of the same tag on line groups of different tags in the P&amp;ID and the model;
    /// and its mismatched class rule.</summary>
    [Collection("The current plant project")]
    public class MismatchedLineTests
    {
        [Fact]
        public void TheModelsValveOnAnotherLineGroupIsReported()
        {
            using (InteropProject project = new InteropProject(true))
            {
                // Both parts get identical schemas, so the line group, pipe line and valve
                // relationships exist on each side.
                foreach (string part in new[] { "PnId", "Piping" })
                {
                    project.Part(part);
                    project.Schema("PipeLineGroup");
                    project.Schema("PipeLine", "PipeLineGroupRelationship", "PipeLineGroup", "PipeLineGroup", "PipeLine", "PipeLine");
                    project.Schema("Valve", "LineInlineAsset", "Line", "PipeLine", "Asset", "Valve");
                }
                project.Part("PnId");
                project.Drawing("P1.dwg", "60");
                // Link returns the row id, kept to check the error's P&ID row against; the valve
                // row is linked at handle "60" of P1.dwg.
                int pidValve = project.Link(project.Row("Valve", "V-1"), "60");
                int pidLine = project.Row("PipeLine", null);
                project.Relate("PipeLineGroupRelationship", "PipeLineGroup", project.Row("PipeLineGroup", "L-1"), "PipeLine", pidLine);
                project.Relate("LineInlineAsset", "Line", pidLine, "Asset", pidValve);
                project.Part("Piping");
                project.Drawing("M1.dwg", "70");
                int modelValve = project.Link(project.Row("Valve", "V-1"), "70");
                int modelLine = project.Row("PipeLine", null);
                // The model valve has the same tag as the P&ID valve, but its pipe line belongs to
                // group L-2 while the P&ID's belongs to L-1; that difference is what the single
                // expected error is about.
                project.Relate("PipeLineGroupRelationship", "PipeLineGroup", project.Row("PipeLineGroup", "L-2"), "PipeLine", modelLine);
                project.Relate("LineInlineAsset", "Line", modelLine, "Asset", modelValve);

                AcPpValidationManager manager = project.Validate(MismatchedLineRule.ConstGuid(), "M1.dwg");

                MismatchedLineError error = Assert.IsType<MismatchedLineError>(Assert.Single(manager.Errors));
                // The model valve was linked at handle "70", which the error gives as the hex
                // value 0x70.
                Assert.Equal(0x70, error.ObjectId.DwgHandle);
                Assert.Equal(pidValve, error.PidRowId);
                Assert.Equal("Valve V-1 (?, ?) lies on another line group than in the P&ID (L-1 in P1.dwg).", error.Details.Single().HelperString);
            }
        }

        [Fact]
        public void TheModelsItemOfAnotherClassIsReportedWithItsOwnClassAndTag()
        {
            using (InteropProject project = new InteropProject(true))
            {
                foreach (string part in new[] { "PnId", "Piping" })
                {
                    project.Part(part);
                    project.Schema("Valve");
                }
                project.Part("PnId");
                project.Drawing("P1.dwg", "60");
                int pidValve = project.Link(project.Row("Valve", "V-1"), "60");
                project.Part("Piping");
                project.Drawing("M1.dwg", "70");
                // The model item carries the same tag V-1 but is an Equipment row, so the type
                // rule reports it under its own class and tag and names the P&ID's class.
                project.Link(project.Row("Equipment", "V-1"), "70");

                AcPpValidationManager manager = project.Validate(MismatchedTypeRule.ConstGuid(), "M1.dwg");

                MismatchedTypeError error = Assert.IsType<MismatchedTypeError>(Assert.Single(manager.Errors));
                Assert.Equal(pidValve, error.PidRowId);
                Assert.Equal("Equipment V-1 is a Valve in the P&ID drawing P1.dwg.", error.Details.Single().HelperString);
            }
        }
    }
}
