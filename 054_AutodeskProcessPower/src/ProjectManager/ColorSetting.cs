using Autodesk.AutoCAD.Colors;
using System;

namespace Autodesk.ProcessPower.ProjectManager
{
   /// <summary>
   /// One value-to-color entry of a painter style that colors lines by property value.
   /// </summary>
   public class ColorSetting
   {
      public string PropertyValue { get; set; }
      public Color PropertyColor { get; set; }
      public Double TransparenceyValue { get; set; }

      public ColorSetting()
      {
         PropertyValue = null;
         PropertyColor = null;
         TransparenceyValue = 0;
      }

      /// <summary>
      /// Returns a string that represents the current color.
      /// </summary>
      /// <returns>string representation of this color setting</returns>
      public override string ToString()
      {
         // Throws if PropertyColor is still null, as the constructor leaves it.
         return this.PropertyColor.ToString();
      }
   }
}
