using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>One session of work on a drawing: who, from when to when, the status set and a note.</summary>
  public class DrawingHistoryEntry
  {
    public DrawingHistoryEntry(string user, DateTime start, DateTime end, string status, string note)
    {
      User = user;
      Start = start;
      End = end;
      Status = status;
      Note = note;
    }

    public string User { get; private set; }
    public DateTime Start { get; private set; }
    public DateTime End { get; private set; }
    public string Status { get; private set; }
    public string Note { get; private set; }
  }

  public static partial class PnPProjectUtils
  {
    /// <summary>The status of a work history entry no status was chosen for.</summary>
    public const string DWGHIST_UNASSIGNED = "Unassigned";
  }

  /// <summary>
  /// The part's drawing work history, kept in its project file: DrawingWorkHistory/Entry elements (id, drawing guid,
  /// user, start, end, status, note); each change saves the file.
  /// </summary>
  public abstract partial class Project
  {
    private const string WORKHISTORY = "DrawingWorkHistory";

    /// <summary>Whether the part's project file cannot be written.</summary>
    public bool ReadOnly
    {
      get { return !string.IsNullOrEmpty(ProjectXmlFile) && File.Exists(ProjectXmlFile) && (File.GetAttributes(ProjectXmlFile) & FileAttributes.ReadOnly) != 0; }
    }

    /// <summary>Adds an entry for the drawing; returns its id.</summary>
    public string AddDrawingHistoryEntry(string drawingGuid, DrawingHistoryEntry entry)
    {
      XmlElement history = DocumentElement[WORKHISTORY] ?? (XmlElement)DocumentElement.AppendChild(CreateElement(WORKHISTORY));
      XmlElement element = (XmlElement)history.AppendChild(CreateElement("Entry"));
      string id = Guid.NewGuid().ToString();
      element.SetAttribute("id", id);
      element.SetAttribute("drawingGuid", drawingGuid);
      WriteEntry(element, entry);
      Save();
      return id;
    }

    /// <summary>Changes the entry: a null user or status/note, or a start of DateTime.MinValue, keeps the value it has.</summary>
    public void UpdateDrawingHistoryEntry(string id, DrawingHistoryEntry entry)
    {
      XmlElement element = FindHistoryEntry(id);
      if (element == null)
        return;
      WriteEntry(element, entry);
      Save();
    }

    /// <summary>Removes the entry; bSave false leaves the change to the next save of the project file.</summary>
    public void RemoveDrawingHistoryEntry(string id, bool bSave)
    {
      XmlElement element = FindHistoryEntry(id);
      if (element == null)
        return;
      element.ParentNode.RemoveChild(element);
      if (bSave)
        Save();
    }

    private XmlElement FindHistoryEntry(string id)
    {
      XmlElement history = string.IsNullOrEmpty(id) || DocumentElement == null ? null : DocumentElement[WORKHISTORY];
      if (history == null)
        return null;
      foreach (XmlElement element in history.GetElementsByTagName("Entry"))
        if (element.GetAttribute("id") == id)
          return element;
      return null;
    }

    private static void WriteEntry(XmlElement element, DrawingHistoryEntry entry)
    {
      if (entry.User != null)
        element.SetAttribute("user", entry.User);
      if (entry.Start != DateTime.MinValue)
        element.SetAttribute("start", entry.Start.ToString("o", CultureInfo.InvariantCulture));
      if (entry.End != DateTime.MinValue)
        element.SetAttribute("end", entry.End.ToString("o", CultureInfo.InvariantCulture));
      if (entry.Status != null)
        element.SetAttribute("status", entry.Status);
      if (entry.Note != null)
        element.SetAttribute("note", entry.Note);
    }
  }
}
