/*
 * Holds image lists built by the designer: a light and a dark 16-pixel list and a light and a dark
 * single-image large list, all loaded from this control's resources. The PnIDImageList properties
 * call Utils.IsDarkTheme on every read, so a theme change takes effect the next time a list is
 * fetched. The two 16-pixel lists keep each tool at the same index, so one index works in either
 * theme.
 */
#region

using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace Autodesk.ProcessPower.DataGrid
{
    public class PnPDataGridImages : UserControl
    {
        #region "Private Data"

        private IContainer
            components;

        private ImageList m_pnpDataGridImageList16;
        private ImageList m_pnpDataGridImageList48;

        private ImageList m_dark_pnpDataGridImageList16;
        private ImageList m_dark_pnpDataGridImageList48;

        #endregion

        public PnPDataGridImages()
        {
            InitializeComponent();
        }

        #region "Public functions"

        public ImageList
            PnIDImageList16
        {
            get
            {
                // Not cached: a caller holding a list from an earlier read keeps that theme's
                // icons.
                if (Utils.IsDarkTheme())
                {
                    return m_dark_pnpDataGridImageList16;
                }

                return m_pnpDataGridImageList16;
            }
        }

        public ImageList
            PnIDImageList48
        {
            get
            {
                if (Utils.IsDarkTheme())
                {
                    return m_dark_pnpDataGridImageList48;
                }

                return m_pnpDataGridImageList48;
            }
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool
            disposing)
        {
            if ((disposing) && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Each ImageList is created with components as its container, so disposing components in
        /// Dispose also disposes the lists.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnPDataGridImages));
            this.m_pnpDataGridImageList16 = new System.Windows.Forms.ImageList(this.components);
            this.m_pnpDataGridImageList48 = new System.Windows.Forms.ImageList(this.components);
            this.m_dark_pnpDataGridImageList16 = new System.Windows.Forms.ImageList(this.components);
            this.m_dark_pnpDataGridImageList48 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // m_pnpDataGridImageList16
            // 
            this.m_pnpDataGridImageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_pnpDataGridImageList16.ImageStream")));
            this.m_pnpDataGridImageList16.TransparentColor = System.Drawing.Color.Transparent;
            this.m_pnpDataGridImageList16.Images.SetKeyName(0, "import.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(1, "accept.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(2, "reject.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(3, "all_accept.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(4, "all_reject.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(5, "export.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(6, "");
            this.m_pnpDataGridImageList16.Images.SetKeyName(7, "");
            this.m_pnpDataGridImageList16.Images.SetKeyName(8, "filterBtn.bmp");
            this.m_pnpDataGridImageList16.Images.SetKeyName(9, "print.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(10, "zoom.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(11, "filter_clear.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(12, "hide_columns.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(13, "ShowSelected.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(14, "");
            this.m_pnpDataGridImageList16.Images.SetKeyName(15, "");
            this.m_pnpDataGridImageList16.Images.SetKeyName(16, "");
            this.m_pnpDataGridImageList16.Images.SetKeyName(17, "");
            this.m_pnpDataGridImageList16.Images.SetKeyName(18, "");
            this.m_pnpDataGridImageList16.Images.SetKeyName(19, "refresh.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(20, "label_new_16x16.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(21, "AssociationNewComponent.bmp");
            this.m_pnpDataGridImageList16.Images.SetKeyName(22, "AssociationRemoveComponent.bmp");
            this.m_pnpDataGridImageList16.Images.SetKeyName(23, "label_edit_16x16.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(24, "label_delete_16x16.ico");
            this.m_pnpDataGridImageList16.Images.SetKeyName(25, "project_data_sync_2.png");
            // 
            // m_pnpDataGridImageList48
            // 
            this.m_pnpDataGridImageList48.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_pnpDataGridImageList48.ImageStream")));
            this.m_pnpDataGridImageList48.TransparentColor = System.Drawing.Color.Transparent;
            this.m_pnpDataGridImageList48.Images.SetKeyName(0, "DWG_file_icon.ico");
            // 
            // m_dark_pnpDataGridImageList16
            // 
            this.m_dark_pnpDataGridImageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_dark_pnpDataGridImageList16.ImageStream")));
            this.m_dark_pnpDataGridImageList16.TransparentColor = System.Drawing.Color.Transparent;
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(0, "dark_import_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(1, "dark_Accept_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(2, "dark_reject_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(3, "dark_accept_all_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(4, "dark_all_reject_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(5, "dark_export_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(6, "");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(7, "");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(8, "dark_filter_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(9, "dark_print_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(10, "dark_Zoom_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(11, "dark_filter_clear_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(12, "dark_hide_columns_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(13, "dark_ShowSelected_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(14, "dark_First.bmp");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(15, "dark_Previous.bmp");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(16, "dark_Next.bmp");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(17, "dark_Last.bmp");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(18, "");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(19, "dark_refresh_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(20, "label_new_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(21, "AssociationNewComponent.bmp");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(22, "AssociationRemoveComponent.bmp");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(23, "label_edit_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(24, "label_delete_16x16.ico");
            this.m_dark_pnpDataGridImageList16.Images.SetKeyName(25, "dark_project_data_sync_16x16.ico");
            // 
            // m_dark_pnpDataGridImageList48
            // 
            this.m_dark_pnpDataGridImageList48.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_dark_pnpDataGridImageList48.ImageStream")));
            this.m_dark_pnpDataGridImageList48.TransparentColor = System.Drawing.Color.Transparent;
            this.m_dark_pnpDataGridImageList48.Images.SetKeyName(0, "dark_DWG_file_icon_32x32.ico");
            // 
            // PnPDataGridImages
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PnPDataGridImages";
            this.ResumeLayout(false);

        }
    }
}
