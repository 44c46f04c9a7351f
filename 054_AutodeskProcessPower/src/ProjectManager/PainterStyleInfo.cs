/*
 * Holds the editable settings of one painter style row: its names and description, the property it
 * colors by with that property's table and pick list, a row id, a change flag and its list of
 * color settings. Nearly every member is a plain stored value; only IsOffSpecPipingStyle and
 * IsLineGroupProperty compute anything, both from string fields by ordinal case-insensitive
 * comparison.
 */
#pragma warning disable 1591   // Disable the warning: Missing XML comment for publicly visible type or member

using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManager
{
   public class PainterStyleInfo
   {
      #region members
      string m_painterStyleName;
      string m_painterStyleDisplayName;
      string m_styleDescription;
      string m_colorByProperty;
      string m_propertyTableName;
      string m_pickListName;
      int m_rowId;
      bool m_bIsColorByPropertyChanged;

      /// <summary>
      /// Stays null until a list is assigned, since the constructor creates none, so callers must
      /// set it before adding entries.
      /// </summary>
      List<ColorSetting> m_colorSettings;
      #endregion members

      public PainterStyleInfo()
      {
         m_painterStyleName = null;
         m_painterStyleDisplayName = null;
         m_colorByProperty = null;
         m_propertyTableName = null;
         m_pickListName = null;
         m_colorSettings = null;
         // RowId starts at -1 rather than an int's default 0; the description field, not set here,
         // stays null.
         m_rowId = -1;
         m_bIsColorByPropertyChanged = false;
      }
      /// <summary>
      /// Returns a value that indicates if the painter style row is for the Off Spec piping linetype symbology.
      /// </summary>
      public bool IsOffSpecPipingStyle
      {
         get
         {
            bool result = false;
            // Compare treats null as less than any string, so a null name matches only if the
            // style name is also null.
            if (String.Compare(m_painterStyleName,
                               PnIdProject.OffSpecPipingStyleName, StringComparison.OrdinalIgnoreCase) == 0)
            {
               result = true;
            }
            return result;
         }
      }

      public string PainterStyleName
      {
         get { return m_painterStyleName; }
         set { m_painterStyleName = value; }
      }

      public string PainterStyleDisplayName
      {
         get { return m_painterStyleDisplayName; }
         set { m_painterStyleDisplayName = value; }
      }

      public string StyleDescription
      {
         get { return m_styleDescription; }
         set { m_styleDescription = value; }
      }

      public string ColorByProperty
      {
         get { return m_colorByProperty; }
         set { m_colorByProperty = value; }
      }

      public string PropertyTableName
      {
         get { return m_propertyTableName; }
         set { m_propertyTableName = value; }
      }

      public bool IsLineGroupProperty
      {
         get
         {
            // A null table name gives false, and case is ignored, so "pipelinegroup" also matches.
            if ((String.Compare(m_propertyTableName,
                                "PipeLineGroup", StringComparison.OrdinalIgnoreCase) == 0) ||
                (String.Compare(m_propertyTableName,
                                "SignalLineGroup", StringComparison.OrdinalIgnoreCase) == 0))
            {
               return true;
            }
            return false;
         }
      }

      public string PickListName
      {
         get { return m_pickListName; }
         set { m_pickListName = value; }
      }

      public int RowId
      {
         get { return m_rowId; }
         set { m_rowId = value; }
      }

      /// <summary>
      /// Only stored here: setting ColorByProperty does not update it, so callers must set it
      /// themselves.
      /// </summary>
      public bool IsColorByPropertyChanged
      {
         get { return m_bIsColorByPropertyChanged; }
         set { m_bIsColorByPropertyChanged = value; }
      }

      public List<ColorSetting> ColorSettings
      {
         get { return m_colorSettings; }
         set { m_colorSettings = value; }
      }
   }
}
