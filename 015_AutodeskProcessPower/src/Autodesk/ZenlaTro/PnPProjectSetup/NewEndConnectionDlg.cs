/*
 * Collects a name for a new end connection and a block definition chosen from a drawing file, and
 * checks the name before the dialog closes with OK. The caller can pass the names already in use
 * through SetList before showing the dialog. After OK, it reads EndConnectionName, BlockDefName
 * and DwgFileName. The OK handler checks, in order, for an empty name, its length, a valid symbol
 * name, a duplicate and a missing block. Each failed check shows a message and returns, so the
 * dialog stays open.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
   using HelpHookup = Autodesk.ProcessPower.ProjectManagerUI.HelpHookup;

   public partial class NewEndConnectionDlg : Form
   {
      /// <summary>
      /// These are the names the new name must not match. The collection starts empty, so until
      /// SetList is called no name counts as a duplicate.
      /// </summary>
      private StringCollection m_sExistingNames;

      public string EndConnectionName { get { return m_sName; } }

      public string BlockDefName { get { return m_sBlockDef; } }

      public string DwgFileName { get { return m_DwgFileName; } }

      private string m_sName = string.Empty;
      private string m_sBlockDef = string.Empty;
      private string m_DwgFileName = string.Empty;

      public NewEndConnectionDlg()
      {
         InitializeComponent();
         m_sExistingNames = new StringCollection();

         HippiScaleControls();
      }

      private void HippiScaleControls()
      {
         // Only a third of the excess above 1.0 is applied. For example, a DPI scale of 1.75 gives
         // 1.25, so a 400-pixel-high form gets a minimum height of 500 while its width stays the
         // same.
         double dScale = (HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1.0) / 3 + 1.0;

         MinimumSize = new System.Drawing.Size(Width, Convert.ToInt32(Height * dScale));
      }

      public void SetList( StringCollection sNames )
      {
         // The caller's collection reference is kept as it is, so the duplicate check sees
         // whatever it holds when OK is pressed.
         m_sExistingNames = sNames;
      }

      private void m_btnOk_Click(object sender, EventArgs e)
      {
         m_sName = m_textBoxName.Text.Trim();
         if ( string.IsNullOrEmpty( m_sName ) )
         {
            MessageBox.Show( LocalResources.IDS_PS_END_CONN_NAME_EMPTY,
                             LocalResources.IDS_PS_DLG_CAPTION_NO_NAME,
                             MessageBoxButtons.OK, 
                             MessageBoxIcon.Error );
            m_textBoxName.Select( 0, m_textBoxName.Text.Length );
            m_textBoxName.Focus();
            return;
         }
         // The limit applies to the trimmed name, so surrounding spaces do not count toward the
         // 255 characters.
         if ( m_sName.Length > 255 )
         {
            MessageBox.Show( LocalResources.IDS_PS_END_CONN_NAME_TOO_LONG,
                             LocalResources.IDS_PS_DLG_CAPTION_ERROR,
                             MessageBoxButtons.OK,
                             MessageBoxIcon.Error );
            m_textBoxName.Select( 0, m_textBoxName.Text.Length );
            m_textBoxName.Focus();
            return;
         }

         try
         {
            // Any exception from the validator is treated as an invalid name. The exception
            // details are not shown to the user.
            SymbolUtilityServices.ValidateSymbolName( m_sName, false );
         }
         catch
         {
            MessageBox.Show( LocalResources.IDS_PS_END_CONN_SYMBOL_NAME_INVALID,
                             LocalResources.IDS_PS_DLG_CAPTION_ERROR );
            m_textBoxName.Select( 0, m_textBoxName.Text.Length );
            m_textBoxName.Focus();
            return;
         }

         string sTemp;
         for ( int i = 0; i < m_sExistingNames.Count; i++ )
         {
            sTemp = m_sExistingNames[i];
            if ( !string.IsNullOrEmpty( sTemp ) )
            {
               sTemp.Trim();
               // The comparison ignores case, so "Flange" counts as a duplicate of "FLANGE". Null
               // or empty entries in the list are skipped.
               if ( string.Compare( m_sName, sTemp, StringComparison.OrdinalIgnoreCase ) == 0 )
               {
                  MessageBox.Show( LocalResources.IDS_PS_END_CONN_DUPLICATE_NAME,
                                   LocalResources.IDS_PS_DLG_CAPTION_DUP_END_CONN_NAME,
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Error );
                  m_textBoxName.SelectAll();
                  m_textBoxName.Focus();
                  return;
               }
            }
         }

         // This text box is read-only, so its value can only come from a block picked through
         // Browse.
         m_sBlockDef = m_textBoxBlockDef.Text.Trim();
         if ( string.IsNullOrEmpty( m_sBlockDef ) )
         {
            MessageBox.Show( LocalResources.IDS_PS_END_CONN_BLOCKDEF, 
                             LocalResources.IDS_PS_DLG_CAPTION_END_CONN_BLOCKDEF,
                             MessageBoxButtons.OK, 
                             MessageBoxIcon.Error );
            return;
         }

         // Setting DialogResult on a modal form closes it. Every failed check returns before
         // reaching this line, so the user can correct the input.
         DialogResult = DialogResult.OK;
      }

      private void m_btnCancel_Click(object sender, EventArgs e)
      {
         DialogResult = DialogResult.Cancel;
         Close();
      }

      private void NewEndConnectionDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
      {
         HelpHookup.InvokeHelp("ProjectSetupPIDObjectDefinitionsNewEndConnection");
      }

      private void m_btnBrowse_Click(object sender, EventArgs e)
      {
         string sPath;
         StringCollection sList = new StringCollection();
         sList.Add("dwg");
         sList.Add("dxf");

         bool bMore = true;

         // The file picker opens again when the chosen drawing fails to load. The loop ends when
         // the picker is cancelled or the block dialog has been shown.
         while (bMore)
         {
            if (Util.SelectFile(out sPath, LocalResources.IDS_PS_SELECT_END_CONNECT_SOURCE, "dwg;dxf", sList, true))
            {
               using (ChooseBlockDlg
                       oDlg = new ChooseBlockDlg(String.Empty))
               {
                  if (!oDlg.Initialize(sPath))
                  {
                     oDlg.Close();
                     MessageBox.Show(LocalResources.IDS_PS_ERR_INVALID_DRAWING_FILE);
                  }
                  else
                  {
                     if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(oDlg) == DialogResult.OK)
                     {
                        m_textBoxBlockDef.Text = oDlg.BlockDefName;
                        // The path is stored only when a block was chosen, so DwgFileName and the
                        // block text box change together.
                        m_DwgFileName = sPath;
                     }
                     bMore = false;
                     oDlg.Close();
                  }
               }
            }
            else
            {
               bMore = false;
            }
         }
      }
   }
}
