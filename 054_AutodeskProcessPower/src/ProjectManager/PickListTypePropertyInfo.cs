/*
 * Describes one property whose values come from a pick list: the property's name and display name,
 * its table, and the pick list's name and display name, all starting null.
 */
namespace Autodesk.ProcessPower.ProjectManager
{
   public class PickListTypePropertyInfo
   {
      public string PropertyName { get; set; }
      public string PropertyDisplayName { get; set; }
      public string PickListName { get; set; }
      public string TableName { get; set; }
      public string PickListDisplayName { get; set; }

      public PickListTypePropertyInfo()
      {
         PropertyName = null;
         PickListName = null;
         TableName = null;
         PickListDisplayName = null;
         PropertyDisplayName = null;
      }
   }
}
