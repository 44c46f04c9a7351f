/*
 * Pairs a pick list value's text and description with its PnPPicklistItem and the PickListUIItem
 * it belongs to.
 */
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
   public class PickListValueUIItem
   {
      public PickListUIItem PickListUIItem { get; set; }
      public PnPPicklistItem PickListValueItem { get; set; }

      public string Value { get; set; }
      public string Description { get; set; }
   }
}
