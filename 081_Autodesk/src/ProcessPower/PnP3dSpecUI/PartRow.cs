/*
 * Wraps one spec Part as a display row. It exposes the part's id, guid, type and catalog columns
 * as strings, and converts database nulls read through the part's indexer to empty strings. It
 * also carries a settable spec-default flag and the unit settings that the Size property uses.
 * PnP3dSpecUIHelper.FetchPartRows builds these rows, and GetAveragePartSizeRow reads them back.
 */
using System;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
      /// <summary>
      /// This class serves as a holding place for part row info.
      /// </summary>
      internal class PartRow
      {
         /// <summary>
         /// Row state fixed at construction; only the spec-default flag can change afterwards.
         /// </summary>
         Part m_part;
         bool m_SpecDefault;
         bool m_bDisplayNativeSize;
         /// <summary>
         /// Units passed to Part.FormatSizeDisplay when a compound size is shown.
         /// </summary>
         Units m_ProjectUnit;
         public PartRow(Part part, bool specDefault, bool bDisplayNativeSize, Units projectUnit)
         {
            m_part = part;
            m_SpecDefault = specDefault;
            m_bDisplayNativeSize = bDisplayNativeSize;
            m_ProjectUnit = projectUnit;
         }

         public Part Part
         {
            get { return m_part; }
         }

         public int PartId
         {
            get
            {
               return m_part.PartId;
            }
         }

         public string NominalDiameter
         {
            get
            {
               // Display text of the nominal diameter; GetAveragePartSizeRow strips quote marks
               // from it and parses the rest as a number.
               return m_part.NominalDiameter.ToDisplayString(null);
            }
         }

         /// <summary>
         /// Returns the raw "Size" column unless it contains an "x". A size such as "4x2" is
         /// reformatted using the project unit, the native-size flag and the units of the part's
         /// nominal diameter. A null or non-string column (a database null fails the as-cast) and
         /// any exception thrown while formatting all give an empty string.
         /// </summary>
         public string Size
         {
            get
            {
               try
               {
                  string sz = m_part["Size"] as string;
                  if (sz != null)
                  {
                     if (sz.Contains("x"))
                     {
                        return Part.FormatSizeDisplay(sz, m_ProjectUnit, m_bDisplayNativeSize, m_part.NominalDiameter.EUnits);
                     }
                     else
                        return sz; // no 'x' in size for 2" pipe 
                  }
               }
               catch
               {
                  
               }
               return string.Empty;
            }
         }


         public string SizeRecordId
         {
            get
            {
               return m_part.PartGuid;
            }
         }
         public string LongDesc
         {
            get
            {
               // A database null becomes empty; any other value is cast straight to string.
               object obj = m_part[HelperUtils.PartSizeLongDesc];
               if (obj == DBNull.Value)
                  return string.Empty;
               return (string)obj;
            }
         }

         public string PartFamilyId
         {
            get
            {
               // Read by column name and turned into text with ToString, so a Guid-typed column
               // comes back in its standard string form.
               object obj = m_part["PartFamilyId"];
               if (obj == DBNull.Value)
                  return string.Empty;
               else
                  return obj.ToString();
            }
         }

         public string PartType
         {
            get
            {
               return m_part.PartType;
            }
         }

         public string PressureRating
         {
            get
            {
               return GetStringProperty("PressureClass");
            }
         }

         public string MaterialGrade
         {
            get
            {
               return GetStringProperty("Material");
            }
         }

         /// <summary>
         /// Set by FetchPartRows from the spec's priority rules; the setter lets the UI change it
         /// afterwards.
         /// </summary>
         public bool SpecDefault
         {
            get 
            {
               return m_SpecDefault;
            }
            set
            {
               m_SpecDefault = value;
            }
         }

         public string ShortDescription
         {
            get
            {
               return GetStringProperty("ShortDescription");
            }
         }

         /// <summary>
         /// Shared reader for plain text columns: DBNull.Value maps to an empty string, and any
         /// other value goes through ToString.
         /// </summary>
         private string GetStringProperty(string propname)
         {
            object obj = m_part[propname];
            if (obj == DBNull.Value)
               return string.Empty;
            else
               return obj.ToString();
         }
      }
}
