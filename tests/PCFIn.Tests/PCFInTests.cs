using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using PCFIn;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using RepositoryPart = Autodesk.ProcessPower.PartsRepository.Part;

namespace PCFIn.Tests
{
    /// <summary>
    /// -PLANTPCFTOPIPE through the host runner on a metric piping project whose spec CS150 is made through the parts
    /// repository (100 mm pipe, elbow, tee: BV ends; weld-neck flange FL/BV; gate valve FL/FL), with the joints BV-BV and
    /// FL-FL, and a PCF of line L-100: pipe, elbow, pipe, tee with a branch pipe, pipe, flange, valve.
    /// </summary>
    public class PCFInTests : IDisposable
    {
        private const string Pcf =
            "ISOGEN-FILES ISOGEN.FLS\nUNITS-BORE MM\nUNITS-CO-ORDS MM\nUNITS-WEIGHT KGS\nUNITS-BOLT-DIA MM\nUNITS-BOLT-LENGTH MM\nPIPELINE-REFERENCE L-100\n    PIPING-SPEC CS150\n" +
            "PIPE\n    END-POINT 0.0 0.0 0.0 100 BW\n    END-POINT 1000.0 0.0 0.0 100 BW\n    PIPING-SPEC CS150\n" +
            "ELBOW\n    END-POINT 1000.0 0.0 0.0 100 BW\n    END-POINT 1150.0 150.0 0.0 100 BW\n    CENTRE-POINT 1150.0 0.0 0.0\n    ANGLE 9000\n    SKEY ELBW\n    PIPING-SPEC CS150\n" +
            "PIPE\n    END-POINT 1150.0 150.0 0.0 100 BW\n    END-POINT 1150.0 1000.0 0.0 100 BW\n    PIPING-SPEC CS150\n" +
            "TEE\n    END-POINT 1150.0 1000.0 0.0 100 BW\n    END-POINT 1150.0 1300.0 0.0 100 BW\n    CENTRE-POINT 1150.0 1150.0 0.0\n    BRANCH1-POINT 1300.0 1150.0 0.0 100 BW\n    SKEY TEBW\n    PIPING-SPEC CS150\n" +
            "PIPE\n    END-POINT 1300.0 1150.0 0.0 100 BW\n    END-POINT 2000.0 1150.0 0.0 100 BW\n    PIPING-SPEC CS150\n" +
            "PIPE\n    END-POINT 1150.0 1300.0 0.0 100 BW\n    END-POINT 1150.0 2000.0 0.0 100 BW\n    PIPING-SPEC CS150\n" +
            "FLANGE\n    END-POINT 1150.0 2000.0 0.0 100 BW\n    END-POINT 1150.0 2100.0 0.0 100 FL\n    SKEY FLWN\n    PIPING-SPEC CS150\n" +
            "VALVE\n    END-POINT 1150.0 2100.0 0.0 100 FL\n    END-POINT 1150.0 2300.0 0.0 100 FL\n    SKEY VVFL\n    DESCRIPTION GATE VALVE, FLANGED\n    PIPING-SPEC CS150\n";

        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pcfin-" + Guid.NewGuid().ToString("N"));
        private readonly string m_drawing;
        private readonly string m_pcf;

        public PCFInTests()
        {
            string templateFolder = Path.Combine(m_folder, "Template");
            Directory.CreateDirectory(templateFolder);
            File.WriteAllText(Path.Combine(templateFolder, "Piping.xml"), "<Project Units=\"Metric\" />");
            PipingProject template = new PipingProject();
            template.InitializeNewContent(Path.Combine(templateFolder, "Piping.xml"));
            string projectFolder = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant1", "pcf in");
            PipingProject piping = (PipingProject)plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(projectFolder, "Piping"),
                DrawingFolder = Path.Combine(projectFolder, "Piping", "Models"),
                Template = template
            });
            MakeSpec(piping.GetSpecFileName("CS150"));
            File.WriteAllText(Path.Combine(projectFolder, "Piping", "DefaultConnectorsConfig.xml"),
                "<P3dConnectorsConfiguration><Joints>" +
                "<P3dJoint><Name>Buttweld</Name><EndConditions1><EndCondition>BV</EndCondition></EndConditions1><EndConditions2><EndCondition>BV</EndCondition></EndConditions2></P3dJoint>" +
                "<P3dJoint><Name>Flanged</Name><EndConditions1><EndCondition>FL</EndCondition></EndConditions1><EndConditions2><EndCondition>FL</EndCondition></EndConditions2></P3dJoint>" +
                "</Joints></P3dConnectorsConfiguration>");
            plant.Close();
            new P3dProjectPartsApplication().Initialize();
            PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName));
            m_drawing = Path.Combine(projectFolder, "Piping", "Models", "Model1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(m_drawing));
            File.WriteAllText(m_drawing, string.Empty);
            m_pcf = Path.Combine(m_folder, "L-100.pcf");
        }

        /// <summary>The spec: EngineeringItems (size, end type, family description, geometry definition) with Pipe, Elbow, Tee, Flange, Valve, and Port rows related by PartPort.</summary>
        private static void MakeSpec(string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", fileName);
            using (PnPDatabase db = PnPDatabase.Create(link))
            {
                PnPTable descriptor = new PnPTable("RepositoryDescriptor");
                descriptor.Columns.Add(new PnPColumn("Name", typeof(string), 255));
                db.Tables.Add(descriptor);
                PnPTable items = new PnPTable("EngineeringItems");
                foreach (string name in new[] { "PartFamilyId", "PartFamilyLongDesc", "NominalUnit", "ContentGeometryParamDefinition" })
                    items.Columns.Add(new PnPColumn(name, typeof(string), 255));
                items.Columns.Add(new PnPColumn("NominalDiameter", typeof(double), 0));
                db.Tables.Add(items);
                foreach (string type in new[] { "Pipe", "Elbow", "Tee", "Flange", "Valve" })
                    db.Tables.Add(new PnPTable(type, items, false));
                PnPTable port = new PnPTable("Port");
                foreach (string name in new[] { "PortName", "NominalUnit", "EndType" })
                    port.Columns.Add(new PnPColumn(name, typeof(string), 255));
                port.Columns.Add(new PnPColumn("NominalDiameter", typeof(double), 0));
                db.Tables.Add(port);
                PnPRelationshipType partPort = new PnPRelationshipType("PartPort");
                partPort.RoleTypes.Add(new PnPRoleType("Part", "EngineeringItems", RoleCardinality.One));
                partPort.RoleTypes.Add(new PnPRoleType("Port", "Port", RoleCardinality.Many));
                db.RelationshipTypes.Add(partPort);
                db.AcceptChanges();
            }
            using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(fileName))
            {
                Add(spec, "Pipe", "Pipe, seamless", "", "BV", "BV");
                Add(spec, "Elbow", "Elbow 90 LR", "L1=150,L2=150,A=90", "BV", "BV");
                Add(spec, "Tee", "Tee, equal", "L1=150,L2=150,L3=150", "BV", "BV", "BV");
                Add(spec, "Flange", "Flange, weld neck", "L=100", "FL", "BV");
                Add(spec, "Valve", "Gate valve, flanged", "L=200", "FL", "FL");
                spec.AcceptChanges();
            }
        }

        private static void Add(PipePartSpecification spec, string type, string description, string definition, params string[] endTypes)
        {
            RepositoryPart part = spec.NewPart(type);
            part["PartFamilyId"] = type;
            part["PartFamilyLongDesc"] = description;
            part["NominalDiameter"] = 100.0;
            part["NominalUnit"] = "mm";
            part["ContentGeometryParamDefinition"] = definition;
            for (int i = 0; i < endTypes.Length; i++)
            {
                Autodesk.ProcessPower.PartsRepository.Port port = part.NewPort("S" + (i + 1));
                port["NominalDiameter"] = 100.0;
                port["NominalUnit"] = "mm";
                port["EndType"] = endTypes[i];
                part.Ports.Add(port);
            }
            spec.AddPart(part);
        }

        public void Dispose()
        {
            foreach (Document doc in Application.DocumentManager.ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        private int Run(string command, string answers, StringWriter output) =>
            HostRunner.Program.Run(new[] { m_drawing, typeof(Commands).Assembly.Location, command }, new StringReader(answers), output);

        private static List<Part> Parts()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                return ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Part>().ToList();
        }

        private static string Neighbours(Part part, List<Part> parts) =>
            string.Join(" ", part.GetConnections().Select(c => c.Port + ":" + parts.Find(p => p.ObjectId == c.OtherPartId).PartType + "." + c.OtherPort).OrderBy(s => s));

        [Fact]
        public void PcfBecomesConnectedPipingOfTheSpec()
        {
            File.WriteAllText(m_pcf, Pcf);
            var output = new StringWriter();
            Assert.Equal(0, Run("-PLANTPCFTOPIPE", m_pcf + "\n", output));

            List<Part> parts = Parts();
            Assert.Equal(new[] { "Elbow", "Flange", "Pipe", "Pipe", "Pipe", "Pipe", "Tee", "Valve" }, parts.Select(p => p.PartType).OrderBy(t => t));
            Part elbow = parts.Single(p => p.PartType == "Elbow");
            Assert.Equal("S1:Pipe.S2 S2:Pipe.S1", Neighbours(elbow, parts));
            Assert.Equal(new Point3d(1000, 0, 0), elbow.FindPort("S1", PortType.All).Position);
            Part tee = parts.Single(p => p.PartType == "Tee");
            Assert.Equal("S1:Pipe.S2 S2:Pipe.S1 S3:Pipe.S1", Neighbours(tee, parts));
            Assert.True(new Point3d(1300, 1150, 0).IsEqualTo(tee.FindPort("S3", PortType.All).Position, new Tolerance(1e-6, 1e-6)));
            // The flange's FL end was placed on the pipe end first and reversed: it meets the valve, its BV end the pipe.
            Part flange = parts.Single(p => p.PartType == "Flange");
            Assert.Equal("S1:Valve.S1 S2:Pipe.S2", Neighbours(flange, parts));
            Assert.Equal("CS150", flange.PartSizeProperties.Spec);
            Assert.Contains("L-100", output.ToString());
            // The import's log, in the logs folder of the project's drawings folder.
            string log = Path.Combine(Path.GetDirectoryName(m_drawing), "logs", "PCF to Pipe (L-100).log");
            Assert.True(File.Exists(log));
            Assert.Contains(log, output.ToString());
        }

        // A 60 degree turn: the spec's 90 degree elbow (L1 = L2 = 150) is cut back to 60 degrees.
        [Fact]
        public void ElbowOfAnAngleTheSpecLacksIsTheSpecElbowCutBack()
        {
            File.WriteAllText(m_pcf, Pcf.Substring(0, Pcf.IndexOf("ELBOW", StringComparison.Ordinal)) +
                "ELBOW\n    END-POINT 1000.0 0.0 0.0 100 BW\n    END-POINT 1225.0 129.9038 0.0 100 BW\n    CENTRE-POINT 1150.0 0.0 0.0\n    ANGLE 6000\n    SKEY ELBW\n    PIPING-SPEC CS150\n" +
                "PIPE\n    END-POINT 1225.0 129.9038 0.0 100 BW\n    END-POINT 1475.0 562.9165 0.0 100 BW\n    PIPING-SPEC CS150\n");
            var output = new StringWriter();
            Assert.Equal(0, Run("-PLANTPCFTOPIPE", m_pcf + "\n", output));

            List<Part> parts = Parts();
            Assert.Equal("S1:Pipe.S2 S2:Pipe.S1", Neighbours(parts.Single(p => p.PartType == "Elbow"), parts));
        }

        // An 80 mm socket-weld flange: CS150 lacks it, so the custom parts spec's flange (L=100, B=20, no FlangeThickness) is cut to 80.
        [Fact]
        public void CustomFlangeWithoutFlangeThicknessKeepsItsThickness()
        {
            var piping = (PipingProject)PlantApplication.CurrentProject.ProjectParts["Piping"];
            string custom = piping.GetSpecFileName("CustomParts Metric");
            MakeSpec(custom);
            using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(custom))
            {
                Add(spec, "Flange", "Flange, socket weld", "L=100,B=20", "FL", "SW");
                spec.AcceptChanges();
            }
            File.WriteAllText(m_pcf, Pcf.Replace("END-POINT 1150.0 2000.0 0.0 100 BW\n    END-POINT 1150.0 2100.0 0.0 100 FL\n    SKEY FLWN",
                "END-POINT 1150.0 2000.0 0.0 100 SW\n    END-POINT 1150.0 2080.0 0.0 100 FL\n    SKEY FLSO").Replace("END-POINT 1150.0 2100.0 0.0 100 FL\n    END-POINT", "END-POINT 1150.0 2080.0 0.0 100 FL\n    END-POINT"));
            var output = new StringWriter();
            Assert.Equal(0, Run("-PLANTPCFTOPIPE", m_pcf + "\n", output));

            Part flange = Parts().Single(p => p.PartType == "Flange");
            Assert.Equal("CustomParts Metric", flange.PartSizeProperties.Spec);
            Assert.Equal("L=80,B=20", flange.PartSizeProperties.Definition);
        }

        [Fact]
        public void MissingFileIsRefusedAndAskedForAgain()
        {
            var output = new StringWriter();
            Assert.Equal(0, Run("-PLANTPCFTOPIPE", Path.Combine(m_folder, "none.pcf") + "\n", output));

            Assert.Contains("The file is not a piping PCF file.", output.ToString());
            Assert.Equal(2, output.ToString().Split(new[] { "Enter PCF name" }, StringSplitOptions.None).Length - 1);
            Assert.Empty(Parts());
        }

        [Fact]
        public void ValveWhoseKindTheSpecLacksIsDrawnAsCenterLinesOnItsOwnLayer()
        {
            File.WriteAllText(m_pcf, Pcf.Replace("GATE VALVE, FLANGED", "BALL VALVE, FLANGED"));
            var output = new StringWriter();
            Assert.Equal(0, Run("-PLANTPCFTOPIPE", m_pcf + "\n", output));

            List<Part> parts = Parts();
            Assert.DoesNotContain(parts, p => p.PartType == "Valve");
            Assert.Equal("S2:Pipe.S2", Neighbours(parts.Single(p => p.PartType == "Flange"), parts));
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                BlockReference centerLines = ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().Single();
                Assert.Equal("SpecPartNotFound", centerLines.Layer);
                Assert.Equal("VALVE_", centerLines.Name);
            }
            // The import's log lists the valve under the parts not created, by its description.
            string log = File.ReadAllText(Path.Combine(Path.GetDirectoryName(m_drawing), "logs", "PCF to Pipe (L-100).log"));
            Assert.Contains("No parts were created for the following components.", log);
            Assert.Contains("Description: BALL VALVE, FLANGED", log);
            Assert.Contains("The part was not found in the spec.", log);
            Assert.DoesNotContain("{0}", log);
        }
    }
}
