using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace PnID_AutoPLANT
{
    /// <summary>
    /// Reads the tag data an AutoPLANT drawing keeps on its objects: the xdata of the application "PE_URL" (the one
    /// RemoveXdata strips). Each text value (1000) is NAME=VALUE: PROJ_ID, LINK_TAB and LINK_ID link a component's
    /// graphics, AT_LINK_TAB and AT_LINK_ID an annotation of the component (its tag text, bubble or attribute block),
    /// BUBBLE=1 marks the bubble, MAIN=1 the component's main object; every other name (KEYTAG, TAG_TYPE, ...) is a
    /// property. Each handle (1005) names an object the component connects to.
    /// </summary>
    public partial class AutoPlantEntity
    {
        public const string XdataApplication = "PE_URL";

        /// <summary>
        /// The entity the object's tag data describes; null when the object has none (bHasXdata false) or links nothing.
        /// </summary>
        public static AutoPlantEntity ReadXdata(DBObject obj, out bool bHasXdata)
        {
            ResultBuffer rb = obj.GetXDataForApplication(XdataApplication);
            bHasXdata = rb != null;
            if (!bHasXdata)
                return null;

            var ent = new AutoPlantEntity();
            bool main = false, bubble = false;
            foreach (TypedValue tv in rb)
            {
                if (tv.TypeCode == (short)DxfCode.ExtendedDataHandle)
                {
                    ObjectId id = ResbufHandleToId(tv.Value, obj.Database);
                    if (!id.IsNull && !ent.ConnectedIds.Contains(id))
                        ent.ConnectedIds.Add(id);
                    continue;
                }
                string text = tv.TypeCode == (short)DxfCode.ExtendedDataAsciiString ? tv.Value as string : null;
                int eq = text == null ? -1 : text.IndexOf('=');
                if (eq <= 0)
                    continue;
                string name = text.Substring(0, eq).Trim(), value = text.Substring(eq + 1).Trim();
                switch (name.ToUpperInvariant())
                {
                    case "PROJ_ID": ent.ProjId = value; break;
                    case "LINK_TAB": ent.LinkTab = value; break;
                    case "LINK_ID": ent.LinkId = value; break;
                    case "AT_LINK_TAB": ent.AtLinkTab = value; break;
                    case "AT_LINK_ID": ent.AtLinkId = value; break;
                    case "BUBBLE": bubble = value == "1"; break;
                    default:
                        if (name.Equals("MAIN", StringComparison.OrdinalIgnoreCase))
                            main = value == "1";
                        ent.Properties[name] = value;
                        break;
                }
            }

            if (ent.AtLinkTab != null && ent.AtLinkId != null)
            {
                ent.AnnotationIds.Add(obj.ObjectId);
                if (bubble)
                    ent.BubbleId = obj.ObjectId;
            }
            else if (ent.LinkTab != null && ent.LinkId != null)
            {
                ent.EntityIds.Add(obj.ObjectId);
                if (main)
                    ent.ObjectId = obj.ObjectId;
            }
            else
            {
                return null;
            }
            return ent;
        }
    }
}
