/*
 * Data item for one property of a class. It holds the property's internal and display names, a
 * checked state, a symbol flag, a check-box visibility and a free Tag object. ToString returns the
 * display name, so list controls that show items through ToString show that name.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Windows;

using Autodesk.ProcessPower.PlantInstance;

using Autodesk.ProcessPower.ProjectManager;
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class ClassPropertyItem
    {
        public String ClassName
        {
            set;
            get;
        }

        public String PropertyName
        {
            set;
            get;
        }

        public String PropertyDisplayName
        {
            set;
            get;
        }

        public bool IsChecked
        {
            set;
            get;
        }

        public object Tag
        {
            set;
            get;
        }

        public bool IsSymbol
        {
            set;
            get;
        }

        public Visibility CheckBoxVisibility
        {
            set;
            get;
        }

        public override string ToString()
        {
            return PropertyDisplayName;
        }
    }
}
