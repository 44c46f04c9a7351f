/*
 * Carries two flags and two PnPXDbReference values with no behaviour of its own; callers set and
 * read each property directly.
 */
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.DataObjects;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Data.SqlClient;
using System.Xml.Serialization;
using PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnPCommonUI;
using Autodesk.ProcessPower.ProjectManagerUI.ExcelReportGenerator;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI.PartsList;
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    public class UIProfile
    {
        /// <summary>
        /// This flag and IsNewMapping both start false until a caller sets them.
        /// </summary>
        public bool IsVirtual { get; set; }
        public PnPXDbReference XDBReference { get; set; }
        public PnPXDbReference XDBReferenceIter { get; set; }
        public bool IsNewMapping { get; set; }
    }
}
