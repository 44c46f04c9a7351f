/*
 * Represents one nozzle type offered for the equipment's current nozzle: its global name, the
 * localized name from the equipment's subtypes, a themed icon and whether it may be chosen.
 * Instances compare equal by global name alone.
 */
using System;
using System.Linq;
using Autodesk.ProcessPower.PnP3dContentMgd;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.ProcessPower.DataLinks;

using Autodesk.Windows.Themes;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public class NozzleTypeHelper
    {
        protected EquipmentDataContext m_equipment;
        protected string m_globalName;

        public NozzleTypeHelper(EquipmentDataContext eqdc, string globalName)
        {
            m_equipment = eqdc;
            // A null or empty name defaults to "StraightNozzle".
            m_globalName = (String.IsNullOrEmpty(globalName)) ? "StraightNozzle" : globalName;
        }

        public bool Enabled
        {
            get
            {
                // True when some nozzle's parent index equals the current nozzle's port index and
                // that index is positive.
                bool hasOverSize = m_equipment.Nozzles.Exists(delegate(NozzleDataContext p) 
                    {
                        return (p.ParentNozzleIndex == m_equipment.CurrentNozzle.NozzleInfo.PortIndex &&
                            p.ParentNozzleIndex > 0);
                    });
                if(hasOverSize) 
                {
                    string lowerName = m_globalName.ToLower();
                    // In that case, names containing "vent" or "man" in any case are disabled,
                    // such as "VentNozzle" and "ManHandWay"; other types stay enabled.
                    if(lowerName.Contains("vent") || lowerName.Contains("man"))
                    {
                        return false;
                    }
                }
                return true; 
            }
        }
        public string LocalName
        {
            get
            {
                P3dSubType subtype = m_equipment.FindSubType(m_globalName);
                if (subtype != null)
                {
                    return subtype.LocalName;
                }
                // Empty when the equipment has no subtype for this global name.
                return String.Empty;
            }
        }
        public string GlobalName
        {
            get { return m_globalName; }
        }
        public System.Windows.Media.ImageSource PartImage
        {
            get
            {
                // Each known name maps to a pair of dark and light theme resource paths given to
                // ThemedImageSource; unknown names give no image.
                ThemedImageSource fastImage = new ThemedImageSource();
                switch (m_globalName)
                {
                    case "StraightNozzle":
                        return fastImage["PnP3dEquipmentUI;component/Resources/dark_noz_straight_32x32.tif", "PnP3dEquipmentUI;component/Resources/light_noz_straight_32x32.tif"];
                    case "BentNozzle":
                        return fastImage["PnP3dEquipmentUI;component/Resources/dark_noz_bent_32x32.tif", "PnP3dEquipmentUI;component/Resources/light_noz_bent_32x32.tif"];
                    case "VentNozzle":
                        return fastImage["/PnP3dEquipmentUI;component/Resources/dark_noz_vent_32x32.tif", "/PnP3dEquipmentUI;component/Resources/light_noz_vent_32x32.tif"];
                    case "ManHandWay":
                        return fastImage["/PnP3dEquipmentUI;component/Resources/dark_noz_manway_32x32.tif", "/PnP3dEquipmentUI;component/Resources/light_noz_manway_32x32.tif"];
                }
                return null;

            }
        }

        public override bool Equals(object obj)
        {
            NozzleTypeHelper nozzleOption = obj as NozzleTypeHelper;
            // Equality and the hash both use only m_globalName, which keeps them consistent.
            if (nozzleOption != null && nozzleOption.m_globalName == this.m_globalName)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return m_globalName.GetHashCode();
        }
    }
}
