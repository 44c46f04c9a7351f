/*
 * Carries the arguments for inserting a spec part: the selected part plus file, type, family id,
 * size and guid strings, each starting empty.
 */
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
   internal class InsertCmdParameter
   {
      public Part SelectedPart;
      public string FileName = string.Empty;
      public string PartType = string.Empty;
      public string PartFamilyId = string.Empty;
      public string Size = string.Empty;
      public string Guid = string.Empty;
   }
}
