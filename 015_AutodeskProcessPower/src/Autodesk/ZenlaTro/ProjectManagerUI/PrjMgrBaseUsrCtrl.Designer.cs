#region Windows Form Designer generated code

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    using System.Windows.Forms;

    partial class PrjMgrBaseUsrCtrl
    {
        internal virtual void SyncTheme()
        {
            Autodesk.Windows.Palettes.PaletteTheme dsTheme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;

            if (dsTheme == null)
                return;

            this.BackColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(dsTheme.PaletteTabBackgroundColor);
            this.ForeColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(dsTheme.PaletteTextActiveColor);

            m_treeView.UpdateCurrentTheme();

            m_comboPrjFiles.BackColor = this.BackColor;
            m_comboPrjFiles.ForeColor = this.ForeColor;

            m_ButtonCollection.BackColor = this.BackColor;
            m_ButtonCollection.ForeColor = this.ForeColor;

            m_AdditionalInfoUserCtrl.UpdateCurrentTheme();

            UpdateIcons();

            System.Drawing.Color color = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(dsTheme.RibbonTextBoxBackgroundColor);

            System.Drawing.Color foreColor = System.Drawing.ColorTranslator.FromHtml(PrjMgrBaseUsrCtrl.DarkThemeForeColor);

            if (!dsTheme.IsDark)
            {
                foreColor = System.Drawing.ColorTranslator.FromHtml(PrjMgrBaseUsrCtrl.LightThemeForeColor);
            }


            m_TextBoxSearch.BackColor = color;
            m_TextBoxSearch.ForeColor = foreColor;

            m_btnSearch.BackColor = color;
            m_btnSearch.ForeColor = foreColor;

            this.UpdateSearchBoxImage(dsTheme.IsDark);

            m_listBoxSearchResults.BackColor = this.BackColor;
            m_listBoxSearchResults.ForeColor = this.ForeColor;


            LoadImages();
            UpdateImages();
        }


        internal void UpdateSearchBoxImage(bool bDarkTheme)
        {
            var srchBoxType = this.GetSearchBoxStatus();
            if (bDarkTheme)
            {
                if (srchBoxType == PrjMgrBaseUsrCtrl.SearchBoxStatus.Search)
                { 
                    m_btnSearch.BackgroundImage = (System.Drawing.Image)HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_SEARCHBOX_SEARCH_DARK_16");
                }
                else if (srchBoxType == PrjMgrBaseUsrCtrl.SearchBoxStatus.Clear)
                {
                    m_btnSearch.BackgroundImage = (System.Drawing.Image)HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_SEARCHBOX_CLEAR_16");
                }
            }
            else
            {
              
                if (srchBoxType == PrjMgrBaseUsrCtrl.SearchBoxStatus.Search)
                {
                    m_btnSearch.BackgroundImage = (System.Drawing.Image)HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_SEARCHBOX_SEARCH_16");
                }
                else if (srchBoxType == PrjMgrBaseUsrCtrl.SearchBoxStatus.Clear)
                {
                    m_btnSearch.BackgroundImage = (System.Drawing.Image)HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_SEARCHBOX_CLEAR_16");
                }
            }
        }

        internal PrjMgrBaseUsrCtrl.SearchBoxStatus GetSearchBoxStatus()
        {
            return m_searchImageState;
        }

        internal void UpdateImages()
        {
            System.Drawing.Bitmap bitmap;

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_COPYTOPROJECT_16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                copyDrawingToolStripMenuItem.Image = bitmap;
                PnIDCopyDrawingToolStripMenuItem.Image = bitmap;
                PipingCopyDrawingToolStripMenuItem.Image = bitmap;
                m_FolderCopyDrawingToProjectToolStripMenuItem.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_PROJECT_SETUP16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                ProjectNodePropertiesToolStripMenuItem.Image = bitmap;
                projectPropertiesToolStripMenuItem1.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_PROJECT_COMPARE16");
            if (bitmap != null)
            {
                ProjectNodeCompareToolStripMenuItem.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_VAULTCHECKIN16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);

                checkInToolStripMenuItem.Image = bitmap;
                submitToVaultToolStripMenuItem.Image = bitmap;

                ProjectNodeCheckInProjectToolStripMenuItem.Image = bitmap;

                PnIdCheckInAllToolStripMenuItem.Image = bitmap;

                PipingCheckInMenuItem.Image = bitmap;

                MiscCheckInAllToolStripMenuItem.Image = bitmap;

                FolderCheckInAllToolStripMenuItem.Image = bitmap;

                MiscFolderCheckInAllToolStripMenuItem.Image = bitmap;

                SpecCheckInToolStripMenuItem.Image = bitmap;
                SpecFileCheckInToolStripMenuItem.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_VAULTCHECKOUT16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                getCheckOutToolStripMenuItem.Image = bitmap;
                checkOutToolStripMenuItem.Image = bitmap;
                ProjectNodeCheckOutProjectToolStripMenuItem.Image = bitmap;
                PnIdCheckOutPnIDToolStripMenuItem.Image = bitmap;
                PipingCheckOutMenuItem.Image = bitmap;
                MiscCheckOutToolStripMenuItem.Image = bitmap;
                FolderCheckOutToolStripMenuItem.Image = bitmap;
                MiscCheckOutFolderMiscToolStripMenuItem.Image = bitmap;

                SpecCheckOutToolStripMenuItem.Image = bitmap;
                SpecFileCheckOutToolStripMenuItem.Image = bitmap;
            }


            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_VAULTUNDOCHECKOUT16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);

                ProjectNodeUndoCheckOutProjectToolStripMenuItem.Image = bitmap;
                PnIdUndoCheckOutPnIDToolStripMenuItem.Image = bitmap;
                PipingUndoCheckOutMenuItem.Image = bitmap;
                SpecUndoCheckOutToolStripMenuItem.Image = bitmap;

                MiscUndoCheckOutToolStripMenuItem.Image = bitmap;

                FolderUndoCheckOutToolStripMenuItem.Image = bitmap;

                MiscUndoCheckOutFolderMiscToolStripMenuItem.Image = bitmap;
                checkOutUndotoolStripMenuItem.Image = bitmap;

                SpecFileUndoCheckOutToolStripMenuItem.Image = bitmap;
                SpecFileForceUndoCheckOutToolStripMenuItem.Image = bitmap;
                forceUndoCheckOutMenuItem.Image = bitmap;

            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_VAULTOPTIONS16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                optionMenuItem.Image = bitmap;
                ProjectNodeOptions.Image = bitmap;
                PnIdOptionsMenuItem.Image = bitmap;
                PipingOptionsMenuItem.Image = bitmap;
                MiscOptinsToolStripMenuItem.Image = bitmap;
                FolderOptionsMenuItem.Image = bitmap;
                MiscFolderOptionstoolStripMenuItem.Image = bitmap;

                SpecOptionsMenuItem.Image = bitmap;
                SpecFileOptionMenuItem.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DATAGRID16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                ProjectNodeDataManager.Image = bitmap;
                PnIDDataManagerToolStripMenuItem.Image = bitmap;
                PipingDataManagerToolStripMenuItem.Image = bitmap;
                m_FolderDatamanagerMenuItem.Image = bitmap;
                showDataGridToolStripMenuItem1.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_SPEC_VIEWER_16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                m_showInSpecViewerToolStripMenuItem.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_VALIDATE_NEW16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                ProjectNodeValidateProjectToolStripMenuItem.Image = bitmap;
                PnIDValidateToolStripMenuItem.Image = bitmap;
                PipingValidateToolStripMenuItem.Image = bitmap;
                m_FolderValidateToolStripMenuItem.Image = bitmap;
                validateToolStripMenuItem1.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_VALIDATESUMMARY16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                ProjectNodeValidationSummaryToolStripMenuItem.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_VALIDATESETTINGS16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                ProjectNodeValidationSettingsToolStripMenuItem.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_NEW_DRAWING_16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                PipingNewDrawingToolStripMenuItem.Image = bitmap;
                m_FolderNewDrawingToolStripMenuItem.Image = bitmap;
                newDrawingToolStripMenuItem.Image = bitmap;
                PnIDNewDrawingToolStripMenuItem.Image = bitmap;
            }


            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_NEW_FOLDER_16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                newFolderToolStripMenuItem.Image = bitmap;
                PnIDNewFolderToolStripMenuItem.Image = bitmap;
                PipingNewFolderToolStripMenuItem.Image = bitmap;
                MiscNewFolderToolStripMenuItem.Image = bitmap;
                m_FolderNewFolderToolStripMenuItem.Image = bitmap;
                m_MiscNewFolderToolStripMenuItem.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_OPEN_16");
            if (bitmap != null)
            {
                bitmap.MakeTransparent(System.Drawing.Color.Magenta);
                openToolStripMenuItem.Image = bitmap;
            }

            bitmap = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_VAULTATTACHFROMVAULT_16");
            if (bitmap != null)
            {
                XrefToCurDWGtoolStripMenuItem.Image = bitmap;
            }

        }

    }
}

#endregion
