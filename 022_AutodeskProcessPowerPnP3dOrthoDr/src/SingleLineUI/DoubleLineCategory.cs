/*
 * Holds a category type, a display name and a list of DoubleLineNode items; the list starts empty
 * rather than null.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI
{
    public class DoubleLineCategory
    {
        public CategoryType Type { get; set; }
        public string DisplayName { get; set; }
        public List< DoubleLineNode > Nodes { get; set; } = new List< DoubleLineNode>();
    }
}
