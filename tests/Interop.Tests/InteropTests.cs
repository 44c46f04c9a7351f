/*
 * Exercises the interop helpers: the catalogue of 3D pipe sizes, lookup of the current project's
 * piping part and its links manager, and bitmap and icon utilities. The project test builds a
 * plant project with one piping part on disk and closes it. It then initialises the piping part
 * application and opens the project as the current one. That current project is global, so the
 * class joins the "CurrentProject" collection, whose tests xUnit does not run in parallel. Dispose
 * closes whatever project is open before deleting the folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace Interop.Tests
{
    [Collection("CurrentProject")]
    public class InteropTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "interop-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        [Fact]
        public void SizeMappingGetsTheThreeDSizesOfOneStandardWithoutThePlaceholder()
        {
            // Each list holds only its own unit system, and neither holds the "Undefined Size"
            // entry. Inch sizes end in a double quote and metric ones in mm. The test expects 38
            // of each, with the inch list starting at 0.125".
            string[] imperial = PnPInterop.GetAll3dImperialSizes().Cast<string>().ToArray();
            string[] metric = PnPInterop.GetAll3dMetricSizes().Cast<string>().ToArray();

            Assert.Equal(38, imperial.Length);
            Assert.Equal(new[] { "0.125\"", "0.25\"", "0.375\"", "0.5\"" }, imperial.Take(4));
            Assert.Contains("2\"", imperial);
            Assert.DoesNotContain(imperial, s => s.EndsWith("mm") || s == "Undefined Size");
            Assert.Equal(38, metric.Length);
            Assert.Contains("50mm", metric);
            Assert.DoesNotContain(metric, s => s.EndsWith("\"") || s == "Undefined Size");
        }

        [Fact]
        public void PartsOfTheCurrentProjectAndTheirLinksManagers()
        {
            // With no project open, the lookup returns null.
            Assert.Null(PnPInterop.Get3dProject());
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
            // The project is reopened through PlantApplication so that it becomes the current
            // project the interop lookups read.
            PlantApplication.OpenProject(Path.Combine(m_folder, PlantProject.ProjectFileName));

            Project piping = PnPInterop.Get3dProject();
            Assert.IsType<PipingProject>(piping);
            // The 3D links manager is the piping part's own manager. No PID part was created, so
            // both PID lookups below are null.
            Assert.Same(piping.DataLinksManager, PnPInterop.Get3dLinksManager());
            Assert.NotNull(PnPInterop.Get3dLinksManager());
            Assert.Null(PnPInterop.GetPIDProject());
            Assert.Null(PnPInterop.GetPIDLinksManager());
        }

        [Fact]
        public void BackgroundColourGoesToTheMatchingPixelsAndTheirNeighbours()
        {
            using (Bitmap image = new Bitmap(4, 1))
            {
                image.SetPixel(0, 0, Color.White);
                image.SetPixel(1, 0, Color.Red);
                image.SetPixel(2, 0, Color.Blue);
                image.SetPixel(3, 0, Color.FromArgb(254, 255, 255, 255));
                // White pixels and their neighbours become black. Blue at pixel 2 has red and the
                // alpha-254 white as neighbours, neither of which matches opaque white, so it
                // keeps its colour.
                ImageUtils.ChangeBackgroundColor(Color.White, Color.Black, image);
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(1, 0).ToArgb());   // next to a white pixel
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(2, 0).ToArgb());
                Assert.Equal(Color.FromArgb(254, 255, 255, 255).ToArgb(), image.GetPixel(3, 0).ToArgb());   // alpha differs
            }
        }

        [Fact]
        public void StretchBitmapTruncatesScaledSizesAndKeepsAnUnchangedOne()
        {
            using (Bitmap image = new Bitmap(15, 16))
            {
                image.SetResolution(96, 96);
                // Scaled sizes are truncated: 15×1.25 = 18.75 gives a width of 18, and 16×1.5 = 24
                // gives a height of 24.
                Image scaled = HiPPiUtils.StretchBitmap(image, 1.25, 1.5);
                Assert.Equal(new Size(18, 24), scaled.Size);
                // Both calls return the very same bitmap object rather than a new one.
                Assert.Same(image, HiPPiUtils.StretchBitmap(image, 15, 16));
                Assert.Same(image, HiPPiUtils.StretchBitmap(image, 0, 10));
            }
        }

        [Fact]
        public void IconsComeFromTheModuleResourcesByName()
        {
            // Icons are loaded by resource name, and an unknown name yields null. The loaded
            // icon's handle is released with DestoryIconHandle after the size check.
            Icon icon = HiPPiUtils.GetIcon("RCDATA_ICO_LIGHT_SPECUPDATE_NOTIFY_16");
            Assert.Equal(new Size(16, 16), icon.Size);
            HiPPiUtils.DestoryIconHandle(icon);
            Assert.Null(HiPPiUtils.GetIcon("RCDATA_ICO_NO_SUCH_ICON"));
        }
    }
}
