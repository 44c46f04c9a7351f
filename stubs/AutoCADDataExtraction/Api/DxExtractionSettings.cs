// Stand-in for the CAD host's data extraction settings (Autodesk.AutoCAD.DataExtraction.IDxExtractionSettings /
// DxExtractionSettings, saved as a .dxe file; the legacy attribute template is a .blk file). The stand-in's .dxe is
// a small XML file of its own:
//   <DataExtraction currentDrawing="true">
//     <Drawing>other.txt</Drawing> <Object>PUMP</Object> <Property>Attribute:TAG</Property>
//     <DisplayName key="Attribute:TAG">Tag</DisplayName> <Output file="pumps.csv" insertTable="false" combine="true" />
//   </DataExtraction>
using System.Collections;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.DataExtraction
{
    public interface IDxOutputSettings
    {
        ObjectId TableStyleId { get; set; }
        string FileName { get; set; }
        bool InsertTable { get; set; }
    }

    public interface IDxDrawingDataExtractorSettings
    {
        Hashtable BlockToImageMap { get; }
    }

    public interface IDxDrawingDataExtractor
    {
        IDxDrawingDataExtractorSettings Settings { get; }
    }

    public interface IDxExtractionSettings
    {
        string Filename { get; set; }
        bool UseCurrentDrawing { get; set; }
        List<string> Drawings { get; }
        List<string> ObjectTypes { get; }
        List<string> Properties { get; }
        Dictionary<string, string> DisplayNames { get; }
        bool CombineIdenticalRows { get; set; }
        IDxOutputSettings OutputSettings { get; }
        IDxDrawingDataExtractor DrawingDataExtractor { get; }
    }

    public class DxOutputSettings : IDxOutputSettings
    {
        /// <summary>The stand-in's .dxe holds no table style: settings take the working drawing's current one.</summary>
        public ObjectId TableStyleId { get; set; } = HostApplicationServices.WorkingDatabase.Tablestyle;
        public string FileName { get; set; } = string.Empty;
        public bool InsertTable { get; set; }
    }

    public class DxDrawingDataExtractor : IDxDrawingDataExtractor, IDxDrawingDataExtractorSettings
    {
        public IDxDrawingDataExtractorSettings Settings => this;
        public Hashtable BlockToImageMap { get; } = new Hashtable();
    }

    public class DxExtractionSettings : IDxExtractionSettings
    {
        public string Filename { get; set; } = string.Empty;
        public bool UseCurrentDrawing { get; set; } = true;
        public List<string> Drawings { get; } = new List<string>();
        public List<string> ObjectTypes { get; } = new List<string>();
        public List<string> Properties { get; } = new List<string>();
        public Dictionary<string, string> DisplayNames { get; } = new Dictionary<string, string>();
        public bool CombineIdenticalRows { get; set; } = true;
        public IDxOutputSettings OutputSettings { get; } = new DxOutputSettings();
        public IDxDrawingDataExtractor DrawingDataExtractor { get; } = new DxDrawingDataExtractor();

        public static string Extension() => ".dxe";

        public void CopyFrom(IDxExtractionSettings other)
        {
            Filename = other.Filename;
            UseCurrentDrawing = other.UseCurrentDrawing;
            Drawings.Clear();
            Drawings.AddRange(other.Drawings);
            ObjectTypes.Clear();
            ObjectTypes.AddRange(other.ObjectTypes);
            Properties.Clear();
            Properties.AddRange(other.Properties);
            DisplayNames.Clear();
            foreach (var pair in other.DisplayNames)
                DisplayNames[pair.Key] = pair.Value;
            CombineIdenticalRows = other.CombineIdenticalRows;
            OutputSettings.FileName = other.OutputSettings.FileName;
            OutputSettings.InsertTable = other.OutputSettings.InsertTable;
            OutputSettings.TableStyleId = other.OutputSettings.TableStyleId;
        }

        /// <summary>Reads a .dxe file; relative drawing and output paths are taken from the file's folder.</summary>
        public static DxExtractionSettings Load(string fileName)
        {
            XElement root = XDocument.Load(fileName).Root;
            if (root == null || root.Name != "DataExtraction")
                throw new InvalidDataException(fileName + " is not a data extraction file");
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            var settings = new DxExtractionSettings { Filename = Path.GetFullPath(fileName) };
            settings.UseCurrentDrawing = (bool?)root.Attribute("currentDrawing") ?? true;
            settings.Drawings.AddRange(root.Elements("Drawing").Select(e => Path.Combine(folder, e.Value)));
            settings.ObjectTypes.AddRange(root.Elements("Object").Select(e => e.Value));
            settings.Properties.AddRange(root.Elements("Property").Select(e => e.Value));
            foreach (XElement name in root.Elements("DisplayName"))
                settings.DisplayNames[(string)name.Attribute("key")] = name.Value;
            XElement output = root.Element("Output");
            if (output != null)
            {
                string file = (string)output.Attribute("file");
                settings.OutputSettings.FileName = string.IsNullOrEmpty(file) ? string.Empty : Path.Combine(folder, file);
                settings.OutputSettings.InsertTable = (bool?)output.Attribute("insertTable") ?? false;
                settings.CombineIdenticalRows = (bool?)output.Attribute("combine") ?? true;
            }
            return settings;
        }

        public void Save(Stream stream)
        {
            var root = new XElement("DataExtraction", new XAttribute("currentDrawing", UseCurrentDrawing));
            root.Add(Drawings.Select(d => new XElement("Drawing", d)));
            root.Add(ObjectTypes.Select(o => new XElement("Object", o)));
            root.Add(Properties.Select(p => new XElement("Property", p)));
            root.Add(DisplayNames.Select(p => new XElement("DisplayName", new XAttribute("key", p.Key), p.Value)));
            root.Add(new XElement("Output", new XAttribute("file", OutputSettings.FileName ?? string.Empty),
                new XAttribute("insertTable", OutputSettings.InsertTable), new XAttribute("combine", CombineIdenticalRows)));
            stream.SetLength(0);
            new XDocument(root).Save(stream);
            stream.Flush();
        }
    }

    /// <summary>The legacy attribute extraction template.</summary>
    public static class Template
    {
        public static string Extension() => ".blk";
    }
}
