using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>An entry of a document service folder: a file (DocFile) or a folder (DocFolder); the services implement it.</summary>
  public interface DocItem
  {
    string Name { get; }

    /// <summary>Hidden from the signed-in user.</summary>
    bool IsCloaked { get; }

    bool IsLocked { get; }
  }

  /// <summary>A folder as the document service keeps it.</summary>
  public interface DocFolder : DocItem
  {
    /// <summary>The folder's full path on the service.</summary>
    string Path { get; }
  }

  /// <summary>One stored version of a document service file.</summary>
  public interface DocVersion
  {
    string Name { get; }

    bool IsCloaked { get; }

    DateTime CreatedTime { get; }

    string CreatedBy { get; }

    string Comments { get; }

    /// <summary>The file as it stands at this version.</summary>
    DocFile Document { get; }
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

    public virtual DocVersion GetLatestDocumentVersion(DocItem docitem)
    {
      throw new NotSupportedException(docitem.Name);
    }

    /// <summary>Writes a version of a file to a local path.</summary>
    public virtual void DownloadDocVersion(DocFile file, DocVersion version, string localPath)
    {
      throw new NotSupportedException(file.Name);
    }
  }
}
