#pragma warning disable 1591   // Disable the warning: Missing XML comment for publicly visible type or member

namespace Autodesk.ProcessPower.ProjectManager
{
   /// <summary>
   /// Pairs an internal style name with the name shown to users.
   /// </summary>
   public class PainterStyle
   {
      public string Name { get; set; }
      public string DisplayName { get; set; }

      public PainterStyle()
      {
         Name = null;
         DisplayName = null;
      }
      /// <summary>
      /// Returns a string that represents the current Object.
      /// </summary>
      /// <returns>string representation of this Painter style</returns>
      public override string ToString()
      {
         // Returns null until DisplayName is set, so list display shows nothing for an unnamed
         // style.
         return DisplayName;
      }
   }
}
