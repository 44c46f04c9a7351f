// Stands in for the host's COM automation interface of the application (Autodesk.AutoCAD.Interop.AcadApplication).
// No member is called yet; callers add the ones they use.
namespace Autodesk.AutoCAD.Interop
{
  public interface AcadApplication
  {
    AcadDocuments Documents { get; }
  }

  public interface AcadDocuments
  {
    AcadDocument Add(object template);
  }

  public interface AcadDocument
  {
    void SaveAs(string fullFileName, object saveAsType);

    void SaveAs(string fullFileName, object saveAsType, object securityParams);

    /// <summary>Whether the document has no unsaved changes.</summary>
    bool Saved { get; }

    void Save();

    void Close(object saveChanges, object fileName);
  }
}
