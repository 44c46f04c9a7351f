namespace Autodesk.ProcessPower.PnPUtilMgd
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.ProcessPower.ProjectManager;
    using Autodesk.ProcessPower.PnPUtilMgd.Properties;

    public partial class CheckDwgInProject
    {
        /// <summary>
        /// Saves the drawing as strFile and adds it to the project part, with its title when one is
        /// given. A file already there (other than the drawing's own) is overwritten only when the
        /// user agrees and no one holds it open. Returns 0 (the command goes on) or -1 (it stops).
        /// </summary>
        private static int HandleFileSaveAsAndAdd(Document oDoc, string strFile, string drawingTitle, Project proj)
        {
            string currentFile = string.IsNullOrEmpty(oDoc.Database.Filename) ? oDoc.Name : oDoc.Database.Filename;
            if (File.Exists(strFile) && !String.Equals(Path.GetFullPath(strFile), Path.GetFullPath(currentFile), StringComparison.OrdinalIgnoreCase))
            {
                string shownTitle = string.IsNullOrEmpty(drawingTitle) ? Path.GetFileNameWithoutExtension(strFile) : drawingTitle;
                if (MessageBox.Show(string.Format(Resources.IDS_CHECKDWG_DRAWING_EXISTS, shownTitle), Resources.IDS_CHECKDWG_ALERT,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    oDoc.Editor.WriteMessage(Resources.IDS_CHECKDWG_OPERATION_CALCELLED_NONPROJECT);
                    return -1;
                }
                try
                {
                    using (new FileStream(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                    }
                }
                catch (IOException)
                {
                    MessageBox.Show(Resources.IDS_CHECKDWG_DRAWING_LOCKED, Resources.IDS_CHECKDWG_ERROR,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return -1;
                }
            }

            oDoc.Database.SaveAs(strFile, DwgVersion.Current);
            proj.DataLinksManager.EnlistDrawing(oDoc.Database);

            var drawings = proj.CacheDatabase.Tables[Project.DRAWINGSTABLE];
            if (!string.IsNullOrEmpty(drawingTitle) && drawings.Columns.Contains(Project.DWGTITLECOLUMN))
            {
                int drawingId = proj.DataLinksManager.GetDrawingId(oDoc.Database);
                proj.CacheDatabase.GetRow(drawingId)[Project.DWGTITLECOLUMN] = drawingTitle;
                proj.CacheDatabase.AcceptChanges(new Autodesk.ProcessPower.DataObjects.PnPRowIdArray(new[] { drawingId }));
            }
            return 0;
        }
    }
}
