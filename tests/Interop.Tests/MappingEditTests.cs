/*
 * Checks that edits to the PID-to-3D class mapping of the current project survive a commit and
 * reload. The test builds a plant project with a piping part, opens it as the current project and
 * gets its interop mapping, which reports itself loaded. It maps a PID class to one 3D class, adds
 * a property pair and a subtype under a second 3D class, and clears the first class map. After
 * committing, unloading and loading, it reads the results back and then undoes the property and
 * subtype mappings. Like the interop tests, it joins the "CurrentProject" collection and closes
 * the project in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace Interop.Tests
{
    [Collection("CurrentProject")]
    public class MappingEditTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "mapping-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        [Fact]
        public void AClassMapsToTwoThreeDClassesKeepsItsSubtypesAndPropertiesThroughCommitAndReload()
        {
            PlantProject plant = PlantProject.CreateProject(m_folder, "Plant1", "piping only");
            File.WriteAllText(Path.Combine(m_folder, "Piping.xml"), "<Project />");
            PipingProject template = new PipingProject();
            template.InitializeNewContent(Path.Combine(m_folder, "Piping.xml"));
            plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(m_folder, "Piping"),
                DrawingFolder = Path.Combine(m_folder, "Piping", "Models"),
                Template = template
            });
            plant.Close();
            new P3dProjectPartsApplication().Initialize();
            PlantApplication.OpenProject(Path.Combine(m_folder, PlantProject.ProjectFileName));

            PnPInteropMapping mapping = PnPInteropMapping.GetInteropMapping();
            Assert.True(mapping.IsLoaded());
            Assert.True(mapping.MapPIDClassTo3dClass("GateValve", "Valve"));
            Assert.True(mapping.MapPIDPropertyTo3dProperty("GateValve", "Size", "NominalDiameter", true));
            // Mapping a subtype under BallValve also maps GateValve to BallValve, which is why
            // BallValve is the only mapped 3D class once Valve is cleared.
            Assert.True(mapping.MapPIDClassToSubType("GateValve", "BallValve", "Ball_Inline"));
            Assert.True(mapping.ClearPIDTo3dClassMap("GateValve", "Valve"));   // the first map goes, its pairs stay with the class
            // The edits are committed before unloading, so the reload reads them back from the
            // project.
            mapping.CommitChanges();
            mapping.Unload();
            mapping.Load();

            // After Valve was cleared, both the full list and the first-mapped list hold only
            // BallValve.
            Assert.Equal(new[] { "BallValve" }, mapping.GetMapped3dClasses("GateValve").Cast<string>());
            Assert.Equal(new[] { "BallValve" }, mapping.GetFirstMapped3dClasses("GateValve").Cast<string>());
            Assert.Equal(new[] { "Ball_Inline" }, mapping.GetCurrentMap().FindClassPropertyMap("GateValve", "BallValve").SubTypes.Cast<string>());
            Assert.True(mapping.IsPIDPropertyMapped("GateValve", "Size"));
            Assert.Equal("NominalDiameter", mapping.GetMappedProperty("GateValve", "Size"));
            Assert.True(mapping.UnMapPIDPropertyTo3dProperty("GateValve", "Size"));
            // Once the property is unmapped, GetMappedProperty returns an empty string rather than
            // null.
            Assert.Equal(string.Empty, mapping.GetMappedProperty("GateValve", "Size"));
            Assert.True(mapping.UnMapPIDClassToSubType("GateValve", "BallValve", "Ball_Inline"));
            // A second unmap of the same subtype finds nothing to remove and returns false.
            Assert.False(mapping.UnMapPIDClassToSubType("GateValve", "BallValve", "Ball_Inline"));
        }
    }
}
