// Stand-in for the CAD host's loaded menu groups (Autodesk.AutoCAD.Internal.Windows.RibbonData / MenuGroupData):
// the names of the menu groups the host has loaded, in load order.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Internal.Windows
{
    public class MenuGroupData
    {
        public MenuGroupData(string name) { Name = name; }
        public string Name { get; }
    }

    public static class RibbonData
    {
        public static List<MenuGroupData> MenuGroups { get; } = new List<MenuGroupData>();

        public static List<MenuGroupData> GetMenuGroups() => new List<MenuGroupData>(MenuGroups);
    }
}
