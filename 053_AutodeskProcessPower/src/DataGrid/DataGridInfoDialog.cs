/*
 * Sets up a modal information dialog whose text, caption and icon depend on the InfoDialogs value
 * given to the constructor. The import and annotation variants keep the designer's OK button and a
 * checkbox, whose state callers read through Checked once the dialog closes. The ResetColumnOrder
 * variant replaces OK with Yes and No buttons built in code and reports the choice through
 * DialogResult. Escape closes any variant with Cancel, because KeyPreview lets the form see keys
 * before the focused control.
 */
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.DataGrid
{
    public partial class DataGridInfoDialog : Form
    {
        /// <summary>
        /// Dialog kind from the constructor, kept so the link handler can act only for the import
        /// variant.
        /// </summary>
        private InfoDialogs m_infoDialog;

        public DataGridInfoDialog(InfoDialogs infoDialog)
        {
            InitializeComponent();

            m_infoDialog = infoDialog;

            // Product-based title; the ResetColumnOrder branch below replaces it with its own
            // caption.
            if (ProjectManager.ProductInfo.isProductPlant3D())
            {
                this.Text = PnPDataGrid.Properties.Resources.IDS_INFO_DIALOG_TITLE;
            }
            else
            {
                this.Text = PnPDataGrid.Properties.Resources.IDS_INFO_DIALOG_TITLE_PNID;
            }

            m_iconPicture.Image = SystemIcons.Information.ToBitmap();
            
            m_notShowAgainChkBox.Text = PnPDataGrid.Properties.Resources.IDS_IMPORT_INFO_CHECKBOXTEXT;
            m_OKButton.Text = PnPDataGrid.Properties.Resources.IDS_IMPORT_INFO_OKBUTTONTEXT;

            if (infoDialog == InfoDialogs.ImportInfoDialog)
            {
                m_helperLinkLabel.Text = PnPDataGrid.Properties.Resources.IDS_InfoDialog_ImportInfoText;
                // A zero-start, zero-length area leaves none of the label text acting as a link.
                m_helperLinkLabel.LinkArea = new LinkArea(0, 0);
            }
            else if (infoDialog == InfoDialogs.AnnotationInfoDialog)
            {
                m_helperLinkLabel.Text = PnPDataGrid.Properties.Resources.IDS_ANNOTATION_INFO_HELPER;
                m_helperLinkLabel.LinkArea = new LinkArea(0,0);
            }
            else if (infoDialog == InfoDialogs.ResetColumnOrder)
			{
				//Hide OK button because this is a YES/NO dialog
				this.Controls.Remove(m_OKButton);

				//Add "YES" Button
				Button yesButton = new Button();
				// Fixed pixel layout: Yes spans x 117 to 192 and No starts at 203, leaving an 11
				// px gap between two 75 px buttons.
				yesButton.Location = new System.Drawing.Point(117, 123);
				yesButton.Name = "yesbutton";
				yesButton.Size = new System.Drawing.Size(75, 23);
				yesButton.Text = PnPDataGrid.Properties.Resources.IDS_DATAGRID_YESBUTTON;
				yesButton.Click += m_YESButton_Click;
				this.Controls.Add(yesButton);

				//Add "NO" Button
				Button noButton = new Button();
				noButton.Location = new System.Drawing.Point(203, 123);
				noButton.Name = "nobutton";
				noButton.Size = new System.Drawing.Size(75, 23);
				noButton.Text = PnPDataGrid.Properties.Resources.IDS_DATAGRID_NOBUTTON;
				noButton.Click += m_NoButton_Click;
				this.Controls.Add(noButton);

				//Set the help text and caption
				m_helperLinkLabel.Text = PnPDataGrid.Properties.Resources.IDS_RESETALL_COLUMNORDER;
				m_helperLinkLabel.LinkArea = new LinkArea(0,0);
				this.Text = PnPDataGrid.Properties.Resources.IDS_DATADRIDINFO_CAPTION;

				//Set the icon as Question mark    
				m_iconPicture.Image = SystemIcons.Question.ToBitmap();
				 
				// Set as accept button ( Enter key will be YES )
				this.AcceptButton = yesButton;
				
			}
		}
		#region Properties
		
		
		/// <summary>
		/// Read-only view of the checkbox, meant to be queried after ShowDialog returns.
		/// </summary>
		public bool Checked
		{
			get { return m_notShowAgainChkBox.Checked; }
		}
        #endregion


		private void m_importLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if(m_infoDialog == InfoDialogs.ImportInfoDialog)
			{
				m_helperLinkLabel.Links[m_helperLinkLabel.Links.IndexOf(e.Link)].Visited = true;
				// LinkData is cast to string, so links must carry a string or null payload.
				string linkData = (string)e.Link.LinkData;
				string myDocs = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				// Explorer opens only when the link data matches the user's Documents folder,
				// ignoring case; any other link data does nothing.
				if (string.Compare(linkData, myDocs, StringComparison.OrdinalIgnoreCase) == 0)
				{
					Process.Start("Explorer.exe", linkData);
				}
			}

		}

		private void m_notShowAgainChkBox_CheckedChanged(object sender, EventArgs e)
		{

		}

		private void m_OKButton_Click(object sender, EventArgs e)
		{
			//Close Form
			this.Close();
		}

		/// <summary>
		/// Setting Yes here is what lets the caller tell this button apart from No and Escape.
		/// </summary>
		private void m_YESButton_Click(object sender, EventArgs e)
		{
			//Close Form
			this.Close();

			//Modify 'DialogResult' property to indicate YES button use
			this.DialogResult = DialogResult.Yes;
			
		}

		private void m_NoButton_Click(object sender, EventArgs e)
		{
			//Close Form
			this.Close();

			//Modify 'DialogResult' property to indicate NO button use
			this.DialogResult = DialogResult.No;
		}

		private void DataGridInfoDialog_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.KeyCode == Keys.Escape)
				{
					//escape closes and returns Cancel
					this.Close();
					// Cancel marks an Escape dismissal, distinct from the Yes, No and OK results.
					this.DialogResult = DialogResult.Cancel;
				}
			}
			catch (Exception ){ }

		}
	}
}
