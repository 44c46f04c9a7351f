/*
 * Shows an AutoCAD open or save file dialog for moving a grid's contents to and from Excel files,
 * and rewrites the file-type list inside that dialog while it is open. The constructor builds one
 * of the two AutoCAD dialogs according to the mode flag. ShowDialog starts a timer before showing
 * the dialog. On a later tick the dialog's window is found by its title, and ChangeDescription is
 * run on each of its child windows. After a successful save, the chosen file's extension is stored
 * in the EXPORTTEXT environment setting.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PnPCommonUiUtils;

using OpenFileDialog = Autodesk.AutoCAD.Windows.OpenFileDialog;
using SaveFileDialog = Autodesk.AutoCAD.Windows.SaveFileDialog;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// Abstract: 一覧をExcelファイルとの入出力を行うファイルダイアログ
    /// </summary>
    public class PnPDatrGridNavDlg : UserControl
    {
        /// <summary>
        /// ダイアログフラグ
        /// </summary>
        public enum NavFileDialogFlags
        {
            /// <summary>
            /// OpenDialog is 0, so SaveDialog is 1.
            /// </summary>
            OpenDialog = 0,
            SaveDialog,
        }

        /// <summary>
        /// Static, so every instance shares one mode, and constructing any instance changes the
        /// mode that ShowDialog, Filename and timer_Tick read on all of them.
        /// </summary>
        private static NavFileDialogFlags mDlgFlag;

        /// <summary>
        /// 保存ファイルダイアログ
        /// </summary>
        private SaveFileDialog  mSaveFileDialog;
        /// <summary>
        /// 読込ファイルダイアログ
        /// </summary>
        private OpenFileDialog  mOpenFileDialog;

        /// <summary>
        /// Owns mTimer, so disposing the container in Dispose also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Polls for the open dialog's window; it is enabled in ShowDialog and disabled once that
        /// window is found.
        /// </summary>
        private System.Windows.Forms.Timer mTimer;

        
        #region Win32 API
        /// <summary>
        /// ウィンドウプロシージャを直接操作する。
        /// </summary>
        [DllImport("user32")]
        public static extern int SendMessage(nint hWnd, uint Msg, nint wParam, string lParam);

        /// <summary>
        /// ウィンドウプロシージャを直接操作する。
        /// </summary>
        [DllImport("user32")]
        public static extern int SendMessage(nint hWnd, uint Msg, nint wParam, int lParam);

        /// <summary>
        /// With a null class name, the match is made on the window title alone.
        /// </summary>
        [DllImport("user32")]
        internal static extern nint FindWindow(string className, string text);

        /// <summary>
        /// HWNDで指定したウィンドウ上にある全ての子ウィンドウ（入れ弟子ウィンドウ）
        /// の中のすべてのトップレベルに属する子ウィンドウに列挙し、
        /// 各ウィンドウハンドルに対し、アプリケーションで定義したコールバック関数
        /// CallBack を呼び出す。
        /// </summary>
        [DllImport("user32")]
        public static extern bool EnumChildWindows(nint hwndParent, CallBack callBack, int lParam);

        /// <summary>
        /// Used with GWL_STYLE to read a child window's style bits.
        /// </summary>
        [DllImport("user32")]
        private static extern int GetWindowLong(nint hWnd, int nIndex);
        #endregion


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title">（IN）ダイアログタイトル</param>
        /// <param name="defaultName">（IN）デフォルトファイル名</param>
        /// <param name="extension">（IN）拡張子</param>
        /// <param name="dialogName">（IN）ダイアログ名</param>
        /// <param name="flags">（IN）ダイアログフラグ</param>
        public PnPDatrGridNavDlg( string title, string defaultName,
                        string extension, string dialogName,
                        NavFileDialogFlags flags )
        {
            // Must run first, because it creates mTimer, which ShowDialog enables.
            InitializeComponent();
            // Puts the default name in the user's Documents folder, e.g. "List.xlsx" becomes
            // "<Documents>\List.xlsx".
            defaultName = System.Environment.GetFolderPath( System.Environment.SpecialFolder.MyDocuments ) + "\\" + defaultName;

            mDlgFlag = flags;

            // Only the dialog matching the flag is created; the other field stays null.
            switch ( mDlgFlag )
            {
                case NavFileDialogFlags.OpenDialog:
                    mOpenFileDialog = new OpenFileDialog( title,
                                            defaultName,
                                            extension,
                                            dialogName,
                                            (OpenFileDialog.OpenFileDialogFlags)256 );
                    break;

                case NavFileDialogFlags.SaveDialog:
                    mSaveFileDialog = new SaveFileDialog( title,
                                            defaultName,
                                            extension,
                                            dialogName,
                                            (SaveFileDialog.SaveFileDialogFlags)256 );
                    break;
            }
        }

        /// <summary>
        /// ファイルダイアログを表示する
        /// </summary>
        /// <returns></returns>
        public DialogResult ShowDialog()
        {
            // The timer is enabled before the dialog is shown so that timer_Tick can find the
            // dialog's window by title.
            mTimer.Enabled = true;

            // If the flag matches neither case, no dialog is shown and Cancel is returned.
            DialogResult    result = DialogResult.Cancel;
            StringBuilder   sbExt = new StringBuilder();
            
            switch ( mDlgFlag)
            {
                case NavFileDialogFlags.OpenDialog:
                    result = mOpenFileDialog.ShowDialog();
                    break;

                case NavFileDialogFlags.SaveDialog:
                    result = mSaveFileDialog.ShowDialog();
                    // Path.GetExtension keeps the dot, e.g. "C:\Data\list.xlsx" gives ".xlsx"; an
                    // empty string is appended when the name has no extension.
                    sbExt.Append( System.IO.Path.GetExtension( mSaveFileDialog.Filename ) );

                    // The extension is computed even on cancel, but it is saved only when the user
                    // confirms.
                    if ( DialogResult.OK == result )
                    {
                        CommonUIUtils.acedSetEnv( "EXPORTTEXT", sbExt.ToString() );
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// 表示対象の選択されたフルパス名称
        /// </summary>
        public string Filename
        {
            get
            {
                string filename = string.Empty;

                // Reads from whichever dialog the shared mode selects, so call it after
                // ShowDialog; if the mode matches neither case, it returns an empty string.
                switch ( mDlgFlag)
                {
                    case NavFileDialogFlags.OpenDialog:
                        filename = mOpenFileDialog.Filename;
                        break;

                    case NavFileDialogFlags.SaveDialog:
                        filename = mSaveFileDialog.Filename;
                        break;
                }

                return filename;
            }
        }

        /// <summary>
        /// タイマーイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick( object sender,EventArgs e )
        {
            try
            {
                CallBack callBack = new CallBack( ChangeDescription );
                string   dlgtitle = string.Empty;

                // The window is searched by the resource title for the mode, not by the title
                // passed to the constructor, so the two must be the same string or the search
                // never succeeds.
                switch ( mDlgFlag )
                {
                    case NavFileDialogFlags.OpenDialog:
                        dlgtitle = PnPDataGrid.Properties.Resources.IDS_IMPORT_DlgTitle;
                        break;

                    case NavFileDialogFlags.SaveDialog:
                        dlgtitle = PnPDataGrid.Properties.Resources.IDS_EXPORT_DlgTitle;
                        break;
                }

                IntPtr hwnd = FindWindow( null, dlgtitle );

                // The timer keeps ticking until the window appears; it is then disabled before
                // enumeration, so the list is rewritten at most once per ShowDialog.
                if ( IntPtr.Zero != hwnd )
                {
                    mTimer.Enabled = false;
                    // Calls ChangeDescription for each descendant window of the dialog.
                    EnumChildWindows( hwnd, callBack, 0 );
                }
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// 拡張子 Excelブック(*.xls)を拡張子 Excelブック(*.xlsx)、Excel5.0/95ブック(*.xls)に変更する
        /// </summary>
        /// <param name="hwndChild">メモリ上の子ウィンドウのハンドル</param>
        /// <param name="lParam">アプリケーション定義の DWORD 値</param>
        /// <returns></returns>
        protected static bool ChangeDescription( IntPtr hwndChild, int lParam )
        {
            // Runs once for each child window; because it always returns true, enumeration never
            // stops early.
            if ( IntPtr.Zero != hwndChild )
            {
                try
                {
                    int GWL_STYLE = -16;
                    int CB_DELETESTRING = 324;
                    int CB_ADDSTRING = 323;
                    int CB_SETCURSEL = 334;
                    int CB_GETCURSEL = 327;
                    int CB_ERR = -1;
                    int DespComboxStyle = 1342243331;
                    
                    // A child is treated as the file-type combo box only when its style exactly
                    // equals the fixed style value below; any other window is left untouched.
                    int Style = GetWindowLong( hwndChild, GWL_STYLE );

                    if ( DespComboxStyle == Style )
                    {
                        // The current selection is read before any items are deleted so it can be
                        // restored afterwards; with no selection, the index falls back to 0.
                        int Index = SendMessage( hwndChild, (uint)CB_GETCURSEL, IntPtr.Zero, 0 );
                        SendMessage( hwndChild, (uint)CB_DELETESTRING, IntPtr.Zero, 0 );

                        if ( CB_ERR == Index )
                        {
                            Index = 0;
                        }

                        // With wParam zero, each delete removes the item at index 0, so together
                        // with the earlier delete the first three entries are removed.
                        SendMessage( hwndChild, (uint)CB_DELETESTRING, IntPtr.Zero, 0 );
                        SendMessage( hwndChild, (uint)CB_DELETESTRING, IntPtr.Zero, 0 );
                        // The two Excel filter strings are appended, and the saved index is then
                        // reselected, e.g. an index of 1 selects the second added entry.
                        SendMessage( hwndChild, (uint)CB_ADDSTRING, IntPtr.Zero, PnPDataGrid.Properties.Resources.IDS_EXCEL_FILTER2 );
                        SendMessage( hwndChild, (uint)CB_ADDSTRING, IntPtr.Zero, PnPDataGrid.Properties.Resources.IDS_EXCEL_FILTER3 );
                        SendMessage( hwndChild, (uint)CB_SETCURSEL, (IntPtr)Index, 0 );
                    }
                }
                catch ( Exception )
                {
                }
            }

            // Any exception above is discarded, and true is returned regardless.
            return true;
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップする
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            // Disposing components also disposes the timer it holds.
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates the timer inside components and wires its Tick to timer_Tick; the timer starts
        /// disabled until ShowDialog enables it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mTimer = new System.Windows.Forms.Timer( this.components );
            this.SuspendLayout();
            this.mTimer.Tick += new EventHandler( this.timer_Tick );
            this.Name = "PnPDatrGridNavDlg";
            this.ResumeLayout( false );
        }
    }
}
