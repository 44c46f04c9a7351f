namespace Autodesk.ProcessPower.ProjectManager
{
  public abstract partial class DocumentServer
  {
    /// <summary>The preview image the server keeps of a drawing's checked-in version (the cloud and vault servers implement it).</summary>
    public virtual Stream GetThumbnail(PnPProjectDrawing dwg)
    {
      throw new NotSupportedException(Name + " keeps no drawing thumbnails.");
    }
  }
}
