/*
 * Keeps server-to-local project mappings and offers scoped helpers for document commands.
 * ServerProjectMappingFile holds ServerProjectMapping records keyed by server, database, server
 * path and user, and saves or loads them as XML. By default that XML lives in a file under the
 * roaming application-data folder. ForceVaultPrologueDialog sets a command flag for the lifetime
 * of a using block. CloseOpenDocumentHelper finds an open drawing, closes it and discards its
 * changes. On Dispose it reopens the drawing through CloseOpenDocumentHelperBase, in the read-only
 * mode it had or was asked for.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.GPSS.CommonUIForms;
using Autodesk.Common.ExceptionHandling;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
  /// <summary>
  /// Sets Commands.m_PMCommands.ForcePrologue for the span of a using block. Dispose writes false
  /// rather than restoring the earlier value, so an inner scope clears the flag for any outer one.
  /// </summary>
  public class ForceVaultPrologueDialog : IDisposable
  {
    public ForceVaultPrologueDialog()
    {
      Commands.m_PMCommands.ForcePrologue = true;
    }
    public void Dispose()
    {
      Commands.m_PMCommands.ForcePrologue = false;
    }

  }
  /// <summary>
  /// One mapping record, written by XmlSerializer with each property as an XML attribute.
  /// </summary>
  [Serializable]
  public class ServerProjectMapping
  {
    private string m_server;
    private string m_database;
    private string m_prjpath;
    private string m_localpath;
    private string m_username;

    /// <summary>
    /// XmlSerializer needs this parameterless constructor; each field starts empty rather than
    /// null.
    /// </summary>
    public ServerProjectMapping()
    {
      m_server = string.Empty;
      m_database = string.Empty;
      m_prjpath = string.Empty;
      m_localpath = string.Empty;
      m_username = string.Empty;
    }
    /// <summary>
    /// The parameters put username before localpath, which differs from the field order, so check
    /// argument order at call sites.
    /// </summary>
    public ServerProjectMapping(string server, string database, string prjpath, string username, string localpath)
    {
      m_server = server;
      m_database = database;
      m_prjpath = prjpath;
      m_localpath = localpath;
      m_username = username;
    }
    [XmlAttribute]
    public string Server
    {
      get { return m_server; }
      set { m_server = value; }
    }
    [XmlAttribute]
    public string Database
    {
      get { return m_database; }
      set { m_database = value; }
    }
    [XmlAttribute]
    public string ServerPath
    {
      get { return m_prjpath; }
      set { m_prjpath = value; }
    }
    [XmlAttribute]
    public string LocalPath
    {
      get { return m_localpath; }
      set { m_localpath = value; }
    }
    [XmlAttribute]
    public string Username
    {
      get { return m_username; }
      set { m_username = value; }
    }
  }

  /// <summary>
  /// A list of mappings that round-trips through XML; the Find methods return the first match in
  /// list order.
  /// </summary>
  [Serializable]
  public class ServerProjectMappingFile
  {
    /// <summary>
    /// One serializer is built per type and shared by every load and save.
    /// </summary>
    private static System.Xml.Serialization.XmlSerializer s_serializer = new XmlSerializer(typeof(ServerProjectMappingFile));
    private List<ServerProjectMapping> m_items;

    private const string DefaultAutodeskFolder = "Autodesk";
    private const string DefaultPlantFolder = "AutoCAD Plant 3D";
    private const string DefaultCollaborationFolder = "CollaborationCache";
    private const string DefaultLocalWS = "LocalWS.xml";

    public ServerProjectMappingFile()
    {
      m_items = new List<ServerProjectMapping>();
    }
    /// <summary>
    /// The property has no setter, so XmlSerializer fills the list the constructor created rather
    /// than replacing it.
    /// </summary>
    public List<ServerProjectMapping> ProjectItems
    {
      get { return m_items; }
    }

    /// <summary>
    /// Resolves to the roaming AppData folder, then the Autodesk folder, then the plant folder,
    /// then LocalWS.xml.
    /// </summary>
    public static string DefaultMappingFile
    {
        get
        {
            return Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), DefaultAutodeskFolder), DefaultPlantFolder), DefaultLocalWS);
        }
    }

    /// <summary>
    /// Built the same way but rooted at the local (non-roaming) AppData folder and ending in the
    /// collaboration cache folder.
    /// </summary>
    public static string DefaultLocalWorkspaceLocation
    {
        get
        {
            return Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DefaultAutodeskFolder), DefaultPlantFolder), DefaultCollaborationFolder);
        }
    }

    /// <summary>
    /// All four keys are compared with ordinal, case-insensitive matching. The method returns null
    /// when no entry matches.
    /// </summary>
    public ServerProjectMapping FindByServer(string server, string db, string prjpath, string username)
    {
      foreach (ServerProjectMapping psi in m_items)
      {
        if (string.Compare(psi.Server, server, StringComparison.OrdinalIgnoreCase) == 0 &&
          string.Compare(psi.Database, db, StringComparison.OrdinalIgnoreCase) == 0 &&
          string.Compare(psi.ServerPath, prjpath, StringComparison.OrdinalIgnoreCase) == 0 &&
          string.Compare(psi.Username, username, StringComparison.OrdinalIgnoreCase) == 0)
        {
          return psi;
        }
      }
      return null;
    }
    /// <summary>
    /// Ignores the user name, so when several users map the same project the earliest entry wins.
    /// </summary>
    public ServerProjectMapping FindByServer(string server, string db, string prjpath)
    {
      foreach (ServerProjectMapping psi in m_items)
      {
        if (string.Compare(psi.Server, server, StringComparison.OrdinalIgnoreCase) == 0 &&
          string.Compare(psi.Database, db, StringComparison.OrdinalIgnoreCase) == 0 &&
          string.Compare(psi.ServerPath, prjpath, StringComparison.OrdinalIgnoreCase) == 0)
        {
          return psi;
        }
      }
      return null;
    }
    /// <summary>
    /// Matches only on database and server path, so an entry from any server or user can be
    /// returned.
    /// </summary>
    public ServerProjectMapping FindByServer(string db, string prjpath)
    {
      foreach (ServerProjectMapping psi in m_items)
      {
        if (string.Compare(psi.Database, db, StringComparison.OrdinalIgnoreCase) == 0 &&
          string.Compare(psi.ServerPath, prjpath, StringComparison.OrdinalIgnoreCase) == 0)
        {
          return psi;
        }
      }
      return null;
    }

    public ServerProjectMapping FindByLocalPath(string localpath)
    {
      foreach (ServerProjectMapping psi in m_items)
      {
        if (string.Compare(psi.LocalPath, localpath, StringComparison.OrdinalIgnoreCase) == 0)
        {
          return psi;
        }
      }
      return null;
    }

    /// <summary>
    /// Acts as an upsert on the four-key identity: an existing entry only gets a new local path, so
    /// this method never adds a duplicate of that key.
    /// </summary>
    public void SetProjectMapping(string server, string db, string prjpath, string username, string localpath)
    {
      ServerProjectMapping psi = FindByServer(server, db, prjpath, username);
      if (psi != null)
      {
        psi.LocalPath = localpath;
        return;
      }
      psi = new ServerProjectMapping(server, db, prjpath, username, localpath);
      m_items.Add(psi);
    }

    /// <summary>
    /// Removes at most the first matching entry, and does nothing when none matches.
    /// </summary>
    public void RemoveProjectMapping(string server, string db, string prjpath, string username)
    {
      ServerProjectMapping psi = FindByServer(server, db, prjpath, username);
      if (psi != null)
      {
        m_items.Remove(psi);
      }
    }

    public void ToXmlFile()
    {
      ToXmlFile(DefaultMappingFile);
    }

    public void ToXmlFile(string filename)
    {
      try
      {
        // Creates the target folder first, because StreamWriter cannot create a missing directory.
        string sPath = Path.GetDirectoryName(filename);
        if (!Directory.Exists(sPath))
        {
            Directory.CreateDirectory(sPath);
        }

        var writer = new StreamWriter(filename);
        ToXmlStreamWriter(writer);
        writer.Close();
      }
      catch (SystemException)
      {
        throw;
      }
    }

    public void ToXmlStream(System.IO.Stream stream)
    {
      System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
      ToXmlStreamWriter(writer);
    }

    public void ToXmlStreamWriter(System.IO.StreamWriter writer)
    {
      s_serializer.Serialize(writer, this);
    }

    public static ServerProjectMappingFile FromXmlFile()
    {
      return FromXmlFile(DefaultMappingFile);
    }

    /// <summary>
    /// The finally block closes the file even when deserialization throws; a missing file or
    /// malformed XML still reaches the caller as an exception.
    /// </summary>
    public static ServerProjectMappingFile FromXmlFile(string filename)
    {
      System.IO.StreamReader reader = null;
      ServerProjectMappingFile cmap;
      try
      {
        reader = new System.IO.StreamReader(filename);
        cmap = ServerProjectMappingFile.FromXmlStreamReader(reader);
      }
      finally
      {
        if (reader != null)
          reader.Close();
      }
      return cmap;
    }
   
    /// <summary>
    /// Closing the StreamReader also closes the caller's stream, so the stream cannot be reused
    /// after this call.
    /// </summary>
    public static ServerProjectMappingFile FromXmlStream(System.IO.Stream stream)
    {
      System.IO.StreamReader reader = null;
      ServerProjectMappingFile cmap;
      try
      {
        reader = new System.IO.StreamReader(stream);
        cmap = FromXmlStreamReader(reader);
      }
      finally
      {
        if (reader != null)
          reader.Close();
      }
      return cmap;
    }

    public static ServerProjectMappingFile FromXmlStreamReader(System.IO.StreamReader reader)
    {
      return (ServerProjectMappingFile)s_serializer.Deserialize(reader);
    }

  }

  /// <summary>
  /// Closes an open document when constructed and reopens it on Dispose, or switches its read-only
  /// mode if it stayed open.
  /// </summary>
  class CloseOpenDocumentHelperBase : IDisposable
  {
    public string m_sDocName;
    public bool m_bReadOnly;
    private Document m_Doc;
    private bool m_bOpen;

    /// <summary>
    /// m_DocDestroyedCheckinEnabled is turned off only around CloseAndDiscard and restored in
    /// finally, even if the close throws. Nulling doc means a closed document is never stored in
    /// m_Doc.
    /// </summary>
    public CloseOpenDocumentHelperBase(string name, Document doc, PrjMgrBaseUsrCtrl projManager, bool bClose, bool bOpen, bool bReadOnly)
    {
      //close an open doc
      if (bClose && doc != null)
      {
        PrjMgrBaseUsrCtrl.m_DocDestroyedCheckinEnabled = false;
        try
        {
          doc.CloseAndDiscard();
        }
        finally
        {
          doc = null;
          PrjMgrBaseUsrCtrl.m_DocDestroyedCheckinEnabled = true;
        }

      }
      m_sDocName = name;
      m_bReadOnly = bReadOnly;
      m_Doc = doc;
      m_bOpen = bOpen;
    }
    public void Dispose()
    {
      //open the doc back up
      if (m_bOpen && !string.IsNullOrEmpty(m_sDocName))
      {
        // The created-document handler flag is cleared before Open; the catch sets it back to true
        // only when Open throws.
        PrjMgrBaseUsrCtrl.m_DocCreatedHandlerEnabled = false;
        try
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(m_sDocName, m_bReadOnly);

        }
        catch (System.Exception ex)
        { PrjMgrBaseUsrCtrl.m_DocCreatedHandlerEnabled = true; 
            Utils.AssertOnException(ex, true, false, false); }
      }
      else if (m_Doc != null && m_bReadOnly != m_Doc.IsReadOnly)
      {
          if (m_bReadOnly)
          {
              try
              {
                  Utils.DowngradeDocOpen(m_Doc);
              }
              catch (System.Exception ex)
              {
                  Utils.AssertOnException(ex, true, false, false);
              }
          }
          else if (!m_bReadOnly)
          {
              try
              {
                  Utils.UpgradeDocOpen(m_Doc);
              }
              catch (System.Exception ex)
              {
                  Utils.AssertOnException(ex, true, false, false);
              }
          }
      }

    }

  }
  /// <summary>
  /// Wraps the base helper for one project file: a drawing that is open is closed now and reopened
  /// at Dispose, otherwise nothing happens.
  /// </summary>
  class CloseOpenDocumentHelper : IDisposable
  {
    CloseOpenDocumentHelperBase m_Base;
    public CloseOpenDocumentHelper(PnPProjectFile pfile, PrjMgrBaseUsrCtrl projManager, bool? bReOpenMode = null)
    {
      //get document info in case the drawing is open
      string sDocName = pfile.ResolvedFilePath;
      Document openDoc = null;
      // An explicit bReOpenMode wins; with null the open document's current mode is kept; with no
      // open document the mode is false.
      bool bWasReadOnly = (bReOpenMode != null && (bool)bReOpenMode == true);
      // Only drawings are searched among open documents, so other project files never trigger a
      // close.
      if (pfile is PnPProjectDrawing)
      {
        openDoc = Utils.FindDoc(sDocName);
        if (openDoc != null && bReOpenMode == null)
        {
          bWasReadOnly = openDoc.IsReadOnly;
        }
      }

      // The same openDoc != null value is passed for close and reopen. A found document is
      // therefore closed and later reopened, and the in-place mode switch is never used here.
      m_Base = new CloseOpenDocumentHelperBase(sDocName, openDoc, projManager, openDoc != null, openDoc != null, bWasReadOnly);

    }

    public void Dispose()
    {
      if (m_Base != null)
          m_Base.Dispose();
    }

    /// <summary>
    /// Returns one entry with the resolved path and requested mode whenever the path is non-null;
    /// it does not check whether a document was actually closed.
    /// </summary>
    public List<Tuple<string, bool>> ClosedDocs
    {
        get
        {
            List<Tuple<string, bool>> tuples = new List<Tuple<string, bool>>();
            if (m_Base != null && m_Base.m_sDocName != null)
                tuples.Add(new Tuple<string, bool>(m_Base.m_sDocName, m_Base.m_bReadOnly));
            return tuples;
        }
    }
  }
}
