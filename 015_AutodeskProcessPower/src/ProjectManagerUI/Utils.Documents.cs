using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public static partial class Utils
    {
        // The tool palette groups of the P&ID standards and of the piping components.
        public static string GetPalPipingCompString() => "Piping Components";
        public static string GetPalPIPString() => "PIP";
        public static string GetPalISOString() => "ISO";
        public static string GetPalISAString() => "ISA";
        public static string GetPalDINString() => "DIN";
        public static string GetPalJISString() => "JIS";

        /// <summary>The open document of the drawing file given (path compared case-insensitively); null when it is not open.</summary>
        public static Document FindDoc(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                if (string.Equals(doc.Name, fileName, StringComparison.OrdinalIgnoreCase))
                    return doc;
            return null;
        }

        /// <summary>Opens a read-only document for writing.</summary>
        public static void UpgradeDocOpen(Document doc) => doc.UpgradeDocOpen();

        /// <summary>Turns a writable document read-only, without asking to save.</summary>
        public static void DowngradeDocOpen(Document doc) => doc.DowngradeDocOpen(false);

        /// <summary>The project manager tab that shows the file: the ortho tab for orthographic drawings, the iso tab
        /// for isometrics, else the main tab.</summary>
        public static PrjMgrBaseUsrCtrl GetTabFrom(PnPProjectFile file)
        {
            if (file == null)
                return null;
            if (file.OwnerProject is OrthoProject)
                return Commands.s_frmOrtho;
            if (file.OwnerProject is IsoProject)
                return Commands.s_frmIso;
            return Commands.s_frmProjectManager;
        }

        public static string GetTableDisplayName(Project prj, string tableName) => PnPUtilClass.GetTableDisplayName(prj, tableName);

        /// <summary>The cloud project icon shown on the cloud project dialogs.</summary>
        public static ImageSource GetAccIcon()
        {
            System.Drawing.Icon icon = LocalResources.cloud_project_online_16x16;
            return icon == null ? null : Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>The SQL Server instances on the network ("server\instance"), sorted.</summary>
        public static List<string> GetAllLocalSQLServerInstances()
        {
            DataTable sources = SqlDataSourceEnumerator.Instance.GetDataSources();
            return sources.Rows.Cast<DataRow>()
                .Select(row => row["InstanceName"] is string instance && instance.Length > 0 ? row["ServerName"] + "\\" + instance : (string)row["ServerName"])
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
