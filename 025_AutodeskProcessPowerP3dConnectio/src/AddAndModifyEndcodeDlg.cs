/*
 * Collects an end code's name, description and four flags, either to append a new entry to the
 * caller's P3dEndCondition collection or to edit an existing entry in place. The constructor picks
 * the mode from the index it is given, with -1 meaning add, and fills the controls. Both text
 * boxes re-check whether OK may be pressed. The OK handler validates a new name, writes straight
 * into the shared collection, and closes the dialog only on success. Index then tells the caller
 * which entry was added or changed.
 */
using System;
using System.Windows.Forms;

using Autodesk.ProcessPower.PartsRepository;


namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    public partial class AddAndModifyEndcodeDlg : Form
    {
        private P3dEndConditionCollection _endConditions;
        /// <summary>
        /// Holds -1 while adding; after a successful add it holds the new entry's position.
        /// </summary>
        private int _index;

        public AddAndModifyEndcodeDlg(P3dEndConditionCollection endConditions, int index)
        {
            InitializeComponent();

            _endConditions = endConditions;
            _index = index;
            // In add mode the OK button starts disabled because both text boxes are still empty.
            if (index == -1)
            {
                this.Text = LocalResources.IDS_ADD_ENDCODE_TITLE;
                txtboxEndcode.Select();
                txtboxEndcode.Focus();
                btnOK.Enabled = false;
            }
            else
            {
                this.Text = LocalResources.IDS_MODIFY_ENDCODE_TITLE;
                // Assigning the text boxes raises TextChanged, so EnableButtonOK sets the OK
                // button from the loaded values.
                txtboxEndcode.Text = _endConditions[index].Name;
                txtboxDesc.Text = _endConditions[index].Description;
                cbCanCutback.Checked = _endConditions[index].CanCutback;
                cbIsFlangeLike.Checked = _endConditions[index].IsFlangeLike;
                cbIsWaferLike.Checked = _endConditions[index].IsWaferLike;
                cbIsLAPLike.Checked = _endConditions[index].IsLAPLike;
                // Modify mode never rewrites the name, so its box is read-only and skipped by Tab.
                txtboxEndcode.TabStop = false;
                txtboxEndcode.ReadOnly = true;
                txtboxDesc.SelectAll();
                txtboxDesc.Focus();
            }
        }

        private void txtboxEndcode_TextChanged(object sender, EventArgs e)
        {
            EnableButtonOK();
        }

        private void txtboxDesc_TextChanged(object sender, EventArgs e)
        {
            EnableButtonOK();
        }

        private void EnableButtonOK()
        {
            // Whitespace-only input counts as empty, so a name of "  " keeps OK disabled.
            if (txtboxEndcode.Text.Trim() == "" || txtboxDesc.Text.Trim() == "")
            {
                btnOK.Enabled = false;
                return;
            }
            btnOK.Enabled = true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Cleared first so that any validation failure below returns with the dialog still
            // open; only the last line sets OK and closes it.
            this.DialogResult = DialogResult.None;

            if (_index == -1)
            {
                string endCodeName = txtboxEndcode.Text.Trim();
                //verify for invalid charactes, illegal charcater is anything but
                //characters or underscore
                for ( int i = 0; i < endCodeName.Length; i++ )
                {
                    // Only letters, including non-Latin ones accepted by Char.IsLetter, and
                    // underscores pass; "BV_2" fails at '2'.
                    if ( !Char.IsLetter(endCodeName, i) && ( endCodeName[i] != '_') )
                    {
                        MessageBox.Show(LocalResources.IDS_ENDCODE_INVALID, LocalResources.IDS_ENDCODE_INVALID_DLG, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        txtboxEndcode.Select(0, txtboxEndcode.Text.Length);
                        txtboxEndcode.Focus();
                        return;
                    }
                }

                // Index 0 exists because OK is enabled only for a non-empty trimmed name.
                if ( endCodeName[0] == '_' )
                {
                    MessageBox.Show(LocalResources.IDS_ENDCODE_STARTS_WITH_UNDERSCORE, LocalResources.IDS_ENDCODE_INVALID_DLG, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtboxEndcode.Select(0, txtboxEndcode.Text.Length);
                    txtboxEndcode.Focus();
                    return;
                }

                foreach (P3dEndCondition endCondition in _endConditions)
                {
                    // The comparison ignores case, so "bv" clashes with an existing "BV".
                    if (string.Compare(endCondition.Name , txtboxEndcode.Text.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        MessageBox.Show(LocalResources.IDS_ADD_ENDCODE_ERROR_HEADER, LocalResources.IDS_ADD_ENDCODE_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                // The name is stored upper-cased and trimmed, and the description is trimmed.
                P3dEndCondition newEndCondition = new P3dEndCondition(
                        txtboxEndcode.Text.Trim().ToUpper(), 
                        txtboxDesc.Text.Trim(), 
                        cbCanCutback.Checked,
                        cbIsFlangeLike.Checked,
                        cbIsWaferLike.Checked,
                        cbIsLAPLike.Checked);
                _endConditions.Add(newEndCondition);
                // The new entry is taken to be the last one after Add.
                _index = _endConditions.Count - 1;                
            }
            else
            {
                // Leaves Name as it was and overwrites only the description and flags.
                _endConditions[_index].Description = txtboxDesc.Text.Trim();
                _endConditions[_index].CanCutback = cbCanCutback.Checked;
                _endConditions[_index].IsFlangeLike = cbIsFlangeLike.Checked;
                _endConditions[_index].IsWaferLike = cbIsWaferLike.Checked;
                _endConditions[_index].IsLAPLike = cbIsLAPLike.Checked;
            }

            this.DialogResult = DialogResult.OK;
        }

        private void AddAndModifyEndcodeDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            HelpHookup.InvokeHelp(HelpHookup.PnP3D_TOPIC_ID_ADD_END_CODES_DLG);
        }

        /// <summary>
        /// Read by the caller after the dialog closes; still -1 if an add was cancelled.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelp(HelpHookup.PnP3D_TOPIC_ID_ADD_END_CODES_DLG);
        }


    }
}
