namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    partial class EndConditionsDlg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lvEndcodes = new System.Windows.Forms.ListView();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnModify = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvEndcodes
            // 
            this.lvEndcodes.Columns.Add("End Code", 80);
            this.lvEndcodes.Columns.Add("Description", 160);
            this.lvEndcodes.Columns.Add("Can Cut Back", 80);
            this.lvEndcodes.Columns.Add("Flange-like", 70);
            this.lvEndcodes.Columns.Add("Wafer-like", 70);
            this.lvEndcodes.Columns.Add("Lap-like", 60);
            this.lvEndcodes.FullRowSelect = true;
            this.lvEndcodes.HideSelection = false;
            this.lvEndcodes.Location = new System.Drawing.Point(12, 12);
            this.lvEndcodes.MultiSelect = false;
            this.lvEndcodes.Name = "lvEndcodes";
            this.lvEndcodes.Size = new System.Drawing.Size(530, 240);
            this.lvEndcodes.View = System.Windows.Forms.View.Details;
            this.lvEndcodes.SelectedIndexChanged += new System.EventHandler(this.lvEndcodes_SelectedIndexChanged);
            this.lvEndcodes.DoubleClick += new System.EventHandler(this.lvEndcodes_DoubleClick);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(552, 12);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.Text = "Add...";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnModify
            // 
            this.btnModify.Location = new System.Drawing.Point(552, 41);
            this.btnModify.Name = "btnModify";
            this.btnModify.Size = new System.Drawing.Size(75, 23);
            this.btnModify.Text = "Modify...";
            this.btnModify.Click += new System.EventHandler(this.btnModify_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(552, 70);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(386, 262);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(467, 262);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // btnHelp
            // 
            this.btnHelp.Location = new System.Drawing.Point(552, 262);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(75, 23);
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // EndConditionsDlg
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(639, 297);
            this.Controls.Add(this.lvEndcodes);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnModify);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnHelp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EndConditionsDlg";
            this.ShowInTaskbar = false;
            this.Text = "End Codes";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.EndConditionsDlg_HelpRequested);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView lvEndcodes;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnModify;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
    }
}
