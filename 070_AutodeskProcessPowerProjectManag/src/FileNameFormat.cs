namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>How a field of a drawing file name is entered: free text, digits, or a value of the picklist named by Type.</summary>
  public enum FileNameFormatNameType
  {
    GeneralText,
    NumbersOnly,
    PicklistText,
    /// <summary>A running number.</summary>
    Sequence,
    /// <summary>A property of the project's information, taken whole (no length).</summary>
    ProjectInfo,
    String = GeneralText,
    Number = NumbersOnly,
    Locatable = PicklistText,
    UserDefined = PicklistText
  }

  /// <summary>
  /// One field of the P&amp;ID part's drawing file name format (kept in its FileNameFormat table): its name, type
  /// ("String", "Number" or a picklist's name), maximum length (-1: any) and the delimiter that follows it.
  /// </summary>
  public class FileNameFormat
  {
    public FileNameFormat()
    {
    }

    public FileNameFormat(string name, string type, int length, string delimiter, bool isPicklist)
    {
      Name = name;
      Type = type;
      Length = length;
      Delimiter = delimiter;
      NameType = isPicklist ? FileNameFormatNameType.PicklistText
        : type == "Number" ? FileNameFormatNameType.NumbersOnly : FileNameFormatNameType.GeneralText;
    }

    public string Name { get; set; } = string.Empty;

    public string Type { get; set; } = "String";

    public FileNameFormatNameType NameType { get; set; }

    public int Length { get; set; } = -1;

    public string Delimiter { get; set; } = string.Empty;

    /// <summary>The order the field was added in; fields are saved in this order.</summary>
    public int AddedIndex { get; set; }
  }
}
