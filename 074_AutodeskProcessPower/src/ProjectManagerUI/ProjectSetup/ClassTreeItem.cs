/*
 * Plain data model for a tree of classes: each node holds child nodes, property items and a
 * PnPTable, and each property item carries its check state and checkbox visibility. Both types
 * return their display names from ToString, so lists and trees without a template show those
 * names.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class ClassTreeItem
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Starts as an empty list, so children can be added without a null check.
        /// </summary>
        public List<ClassTreeItem> SubClassTreeItems { get; set; } = new List<ClassTreeItem>();

        public List<ClassPropertyItem> Properties { get; set; } = new List<ClassPropertyItem>();

        public PnPTable Table { get; set; }

        public bool IsSelected { get; set; }

        public Object Tag { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    public class ClassPropertyItem
    {
        public string ClassName { get; set; }

        public string PropertyName { get; set; }

        public string PropertyDisplayName { get; set; }

        public bool IsChecked { get; set; }

        public object Tag { get; set; }

        public bool IsSymbol { get; set; }

        public System.Windows.Visibility CheckBoxVisibility { get; set; }

        public override string ToString()
        {
            return PropertyDisplayName;
        }
    }
}
