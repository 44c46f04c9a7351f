/*
 * Shows a window that offers four choices for a given file path: open a different file, show its
 * folder in Windows Explorer, open it read-only, or cancel. Each button handler stores a status in
 * m_ReturnStatus and closes the window. The caller reads ReturnStatus after the window closes.
 */
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using controlLibrary = Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using propertySheetRes = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.ComponentEditorHelperRes;
using Res = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources;
using Resource = Autodesk.ProcessPower.PnPAcExeBrandRes.Resourses;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for OpenReadOnlyFile.xaml
    /// </summary>
    public partial class OpenReadOnlyFile : Window
    {
        /// <summary>
        /// eRetry, eReOpenBrowse and ePickFromAnotherStart are aliases with the same value as
        /// eRepeat, so a caller comparing statuses cannot tell them apart.
        /// </summary>
        public enum OpenReadOnlyFileReturnStatus { eRepeat, eContinue, eBreak, eRetry = eRepeat, eReOpenBrowse = eRepeat, ePickFromAnotherStart = eRepeat };
        string m_FilePath = string.Empty;
        /// <summary>
        /// The default is eBreak, so closing the window without clicking an option, for example
        /// from the title bar, reports eBreak.
        /// </summary>
        OpenReadOnlyFileReturnStatus m_ReturnStatus = OpenReadOnlyFileReturnStatus.eBreak;
        public OpenReadOnlyFileReturnStatus ReturnStatus
        {
            get { return m_ReturnStatus; }
        }
        public OpenReadOnlyFile(string FilePath)
        {
            InitializeComponent();
            ExtraInitializeComponent(FilePath);
        }
        /// <summary>
        /// This must run after InitializeComponent because it writes to the named controls. The
        /// option text shows only the file name, while the folder link shows the directory part of
        /// the path.
        /// </summary>
        private void ExtraInitializeComponent(string FilePath)
        {
            Icon = HelperUtils.loadIcon(Resource.SEAppIco);
            m_FilePath = FilePath;
            ExclamationImage.Source = HelperUtils.loadIcon(Res.Exclamation);
            BulletImage1.Source = HelperUtils.loadIcon(Res.Bullet);
            BulletImage2.Source = HelperUtils.loadIcon(Res.Bullet);
            BulletImage3.Source = HelperUtils.loadIcon(Res.Bullet);
            string FileName = System.IO.Path.GetFileName(FilePath);
            string strReadonly = System.String.Format(Res.IDS_FRMT_READONLY, FileName);
            OpenAsReadOnlyOption.Text = strReadonly;
            string FolderPath = System.IO.Path.GetDirectoryName(m_FilePath);
            OpenInWindowsExplorerOptionContent.Text = FolderPath;
        }
        private void OpenDifferentFileOption_Click(object sender, RoutedEventArgs e)
        {
            m_ReturnStatus = OpenReadOnlyFileReturnStatus.eRepeat;
            Close();
        }
        private void OpenInWindowsExplorerOption_Click(object sender, RoutedEventArgs e)
        {
            string FolderPath = System.IO.Path.GetDirectoryName(m_FilePath);
            // Explorer is started on the folder, and eBreak tells the caller to stop rather than
            // open anything.
            Process.Start("explorer.exe", FolderPath);
            m_ReturnStatus = OpenReadOnlyFileReturnStatus.eBreak;
            Close();
        }
        private void OpenAsReadOnlyOption_Click(object sender, RoutedEventArgs e)
        {
            m_ReturnStatus = OpenReadOnlyFileReturnStatus.eContinue;
            Close();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            m_ReturnStatus = OpenReadOnlyFileReturnStatus.eBreak;
            Close();
        }
        /// <summary>
        /// Hover styling for link-like TextBlocks turns them orange, and any other sender is
        /// ignored.
        /// </summary>
        private void Link_MouseEnter(object sender, RoutedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            if (tb == null)
                return;
            tb.Foreground = Brushes.Orange;
        }
        private void Link_MouseLeave(object sender, RoutedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            if (tb == null)
                return;
            tb.Foreground = Brushes.Black;
        }
    }
}
