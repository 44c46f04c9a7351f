namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The project's "Misc" part: the related files (any file kept with the project), items of type MISC.</summary>
  public class MiscProject : Project
  {
    /// <summary>
    /// Adds the file as a related file in the folder of that guid (empty: the top), kept by its relative name;
    /// bDuplicate: the part held a file of that relative name already (which is returned).
    /// </summary>
    public PnPProjectMiscItem AddPnPMiscFile(string fileName, string parentGuid, string relativeFileName, ref bool bDuplicate)
    {
      string relative = string.IsNullOrEmpty(relativeFileName) ? GetRelativeFilePath(fileName) : relativeFileName;
      PnPProjectMiscItem existing = GetProjectItemsByType("MISC").OfType<PnPProjectMiscItem>()
        .FirstOrDefault(i => string.Equals(i.RelativeFileName, relative, StringComparison.OrdinalIgnoreCase));
      bDuplicate = null != existing;
      if (bDuplicate)
        return existing;
      int rowId = DataLinksManager.CreateItem("MISC", Path.GetFileName(fileName));
      SetItemRow(rowId, string.IsNullOrEmpty(parentGuid) ? null : parentGuid, null, relative, true);
      return GetProjectItem(CacheDatabase.GetRow(rowId).RowGuid) as PnPProjectMiscItem;
    }
  }
}
