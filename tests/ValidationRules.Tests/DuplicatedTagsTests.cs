/*
 * Checks the duplicated P&ID tags rule through InteropProject, which builds a plant project in a
 * temp folder. Each test adds tagged rows and links them to circle handles in a drawing. It then
 * runs validation with that one rule enabled and reads the manager's errors, all of which must be
 * DuplicatedPIDTagsError. The tests cover a plain duplicate run through the host VALIDATE command,
 * nozzle tags qualified by their owning equipment and skipped tags ending in a question mark. They
 * also check that reporting is limited to the drawings validated.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Validation;
using Xunit;

namespace ValidationRules.Tests
{
    /// <summary>090's duplicated P&amp;ID tags rule run by 079's manager over a P&amp;ID project's opened drawings.</summary>
    [Collection("The current plant project")]   // PlantApplication holds one current project: no two tests at once
    public class DuplicatedTagsTests
    {
        /// <summary>VALIDATE on a project with a P&amp;ID and a piping part, P-101 on two P&amp;ID items: both are listed.</summary>
        [Fact]
        public void ValidateListsBothItemsTaggedP101()
        {
            using (InteropProject project = new InteropProject(true))
            {
                // Drawing D1 gets three circles; each Link ties a new row to a handle in this
                // latest drawing.
                project.Drawing("D1.dwg", "2A", "2B", "2C");
                project.Link(project.Row("Equipment", "P-101"), "2A");
                project.Link(project.Row("Equipment", "P-102"), "2B");
                project.Link(project.Row("Equipment", "P-101"), "2C");   // the deliberate duplicate

                // Runs through the host runner, with its output written to a StringWriter that is
                // never read.
                AcPpValidationManager manager = project.RunValidate(DuplicatedPIDTagsRule.ConstGuid(), project.DrawingFile("D1.dwg"), new StringWriter());

                // The interop module's nine rules came in through its native export.
                Assert.Equal(9, manager.Rules.Count(rule => rule.GetType().Assembly == typeof(DuplicatedPIDTagsRule).Assembly));
                List<DuplicatedPIDTagsError> errors = Errors(manager);
                // Only the two P-101 items at 0x2A and 0x2C are reported; P-102 at 0x2B is not.
                Assert.Equal(new long[] { 0x2A, 0x2C }, errors.Select(e => e.ObjectId.DwgHandle).OrderBy(h => h).ToArray());
                Assert.All(errors, e => Assert.Equal("P-101", e.DisplayName));
                Assert.All(errors, e => Assert.Equal("Equipment", e.ClassName));
                Project part = PlantApplication.ProjectPart("PnId");
                // Each error's drawing guid must equal the one the PnId part's data links manager
                // gives D1's drawing id.
                string drawingGuid = part.DataLinksManager.GetDrawingGuid(part.DataLinksManager.GetDrawingId(project["D1.dwg"]));
                Assert.All(errors, e => Assert.Equal(drawingGuid, e.DrawingGuid));
                // The first error carries exactly one detail.
                ValidationDetail detail = Assert.Single(errors[0].Details);
                Assert.Equal("Equipment P-101: another item carries the same tag.", detail.HelperString);
            }
        }

        [Fact]
        public void NozzlesAreComparedWithTheirEquipmentsTag()
        {
            using (InteropProject project = new InteropProject(false))
            {
                project.Drawing("D1.dwg", "30", "31", "32", "33", "34", "35");
                // Row returns the new row's id, used below as the owner.
                int e1 = project.Row("Equipment", "E-1");
                int e2 = project.Row("Equipment", "E-2");
                project.Link(project.Own(e1, project.Row("Nozzles", "N1")), "30");
                project.Link(project.Own(e2, project.Row("Nozzles", "N1")), "31");   // N1 of another equipment: not the same tag
                project.Link(project.Own(e1, project.Row("Nozzles", "N2")), "32");
                project.Link(project.Own(e1, project.Row("Nozzles", "N2")), "33");   // N2 twice on E-1
                project.Link(project.Row("Equipment", "E-3?"), "34");                // tags marked invalid are not compared
                project.Link(project.Row("Equipment", "E-3?"), "35");

                List<DuplicatedPIDTagsError> errors = Errors(project.Validate(DuplicatedPIDTagsRule.ConstGuid(), "D1.dwg"));

                // Only N2 under E-1 is duplicated: N1 of E-1 and N1 of E-2 differ once qualified
                // by owner, and the E-3? pair is skipped.
                Assert.Equal(new long[] { 0x32, 0x33 }, errors.Select(e => e.ObjectId.DwgHandle).OrderBy(h => h).ToArray());
                // The display name puts the owner's tag in parentheses after the nozzle tag.
                Assert.All(errors, e => Assert.Equal("N2 (E-1)", e.DisplayName));
            }
        }

        [Fact]
        public void OnlyTheObjectsInTheDrawingsValidatedAreReported()
        {
            using (InteropProject project = new InteropProject(false))
            {
                // P-101 appears once in each drawing, both at handle 2A, making a duplicate across
                // the two drawings.
                project.Drawing("D1.dwg", "2A");
                project.Link(project.Row("Equipment", "P-101"), "2A");
                project.Drawing("D2.dwg", "2A");
                project.Link(project.Row("Equipment", "P-101"), "2A");

                // Only D2 is validated.
                List<DuplicatedPIDTagsError> errors = Errors(project.Validate(DuplicatedPIDTagsRule.ConstGuid(), "D2.dwg"));

                // A single error, for D2's item; D1's half of the duplicate is not reported.
                DuplicatedPIDTagsError error = Assert.Single(errors);
                Project part = PlantApplication.ProjectPart("PnId");
                Assert.Equal(part.DataLinksManager.GetDrawingId(project["D2.dwg"]), error.ObjectId.DwgId);
            }
        }

        private static List<DuplicatedPIDTagsError> Errors(AcPpValidationManager manager)
        {
            // Fails on any error of another type before the cast below.
            Assert.All(manager.Errors, e => Assert.IsType<DuplicatedPIDTagsError>(e));
            return manager.Errors.Cast<DuplicatedPIDTagsError>().ToList();
        }
    }
}
