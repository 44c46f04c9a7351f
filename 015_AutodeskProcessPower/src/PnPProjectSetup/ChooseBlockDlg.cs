using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>Lists the block definitions of a drawing file to choose one (the end connection's block).</summary>
    public class ChooseBlockDlg : Form
    {
        private readonly ListBox m_listBoxBlocks;
        private readonly string m_initialBlock;

        public ChooseBlockDlg(string blockDefName)
        {
            m_initialBlock = blockDefName;
            Text = ProjectManagerUI.LocalResources.IDS_PS_SELECT_BLOCK_DRAWING;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 300);

            m_listBoxBlocks = new ListBox { Left = 10, Top = 10, Width = 280, Height = 245, Sorted = true };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 134, Top = 265, Width = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 215, Top = 265, Width = 75 };
            m_listBoxBlocks.DoubleClick += (s, e) => { if (m_listBoxBlocks.SelectedItem != null) { DialogResult = DialogResult.OK; } };
            Controls.AddRange(new Control[] { m_listBoxBlocks, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The chosen block definition (null when none is chosen).</summary>
        public string BlockDefName
        {
            get { return m_listBoxBlocks.SelectedItem as string; }
        }

        /// <summary>Reads the drawing's block definitions (not layouts, anonymous blocks or external references); false when the file can't be read.</summary>
        public bool Initialize(string dwgPath)
        {
            List<string> names = new List<string>();
            try
            {
                using (Database db = new Database(false, true))
                {
                    if (string.Equals(Path.GetExtension(dwgPath), ".dxf", StringComparison.OrdinalIgnoreCase))
                        db.DxfIn(dwgPath, null);
                    else
                        db.ReadDwgFile(dwgPath, FileShare.Read, true, null);
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        foreach (ObjectId id in bt)
                        {
                            BlockTableRecord btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead);
                            if (!btr.IsLayout && !btr.IsAnonymous && !btr.IsFromExternalReference)
                                names.Add(btr.Name);
                        }
                        tr.Commit();
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            m_listBoxBlocks.Items.Clear();
            m_listBoxBlocks.Items.AddRange(names.ToArray());
            if (!string.IsNullOrEmpty(m_initialBlock) && names.Contains(m_initialBlock))
                m_listBoxBlocks.SelectedItem = m_initialBlock;
            else if (names.Count > 0)
                m_listBoxBlocks.SelectedIndex = 0;
            return true;
        }
    }
}
