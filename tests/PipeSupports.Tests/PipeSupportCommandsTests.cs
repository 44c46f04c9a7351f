using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dPipeSupportsUtil;
using Autodesk.ProcessPower.PnPUtilMgd;
using Autodesk.ProcessPower.PnP3dObjects;
using Part = Autodesk.ProcessPower.PnP3dObjects.Part;
using AcPp3dObjectsUtils = Autodesk.ProcessPower.AcPp3dObjectsUtils;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace PipeSupports.Tests
{
    public class PipeSupportCommandsTests : IDisposable
    {
        // Two pipes (100: 0,0,0-10,0,0 on line P-101; 101: 10,1,0-10,10,0 on line P-102) joined by an elbow (102),
        // a block SHOE placed on pipe 100 (300), the current size 100mm, line P-102 locked.
        public const string PipingDrawing =
            "BlockTableRecord handle=50 name=SHOE\n" +
            "Line owner=50 start=0,0,0 end=0,0,-1\n" +
            "Autodesk.ProcessPower.PnP3dObjects.Pipe,PnP3dObjectsMgd handle=100 x=1001:AcPp3dPart x=1000:Pipe x=1000:100mm x=1000:P x=1000:P-101 x=1010:0,0,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:0,0,0 x=1011:-1,0,0 x=1000:S2 x=1010:10,0,0 x=1011:1,0,0" +
            " x=1001:AcPp3dConnections x=1000:S2 x=1005:102 x=1000:S1\n" +
            "Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset,PnP3dObjectsMgd handle=102 x=1001:AcPp3dPart x=1000:Elbow x=1000:100mm x=1000:ELL90 x=1000:P-101 x=1010:10,0,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:10,0,0 x=1011:-1,0,0 x=1000:S2 x=1010:10,1,0 x=1011:0,1,0" +
            " x=1001:AcPp3dConnections x=1000:S1 x=1005:100 x=1000:S2 x=1000:S2 x=1005:101 x=1000:S1\n" +
            "Autodesk.ProcessPower.PnP3dObjects.Pipe,PnP3dObjectsMgd handle=101 x=1001:AcPp3dPart x=1000:Pipe x=1000:100mm x=1000:P x=1000:P-102 x=1010:10,1,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:10,1,0 x=1011:0,-1,0 x=1000:S2 x=1010:10,10,0 x=1011:0,1,0" +
            " x=1001:AcPp3dConnections x=1000:S1 x=1005:102 x=1000:S2\n" +
            "BlockReference handle=300 block=SHOE position=4,0,0\n" +
            "Xrecord key=P3dUISettings data=1:CurrentSize data=1:100mm\n" +
            "Xrecord key=AcPp3dLockedLines data=1:P-102\n";

        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pipesupports-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            foreach (Document doc in Application.DocumentManager.ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>A plant project with a piping part holding the drawing Model1.dwg (the piping drawing), opened as the current project.</summary>
        public static string OpenPipingProject(string folder, string drawingText)
        {
            string templateFolder = Path.Combine(folder, "Template");
            Directory.CreateDirectory(templateFolder);
            File.WriteAllText(Path.Combine(templateFolder, "Piping.xml"), "<Project Units=\"Imperial\" />");
            PipingProject template = new PipingProject();
            template.InitializeNewContent(Path.Combine(templateFolder, "Piping.xml"));
            string projectFolder = Path.Combine(folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant1", "pipe supports");
            plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(projectFolder, "Piping"),
                DrawingFolder = Path.Combine(projectFolder, "Piping", "Models"),
                Template = template
            });
            plant.Close();
            new P3dProjectPartsApplication().Initialize();
            PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName));
            string drawing = Path.Combine(projectFolder, "Piping", "Models", "Model1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(drawing));
            File.WriteAllText(drawing, drawingText);
            Document doc = Application.DocumentManager.Open(drawing);
            PlantApplication.ProjectPart("Piping").DataLinksManager.EnlistDrawing(doc.Database);
            doc.CloseAndDiscard();
            return drawing;
        }

        /// <summary>Opens the drawing in the host stand-in with the prompt answers; messages go to the returned writer.</summary>
        private static StringWriter Open(string drawing, string answers)
        {
            StringWriter output = new StringWriter();
            HostConsole.In = new StringReader(answers);
            HostConsole.Out = output;
            Application.DocumentManager.Open(drawing);
            return output;
        }

        private static ObjectId Id(long handle)
        {
            ObjectId id;
            Assert.True(Application.DocumentManager.MdiActiveDocument.Database.TryGetObjectId(new Handle(handle), out id));
            return id;
        }

        private static Part Get(long handle)
        {
            using (Transaction tr = Id(handle).Database.TransactionManager.StartOpenCloseTransaction())
                return (Part)tr.GetObject(Id(handle), OpenMode.ForRead);
        }

        /// <summary>The last support in model space.</summary>
        private static Support LastSupport()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                return ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Support>().Last();
        }

        private static NominalDiameter CurrentSize() => NominalDiameter.FromDisplayString((NominalDiameterMap)null, new UISettings().CurrentSize);

        // The commands' class does not load under Mono (its static field is the WPF shape browser; the host runner
        // reports it and the commands are unknown there), so the job runs the calls each command makes, in its order.
        [Fact]
        public void ConvertDetachAttachAndAddSupportsOnThePiping()
        {
            string drawing = OpenPipingProject(m_folder, PipingDrawing);
            StringWriter output = Open(drawing, string.Join("\n",
                "",                            // convert: nothing picked
                "300", "5,5,0", "4,0,0",       // convert: the block; a point off the piping, then one on pipe 100
                "",                            // attach: no parts picked
                "100 102 304",                 // attach: pipe 100, the elbow and (passed over) the support itself
                "", "10,5,0") + "\n");       // add: an empty answer, then a point on pipe 101

            // PlantPipeSupportConvert
            Assert.True(CommandChecking.CommandCheckWarning("PLANTPIPESUPPORTCONVERT"));
            Assert.False(PipeSupportType.convert(CurrentSize()));
            Assert.True(PipeSupportType.convert(CurrentSize()));
            Assert.True(Id(0x300).IsErased);
            Support support = LastSupport();
            Assert.Equal("304", support.Handle.ToString());
            Assert.Equal(new[] { "SHOE", "100mm", "S1" }, new[] { support.ScriptName, support.Size, support.GetPorts().Single().Name });
            Assert.Equal(new Point3d(4, 0, 0), support.Position);
            Assert.Equal(new[] { "100" }, support.GetConnections().Select(c => c.OtherPartId.Handle.ToString()));
            Assert.Contains("Point is not on piping.", output.ToString());

            // PlantPipeSupportDetach: detached once, then nothing to detach
            Assert.True(AcPp3dObjectsUtils.Runtime.IsPnP3dSupport(support.ObjectId));
            Assert.False(AcPp3dObjectsUtils.Runtime.IsPartOnLockedLine(support.ObjectId));
            Assert.True(UIWrapper.pipeSupportDetachEntities(support.ObjectId));
            Assert.False(UIWrapper.pipeSupportDetachEntities(support.ObjectId));
            Assert.Empty(Get(0x100).GetConnections().Where(c => c.OtherPartId == support.ObjectId));

            // PlantPipeSupportAttach
            Assert.False(UIWrapper.pipeSupportAttachEntities("Pick entities to attach to pipe support: ", support.ObjectId));
            Assert.True(UIWrapper.pipeSupportAttachEntities("Pick entities to attach to pipe support: ", support.ObjectId));
            Assert.Equal(new[] { "100", "102" }, support.GetConnections().Select(c => c.OtherPartId.Handle.ToString()));
            Assert.Contains(Get(0x102).GetConnections(), c => c.OtherPartId == support.ObjectId && c.OtherPort == "S1");

            // PlantPipeSupportAdd, once the shape browser closed on a dummy leg: an empty answer, then a point on pipe 101
            PipeSupportType.InsertPipeSupport("CSGD001", CurrentSize());
            Support leg = LastSupport();
            Assert.Equal(new[] { "CSGD001", "100mm", "101" }, new[] { leg.ScriptName, leg.Size, leg.GetConnections().Single().OtherPartId.Handle.ToString() });
            Assert.Equal(new Point3d(10, 5, 0), leg.Position);

            // The support on line P-102 (locked) is refused by attach/detach.
            Assert.True(AcPp3dObjectsUtils.Runtime.IsPartOnLockedLine(leg.ObjectId));
            Assert.Contains("Pipe support 304 attached to 2 part(s).", output.ToString());
            Assert.Contains("Pipe support CSGD001 (100mm) added to pipe 101.", output.ToString());
        }
    }
}
