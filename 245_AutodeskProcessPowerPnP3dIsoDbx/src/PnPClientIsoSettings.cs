using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.PnP3dIsoDbx
{
    /// <summary>The names of the extra files an iso style's client settings point at.</summary>
    public static class ConstantStrings
    {
        public const string LDSFILE = "LDSFile";
        public const string LDTFILE = "LDTFile";
    }

    /// <summary>How a special item's text joins the component description.</summary>
    public enum DescriptionFormat
    {
        B31Description,
        NONE,
        PREPEND,
        APPEND,
        // the cutback elbow formats of 074's BOM setup: length then angle (prefix), angle then length (suffix)
        Cutback_LengthAngle_Format = PREPEND,
        Cutback_AngleLength_Format = APPEND,
        Unknown
    }

    /// <summary>Where the bill of materials takes its long descriptions from.</summary>
    public enum BOMLongDescriptionType
    {
        Table,
        PartFamilyLongDesc,
        PartSizeLongDesc,
        // the names 074's BOM setup uses
        ByFamilies = PartFamilyLongDesc,
        BySizes = PartSizeLongDesc,
        // the names 074's title block table setup uses: it shows them as combo entries 0 and 1 by their values
        GenericLongDescription = Table,
        StyleLongDescription = PartFamilyLongDesc
    }

    public class PnPIsoCutbackElbowsParameters
    {
        public bool SeparateLine { get; set; }
        public DescriptionFormat Format { get; set; }
        public string Description { get; set; }
    }

    public class PnPIsoFixedLengthPipeParameters
    {
        public bool SeparateLineForCustomPipe { get; set; }
        public DescriptionFormat CustomPipeFormat { get; set; }
        public string CustomPipeDescription { get; set; }
    }

    /// <summary>Long description style (LDS) use.</summary>
    public class PnPIsoLDSParameters
    {
        public bool UseLDS { get; set; }
    }

    /// <summary>The line data table (an Excel sheet of line numbers and their title block values) the iso reads.</summary>
    public class PnPIsoLDTableParameters
    {
        public bool UseLDT { get; set; }
        public string WorksheetName { get; set; }
        public string HeaderRow { get; set; }
        public string LineColumn { get; set; }
    }

    public class PnPIsoBOMColumns
    {
        public bool UseSingleSCHColumn { get; set; }
    }

    public class PnPIsoBOMDescriptions
    {
        public BOMLongDescriptionType DescriptionType { get; set; }
    }

    /// <summary>The text shown at a connection (coordinates scheme): its property fields and format.</summary>
    public class ConnectionText
    {
        public string ShowCoordsName { get; set; }
        public StringCollection PropertyFields { get; set; }
        public string Format { get; set; }
        [XmlIgnore] public bool Modified { get; set; }
    }

    /// <summary>The drawing template of the style: as given, relative to the style's folder and as a network (UNC) path.</summary>
    public class PnPIsoDWTPath
    {
        public PnPIsoDWTPath() { }

        public PnPIsoDWTPath(string dwtPath, string styleFilePath)
        {
            DWTPath = dwtPath ?? string.Empty;
            DWTUncPath = DWTPath;
            string styleFolder = Path.GetDirectoryName(styleFilePath ?? string.Empty);
            DWTRelativePath = !string.IsNullOrEmpty(styleFolder) && Path.IsPathRooted(DWTPath)
                ? MakeRelative(styleFolder, DWTPath) : DWTPath;
        }

        [XmlAttribute] public string DWTPath { get; set; } = string.Empty;
        [XmlAttribute] public string DWTRelativePath { get; set; } = string.Empty;
        [XmlAttribute] public string DWTUncPath { get; set; } = string.Empty;

        private static string MakeRelative(string folder, string path)
        {
            var from = new System.Uri(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            var to = new System.Uri(Path.GetFullPath(path));
            return System.Uri.UnescapeDataString(from.MakeRelativeUri(to).ToString()).Replace('/', Path.DirectorySeparatorChar);
        }
    }

    /// <summary>A named path of the style (LDS file, LDT file, ...).</summary>
    public class PnPIsoPath
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Path { get; set; }
    }

    /// <summary>
    /// The client side settings of one iso style (the style folder's client settings XML): output and style folders,
    /// date style, special items' descriptions, connection texts, BOM options and named paths.
    /// </summary>
    public partial class PnPClientIsoSettings
    {
        public enum DateStyle
        {
            Year,
            DDMONYY,
            MMDDYY,
            DDMMYY,
            DD_MON_YY,
            // the names 074's iso defaults page lists them by: American, British, standard (year first), European
            US = MMDDYY,
            International = DDMMYY,
            ISO = Year,
            Europe = DDMONYY
        }

        [XmlIgnore] public string IsoStyleName { get; set; }
        public string StyleFilesDirectory { get; set; }
        public string ProdOutputDirectory { get; set; }
        public string QuickOutputDirectory { get; set; }
        public string PCFsOutputDirectory { get; set; }
        public string IsoSamplePcfPath { get; set; }
        public PnPIsoDWTPath IsoDWTPath { get; set; } = new PnPIsoDWTPath();
        public string CustomExistingStatus { get; set; }
        public DateStyle DateFormat { get; set; }
        public bool UseFourDigitYearFormat { get; set; }
        public bool DisplaySupport { get; set; }
        public PnPIsoLDSParameters IsoLDS { get; set; }
        public PnPIsoLDTableParameters IsoLDTable { get; set; }
        public PnPIsoCutbackElbowsParameters IsoCutbackElbows { get; set; }
        public PnPIsoFixedLengthPipeParameters IsoFixedLengthPipes { get; set; }
        public PnPIsoBOMColumns IsoBOMColumns { get; set; }
        public PnPIsoBOMDescriptions IsoBOMDescriptions { get; set; }
        /// <summary>Whether the bill of materials lists pipes as cut pieces.</summary>
        public bool CutList { get; set; }
        public List<ConnectionText> ConnectionsTexts { get; set; } = new List<ConnectionText>();
        public List<PnPIsoPath> Paths { get; set; } = new List<PnPIsoPath>();

        /// <summary>Sets the line data table: whether it is used, its sheet, header row and line number column.</summary>
        public void SetLDT(bool useLDT, string worksheetName, string headerRow, string lineColumn)
        {
            IsoLDTable = new PnPIsoLDTableParameters { UseLDT = useLDT, WorksheetName = worksheetName, HeaderRow = headerRow, LineColumn = lineColumn };
        }

        /// <summary>The path stored under name, or null.</summary>
        public string GetPath(string name)
        {
            return Paths.Find(p => p.Name == name)?.Path;
        }

        /// <summary>Stores path under name, replacing the one stored before.</summary>
        public void AddPath(string name, string path)
        {
            Paths.RemoveAll(p => p.Name == name);
            Paths.Add(new PnPIsoPath { Name = name, Path = path });
        }

        private string m_saved;

        public PnPClientIsoSettings()
        {
            m_saved = ToXml();
        }

        /// <summary>Changed since it was made, read or written.</summary>
        [XmlIgnore] public bool IsModified => ToXml() != m_saved;

        public static PnPClientIsoSettings FromXmlFile(string path)
        {
            PnPClientIsoSettings settings;
            using (var stream = File.OpenRead(path))
                settings = (PnPClientIsoSettings)new XmlSerializer(typeof(PnPClientIsoSettings)).Deserialize(stream);
            settings.m_saved = settings.ToXml();
            return settings;
        }

        public void ToXmlFile(string path)
        {
            File.WriteAllText(path, ToXml());
            m_saved = ToXml();
        }

        private string ToXml()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(PnPClientIsoSettings)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
