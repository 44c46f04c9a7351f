using System.Security.Cryptography;
using System.Text;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  public enum TagRegistryAction
  {
    RequestCandidateTagValue,
    TagValueChanged
  }

  /// <summary>A tag registry's request or report about a tag of a table row's column.</summary>
  public class TagRegistryEventArgs : EventArgs
  {
    public TagRegistryAction Action { get; set; }

    public string TableName { get; set; }

    public string ColumnName { get; set; }

    public int RowId { get; set; }

    public string TagValue { get; set; }

    /// <summary>The tag registry the tag is enlisted in.</summary>
    public string TagRegistryName { get; set; }

    /// <summary>The tag the part proposes in answer to a RequestCandidateTagValue.</summary>
    public string CandidateTagValue { get; set; }

    /// <summary>Set by the handler that answered the event.</summary>
    public bool Handled { get; set; }
  }

  /// <summary>What a part hands to the synchronization of its cache: the tables it syncs, its tag registries, file fingerprints.</summary>
  public abstract partial class Project
  {
    /// <summary>The tables written to the part's sync file.</summary>
    public virtual string[] TablesForSyncFile
    {
      get { return new string[] { DRAWINGSTABLE, DWGAUTOGENTABLENAME }; }
    }

    /// <summary>The tables that hold the part's metadata (no rows of drawings' objects).</summary>
    public virtual string[] MetadataTables
    {
      get { return new string[] { DWGAUTOGENTABLENAME }; }
    }

    /// <summary>The fingerprint of a file the part syncs, of the part's own kind.</summary>
    public virtual string GetFingerprintGuid(string sFile, string sTitle, ref bool bSameFileAlreadyExists, ref PnPSyncConflicts conflicts)
    {
      return GetFingerprintGuid(sFile, sTitle, this.PartName, ref bSameFileAlreadyExists, ref conflicts);
    }

    /// <summary>
    /// The fingerprint of a file: a guid made from the kind of data, the title and the file's content;
    /// bSameFileAlreadyExists tells whether the same fingerprint is already in the part's settings.
    /// </summary>
    public string GetFingerprintGuid(string sFile, string sTitle, string sDataTitle, ref bool bSameFileAlreadyExists, ref PnPSyncConflicts conflicts)
    {
      byte[] content = File.Exists(sFile) ? File.ReadAllBytes(sFile) : new byte[0];
      byte[] head = Encoding.UTF8.GetBytes((sDataTitle ?? string.Empty) + "|" + (sTitle ?? string.Empty) + "|");
      byte[] all = new byte[head.Length + content.Length];
      Buffer.BlockCopy(head, 0, all, 0, head.Length);
      Buffer.BlockCopy(content, 0, all, head.Length, content.Length);
      string guid;
      using (MD5 md5 = MD5.Create())
        guid = new Guid(md5.ComputeHash(all)).ToString("B").ToUpperInvariant();
      bSameFileAlreadyExists = null != this.DocumentElement && null != this.DocumentElement.SelectSingleNode("//*[@Fingerprint='" + guid + "']");
      return guid;
    }

    /// <summary>The tag registry a table's column is enlisted in (the table's TAGREGISTRY attribute).</summary>
    public virtual string GetTagRegistryName(string tabname, string colname)
    {
      return TableAttribute(tabname, Autodesk.ProcessPower.DataLinks.DataLinksManager.TagRegistryAttribute);
    }

    /// <summary>The tag column of a table (the table's TAGCOLUMN attribute).</summary>
    public virtual string TagColumnNameForTable(string tabname)
    {
      return TableAttribute(tabname, Autodesk.ProcessPower.DataLinks.DataLinksManager.TagColumnAttribute);
    }

    protected virtual void TagRegistryEventHandler(object sender, TagRegistryEventArgs e)
    {
    }

    private string TableAttribute(string tabname, string attribute)
    {
      if (this.DataLinksManager == null)
        return string.Empty;
      PnPDatabase db = this.DataLinksManager.GetPnPDatabase();
      if (!db.Tables.Contains(tabname))
        return string.Empty;
      return db.Tables[tabname].GetTableAttributeValueLocal(attribute) ?? string.Empty;
    }
  }
}
