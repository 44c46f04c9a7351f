using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>An entry of a document service folder: a file (DocFile) or a folder (DocFolder).</summary>
  public class DocItem
  {
    public string Name { get; set; }

    /// <summary>The folder that holds it (null for the project folder).</summary>
    public DocFolder Parent { get; set; }

    /// <summary>Its path below the project folder.</summary>
    public string RelativePath
    {
      get { return null == Parent ? Name ?? string.Empty : Path.Combine(Parent.RelativePath, Name); }
    }
  }

  /// <summary>A folder as the document service keeps it.</summary>
  public class DocFolder : DocItem
  {
  }

  /// <summary>One stored version of a document service file.</summary>
  public class DocVersion
  {
    public int Number { get; set; }

    public string Comment { get; set; }
  }

  /// <summary>
  /// The folders and files of a document service. A server that keeps no folders has none:
  /// the lookups find nothing and storing or fetching a file is not supported.
  /// </summary>
  public abstract partial class DocumentServer
  {
    /// <summary>The project's own folder on the server.</summary>
    public virtual DocFolder GetProjectFolder()
    {
      return null;
    }

    /// <summary>The folder at a path below the project folder, or null.</summary>
    public virtual DocFolder GetDocFolder(string relativePath)
    {
      return null;
    }

    /// <summary>The folders held in a folder.</summary>
    public virtual DocFolder[] GetDocFolders(DocFolder folder)
    {
      return new DocFolder[0];
    }

    /// <summary>The files and folders held in a folder.</summary>
    public virtual DocItem[] GetDocItems(DocFolder folder)
    {
      return new DocItem[0];
    }

    /// <summary>Makes a folder in a folder.</summary>
    public virtual DocFolder CreateFolder(DocFolder parent, string name)
    {
      throw new NotSupportedException(name);
    }

    /// <summary>Stores a local file in a folder under a name.</summary>
    public virtual DocFile AddFile(DocFolder folder, string name, string localPath, string comment)
    {
      throw new NotSupportedException(localPath);
    }

    public virtual DocVersion GetLatestDocumentVersion(DocFile file)
    {
      throw new NotSupportedException(file.Name);
    }

    /// <summary>Writes a version of a file to a local path.</summary>
    public virtual void DownloadDocVersion(DocFile file, DocVersion version, string localPath)
    {
      throw new NotSupportedException(file.Name);
    }
  }
}
