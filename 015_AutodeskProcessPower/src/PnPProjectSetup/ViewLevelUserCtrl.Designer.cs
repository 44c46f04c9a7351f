namespace Autodesk.ProcessPower.PnPProjectSetup
{
    partial class ViewLevelUserCtrl : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button m_btnBind;
        private System.Windows.Forms.Button m_btnDelLevel;
        private System.Windows.Forms.Label m_labelLevel;



        public ViewLevelUserCtrl(bool b2d)
        {
            this.InitializeComponent();
            m_b2d = b2d;
        }

        public void AddDelLevelEventHandler(System.EventHandler delHandler)
        {
            this.m_btnDelLevel.Click += delHandler;
        }

        /// <summary>
        /// 当前项目数据视图
        /// </summary>
        public string ViewID
        {
            get { return m_viewID; }
            set { m_viewID = value; }
        }

        public Autodesk.ProcessPower.ProjectManager.ProjectDataView View
        {
            get { return Util.GetProjectDataView(this.ViewID, m_b2d); }
        }


        /// <summary>
        /// 等级序列
        /// </summary>
        public int LevelSequence
        {
            get { return m_nLevelSeq; }
            set 
            {
                this.m_nLevelSeq = value;
                this.m_labelLevel.Text = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_VIEWLEVEL + value.ToString(); 
            }
        }

        /// <summary>
        /// label的文本
        /// </summary>
        public string LabelText
        {
            get { return this.m_labelLevel.Text; }
            set { this.m_labelLevel.Text = value; }
        }

        /// <summary>
        /// 绑定按钮显示的文本
        /// </summary>
        public string BindButtonText
        {
            get { return this.m_btnBind.Text; }
            set { this.m_btnBind.Text = value; }
        }
        

        private string m_viewID = string.Empty;
        private int m_nLevelSeq;//等级序列，从大往小排
        private bool m_b2d = true;

        
        /// <summary>
        /// 异常值判断
        /// </summary>
        /// <returns></returns>
        bool isValidValue(Autodesk.ProcessPower.ProjectManager.ProjectDataViewLevel LevelProperty)
        {
           
            return true;
        }
        /// <summary>
        /// 绑定类属性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_btnBind_Click(object sender, System.EventArgs e)
        {
           this.AddLevelProperty();
        }


        /// <summary>
        /// 添加等级属性
        /// </summary>
        /// <returns></returns>
        public bool AddLevelProperty()
        {
            //打开类属性指定对话框
            SelectObjectDefinitionPropertyDlg dlg = new SelectObjectDefinitionPropertyDlg(m_b2d);
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
            result = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg);
            if (!result.Equals(System.Windows.Forms.DialogResult.OK))
            {
                if (string.IsNullOrEmpty(this.m_btnBind.Text))
                {
                   //触发等级删除事件
                    CustomizedViewUserControl parent = this.Parent.Parent.Parent as CustomizedViewUserControl;
                    if (parent != null)
                        parent.DelLevelForClickCancel(m_btnDelLevel, System.EventArgs.Empty);
                }
                return false;
            }
            
            //获取选择的类属性
            string className = dlg.ObjectDefinitionProperty.ClassName.Trim();
            string propName = dlg.ObjectDefinitionProperty.PropertyName;
            Autodesk.ProcessPower.ProjectManager.ProjectDataViewLevel LevelProperty = new Autodesk.ProcessPower.ProjectManager.ProjectDataViewLevel(className, propName);

            //判断合法性
            if (!isValidValue(LevelProperty))
                return false;

            //为每个视图等级绑定属性
            this.m_btnBind.Text = dlg.ClassDisplayName + "." + dlg.PropertyDisplayName;

            if (this.View == null)
            {
                return false;
            }
            this.View.Levels[m_nLevelSeq - 1] = LevelProperty;

            return true;
        }


        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewLevelUserCtrl));
			this.m_btnBind = new System.Windows.Forms.Button();
			this.m_btnDelLevel = new System.Windows.Forms.Button();
			this.m_labelLevel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_btnBind
			// 
			resources.ApplyResources(this.m_btnBind, "m_btnBind");
			this.m_btnBind.AutoEllipsis = true;
			this.m_btnBind.Name = "m_btnBind";
			this.m_btnBind.UseVisualStyleBackColor = true;
			this.m_btnBind.Click += new System.EventHandler(this.m_btnBind_Click);
			// 
			// m_btnDelLevel
			// 
			this.m_btnDelLevel.Image = (System.Drawing.Image)Autodesk.ProcessPower.ProjectManagerUI.LocalResources.bh_remis;
			resources.ApplyResources(this.m_btnDelLevel, "m_btnDelLevel");
			this.m_btnDelLevel.Name = "m_btnDelLevel";
			this.m_btnDelLevel.UseVisualStyleBackColor = true;
			// 
			// m_labelLevel
			// 
			resources.ApplyResources(this.m_labelLevel, "m_labelLevel");
			this.m_labelLevel.Name = "m_labelLevel";
			// 
			// ViewLevelUserCtrl
			// 
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_labelLevel);
			this.Controls.Add(this.m_btnDelLevel);
			this.Controls.Add(this.m_btnBind);
			this.Name = "ViewLevelUserCtrl";
			this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
