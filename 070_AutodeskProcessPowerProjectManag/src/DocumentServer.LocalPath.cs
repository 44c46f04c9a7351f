namespace Autodesk.ProcessPower.ProjectManager
{
  public abstract partial class DocumentServer
  {
    /// <summary>Where the file's local copy is (its resolved path in the project).</summary>
    public virtual string LocalResolvedFilePath(PnPProjectFile file)
    {
      return file?.ResolvedFilePath;
    }
  }
}
