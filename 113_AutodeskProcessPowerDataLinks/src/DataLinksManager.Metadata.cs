namespace Autodesk.ProcessPower.DataLinks
{
  public partial class DataLinksManager
  {
    /// <summary>Writes the classes and properties the project setup added to the cache database (074's 3D settings save).</summary>
    public void AcceptMetadataChanges()
    {
      GetPnPDatabase()?.AcceptSchemaChanges();
    }
  }
}
