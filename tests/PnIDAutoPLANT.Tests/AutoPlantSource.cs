using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.ProjectManager;
using PnID_AutoPLANT;
using PnIdProject.Tests;

namespace PnIDAutoPLANT.Tests
{
    /// <summary>
    /// What an AutoPLANT import starts from: a plant project with a P&amp;ID part (its class Equipment, and an open
    /// drawing D1.dwg), and an AutoPLANT project folder as the import reads it: PROJDATA\PROJDATA with the key tag
    /// links (key_link.xml) and the equipment data (equip.xml), and PID_DWG with one drawing whose objects carry
    /// AutoPLANT tag data (PE_URL xdata).
    /// </summary>
    internal static class AutoPlantSource
    {
        /// <summary>Makes the project (current) and gives its open drawing.</summary>
        public static string MakeProject(string folder)
        {
            new PnIdProjectPartsApplication().Initialize();
            string projectFolder = Path.Combine(folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant", "P&ID plant");
            PnIdTemplate.AddPart(plant, projectFolder, Path.Combine(folder, "Template"));
            plant.Close();

            Project part = PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName)).ProjectPart("PnId");
            PnPDatabase cache = part.CacheDatabase;
            var equipment = new PnPTable("Equipment", cache.Tables[PnPDatabase.PnPBase], false);
            foreach (string column in new[] { "ClassName", "Tag", "Description" })
                equipment.Columns.Add(new PnPColumn(column, typeof(string), PnPDatabase.DefaultStringValueLength));
            cache.Tables.Add(equipment);
            cache.AcceptSchemaChanges();

            string drawing = Path.Combine(projectFolder, "PnId", "Drawings", "D1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(drawing));
            File.WriteAllText(drawing, "Line start=0,0,0 end=1,0,0\n");
            var db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
            db.ReadDwgFile(drawing, FileShare.Read, true, null);
            DataLinksManager dlm = part.DataLinksManager;
            dlm.EnlistDrawing(db);
            File.WriteAllText(drawing, "# fingerprint " + dlm.GetDrawingGuid(dlm.GetDrawingId(db)) + "\nLine start=0,0,0 end=1,0,0\n");
            part.Save();
            return drawing;
        }

        /// <summary>
        /// The AutoPLANT project folder: a pump P-101 (link 1) drawn as a PUMP block at 20,10 with its tag text beside it,
        /// and a vessel (link 2) whose drawing object has no key tag link; the data files give P-101's number and makers.
        /// </summary>
        public static string MakeSource(string folder, string drawingText = null)
        {
            string source = Path.Combine(folder, "AutoPLANT");
            // The import takes its folders as <folder>\PROJDATA\PROJDATA and <folder>\PID_DWG (named as it names them).
            string data = Directory.CreateDirectory(Path.Combine(source, "PROJDATA\\PROJDATA")).FullName;
            Directory.CreateDirectory(Path.Combine(source, "PROJDATA\\SCHEMA"));
            string drawings = Directory.CreateDirectory(Path.Combine(source, "PID_DWG")).FullName;
            File.WriteAllText(Path.Combine(data, "key_link.xml"),
                "<KEY_LINK><row><LINK_TAB>EQP_LNK</LINK_TAB><LINK_ID>1</LINK_ID><KEYTAG>P-101</KEYTAG><TAG_TYPE>AT_EQPMP</TAG_TYPE></row>" +
                "<row><LINK_TAB>EQP_LNK</LINK_TAB><LINK_ID>7</LINK_ID><KEYTAG>T-900</KEYTAG><TAG_TYPE>AT_EQTNK</TAG_TYPE></row></KEY_LINK>");
            File.WriteAllText(Path.Combine(data, "equip.xml"),
                "<EQUIP><row><KEYTAG>P-101</KEYTAG><TAG_NO>P-101</TAG_NO><EDESC>Feed pump</EDESC><MANUFACTR>ACME</MANUFACTR></row>" +
                "<row><KEYTAG>T-900</KEYTAG><TAG_NO>T-900</TAG_NO><EDESC>Unused tank</EDESC><MANUFACTR>ACME</MANUFACTR></row></EQUIP>");
            File.WriteAllText(Path.Combine(drawings, "A.dwg"), drawingText ??
                "BlockTableRecord handle=100 name=PUMP\n" +
                "Line owner=100 start=-2,-1,0 end=2,-1,0\n" +
                "Line owner=100 start=2,-1,0 end=2,1,0\n" +
                "Line owner=100 start=2,1,0 end=-2,1,0\n" +
                "BlockReference handle=2B block=PUMP position=20,10,0 x=1001:PE_URL x=1000:PROJ_ID=AP1 x=1000:LINK_TAB=EQP_LNK x=1000:LINK_ID=1 x=1000:MAIN=1\n" +
                "DBText handle=2C position=20,13,0 height=1 text=P-101 x=1001:PE_URL x=1000:AT_LINK_TAB=EQP_LNK x=1000:AT_LINK_ID=1 x=1005:2B\n" +
                "Line handle=2D start=40,0,0 end=50,0,0 x=1001:PE_URL x=1000:LINK_TAB=EQP_LNK x=1000:LINK_ID=2 x=1000:MAIN=1 x=1000:TAG_TYPE=AT_EQVES\n");
            return source;
        }

        /// <summary>
        /// A mapping file as PnID_AutoPLANTSaveMap writes one: the Equipment section maps TAG_NO, EDESC and MANUFACTR,
        /// and makes pumps (TAG_TYPE AT_EQPMP) the new class Pump under Equipment, drawn with the style "AP Pump";
        /// edit changes the section before it is written.
        /// </summary>
        public static string MakeMapping(string folder, Action<Section> edit = null)
        {
            var mapping = new ClassPropertiesMapping();
            var section = new Section("Equipment", "EQP_LNK");
            section.Properties.Add("TAG_NO", "Tag");
            section.Properties.Add("EDESC", "Description");
            section.Properties.Add("MANUFACTR", "Manufacturer");
            var pump = new Section.ClassDsc("Pump", "Equipment", "AP Pump", false, null, null);
            pump.ClassProperties.Add("TAG_TYPE", "AT_EQPMP");
            section.Classes.Add(pump);
            edit?.Invoke(section);
            mapping.Sections.Add(section.Name, section);
            string file = Path.Combine(folder, "map.xml");
            if (!mapping.Serialize(file))
                throw new InvalidOperationException("The mapping was not written.");
            return file;
        }

        /// <summary>
        /// PnID_AutoPLANTImport once its InputDialog (WPF, which Mono can't show) is answered with the source folder and
        /// the mapping file: 047's import, with the project's P&amp;ID drawing current. Gives the import's log.
        /// </summary>
        public static string Import(string drawing, string source, string mappingFile)
        {
            Application.DocumentManager.Open(drawing);
            var import = new PnIDImport(PlantApplication.CurrentProject.ProjectParts["PnID"], Path.Combine(source, "PROJDATA\\PROJDATA"),
                Path.Combine(source, "PROJDATA\\SCHEMA"), Path.Combine(source, "PID_DWG"));
            import.Mapping = ClassPropertiesMapping.Deserialize(mappingFile);
            import.CreateValidateSchema();
            import.ConvertPIDDrawings();
            import.Finish();
            return File.ReadAllText(import.LogFileName);
        }

        /// <summary>Closes the drawings the import left open and the project.</summary>
        public static void Close()
        {
            foreach (Document doc in Application.DocumentManager.Cast<Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
        }
    }
}
