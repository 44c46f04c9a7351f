/*
 * Works out what kind of support a catalog part is, and creates support entities from support
 * info. GetSupportType tries three sources in order: an optional support type property, then the
 * part name Custom, then name patterns for parts in the P3D domain. If none of them match, it
 * returns a plain support. CreateSupportEntity builds the part from the info and passes it to the
 * overload that takes a part and a database.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;

using Autodesk.AutoCAD.EditorInput;
using ArxAcEd = Autodesk.AutoCAD.Internal.ArxDbgUi.EdUIUI;

using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.ProcessPower.PnP3dCatalog;
using Autodesk.ProcessPower.PnP3dPipeData;
using Autodesk.ProcessPower.PnP3dObjects;
using ArxConnGraph = Autodesk.ProcessPower.ConnectionGraph.DwgConnectionGraph;

namespace Autodesk.ProcessPower.PnP3dPipeSupport
{
    public partial class SupportHelper
    {
        public static SupportType GetSupportType(PartSizeProperties supportPart)
        {
            // first, check the if the part is a custom part
            // if it is not a custom part, this property doesn't exist
            // so it will be ignored
            object objValue = supportPart.PropValue(NameP3dPipeSupport.Prop_SupportType);
            if (null != objValue)
            {
                string strValue = objValue.ToString();
                if (!String.IsNullOrEmpty(strValue))
                {
                    // Comparisons ignore case, so a value of dummyleg gives eDummyLeg. An
                    // unrecognized non-empty value falls through to the name checks below.
                    if (0 == String.Compare(strValue, "Support", true))
                        return SupportType.eSupport;
                    else if (0 == String.Compare(strValue, "DummyLeg", true))
                        return SupportType.eDummyLeg;
                    else if (0 == String.Compare(strValue, "TrapezeBar", true))
                        return SupportType.eTrapezeBar;
                    else if (0 == String.Compare(strValue, "VerticalSupport", true))
                        return SupportType.eVerticalSupport;
                    else if (0 == String.Compare(strValue, "BaseSupport", true))
                        return SupportType.eBaseSupport;
                    else if (0 == String.Compare(strValue, "Custom", true))
                        return SupportType.eCustom;
                }
            }

            // sencond, check the part name
            string strPartName = supportPart.Name;
            // String.Compare orders a null name before any string instead of throwing, so a null
            // name just fails this check.
            if (0 == String.Compare(strPartName, "Custom", true))
                return SupportType.eCustom;

            // finally, check the part name using P3D standard part names
            if (null != supportPart.Domain)
            {
                string strPnID = "P3D";
                if (0 == String.Compare(supportPart.Domain, strPnID, true))
                {
                    // Only the first four characters are compared, so CSGD100 gives eDummyLeg.
                    // Vertical supports below need an exact full name instead.
                    if (0 == String.Compare(strPartName, 0, "CSGD", 0, 4, true))
                        return SupportType.eDummyLeg;
                    else if (0 == String.Compare(strPartName, 0, "CSGT", 0, 4, true))
                        return SupportType.eTrapezeBar;
                    else if (0 == String.Compare(strPartName, 0, "CSGF", 0, 4, true))
                        return SupportType.eBaseSupport;
                    else if (0 == String.Compare(strPartName, "CSGE002", true) ||
                             0 == String.Compare(strPartName, "CSGB010", true) ||
                             0 == String.Compare(strPartName, "CSGB011", true))
                        return SupportType.eVerticalSupport;
                }
            }

            // Reached when nothing matched, which includes any part whose domain is null or not
            // P3D.
            return SupportType.eSupport;
        }

        public static Support CreateSupportEntity(SupportInfo info, 
                                                   Database db, 
                                                   out PartSizeProperties supportPart)
        {
            // Custom supports get no entity: both the return value and the out part are null, so
            // callers must check for null.
            if (info.Type == SupportType.eCustom)
            {
                supportPart = null;
                return null;
            }

            supportPart = info.MakePart();
            // A null part from MakePart also gives a null entity, with the out part left null.
            if (null == supportPart)
                return null;

            return CreateSupportEntity(supportPart, db);
        }
    }
}
