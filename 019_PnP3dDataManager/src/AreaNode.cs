/*
 * Bundles a display name, a project data row and an area string, and orders such entries by
 * display name only. The comparison is ordinal and ignores case, so "Area1" and "area1" sort as
 * equal.
 */
using System;
using Autodesk.ProcessPower.PnPProject;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using System.Windows.Forms;

namespace PnP3dDataManager
{
    internal struct AreaNode : IComparable<AreaNode>, IComparable
    {
        internal string dispname;
        internal PnPRow row;
        internal string area;

        internal AreaNode(string d, PnPRow r, string a)
        {
            dispname = d;
            row = r;
            area = a;
        }

        public int CompareTo(object other)
        {
            // Null or any other type compares as equal (0) instead of throwing.
            if (other != null && other.GetType() == typeof(AreaNode))
            {
                return CompareTo((AreaNode)other);
            }
            return 0;
        }

        public int CompareTo(AreaNode other)
        {
            return string.Compare(dispname, other.dispname, StringComparison.OrdinalIgnoreCase);
        }
    }
}
