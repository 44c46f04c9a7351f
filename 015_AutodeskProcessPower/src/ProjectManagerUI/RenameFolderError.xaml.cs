/*
 * Dialog that explains why a folder rename cannot go ahead and lists the blocking files. Either
 * constructor first lets ExtraInit choose the local or server wording from bOpen, then fills the
 * file text. The expander toggles the list and trades row height against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for RenameFolderError.xaml
    /// </summary>
    public partial class RenameFolderError : Window
    {
        public RenameFolderError(List<string> files, bool bOpen)
        {
            this.InitializeComponent();
            ExtraInit(bOpen);
            PopulateFilesList(files, bOpen);
        }

        public RenameFolderError(ProjectManager.DocFile[] files, bool bOpen)
        {
            this.InitializeComponent();
            ExtraInit(bOpen);
            PopulateFilesList(files, bOpen);
        }
        /// <summary>
        /// bOpen true selects the local-file wording and false the server wording, for the message,
        /// close hint and expander header.
        /// </summary>
        void ExtraInit(bool bOpen)
        {
            if (bOpen)
            {
                CannotRename_text.Text = LocalResources.IDS_RENAME_FOLDER_LOCAL_CANNOT;
                Close_text.Text        = LocalResources.IDS_RENAME_FOLDER_LOCAL_CLOSE;

                FilesListexp.Header = LocalResources.IDS_RENAME_FOLDER_LOCAL_SHOW;
            }
            else
            {
                CannotRename_text.Text = LocalResources.IDS_RENAME_FOLDER_SERVER_CANNOT;
                Close_text.Text        = LocalResources.IDS_RENAME_FOLDER_SERVER_CLOSE;

                FilesListexp.Header = LocalResources.IDS_RENAME_FOLDER_SERVER_SHOW;
            }
        }

        void PopulateFilesList(ProjectManager.DocFile[] files, bool bOpen)
        {
            // An empty array leaves FilesListText as the markup defines it.
            if (files.Length>0)
            {
                // Keyed by file name, so two entries with the same name make Add throw
                // ArgumentException.
                Dictionary<string, string> temp = new Dictionary<string, string>();
                foreach(var file in files)
                {
                    temp.Add(file.Name, file.CheckedOutBy);
                }

                // Orders the entries by name with the default string comparer before building the
                // text.
                Dictionary<string, string> sorted = temp.OrderBy(o => o.Key).ToDictionary(p => p.Key, p => p.Value);

                FilesListText.Text = string.Empty;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (bOpen)
                {
                    sb.Append(LocalResources.IDS_RENAME_FOLDER_LOCAL_OPEN+ "\r\n");
                }
                else
                {
                    sb.Append(LocalResources.IDS_RENAME_FOLDER_SERVER_CHECKED_OUT + "\r\n");
                }
                foreach(var kvp in sorted)
                {
                    // Case-insensitive match against the signed-in user. A match shows the
                    // localized "you" text, so "A.dwg" becomes "A.dwg(checked out by you)" rather
                    // than showing the user id.
                    if (string.Compare(kvp.Value, Commands.CloudLogIn.UserId, true) == 0)
                    {
                        sb.Append(kvp.Key+  "(" + LocalResources.IDS_CHECKED_OUT_BY + " " + LocalResources.IDS_VAULT_YOU + ") \r\n");
                    }
                    else
                    {
                        sb.Append(kvp.Key + "(" + LocalResources.IDS_CHECKED_OUT_BY + " " + kvp.Value + ") \r\n");
                    }
                }
                FilesListText.Text = sb.ToString();
            }
        }

        void PopulateFilesList(List<string> files, bool bOpen)
        {
            if (files.Count>0)
            {
                // Sorts the caller's list in place, so the caller sees the new order too.
                files.Sort();
                FilesListText.Text = string.Empty;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (bOpen)
                {
                    sb.Append(LocalResources.IDS_RENAME_FOLDER_LOCAL_OPEN+ "\r\n");
                }
                else
                {
                    sb.Append(LocalResources.IDS_RENAME_FOLDER_SERVER_CHECKED_OUT + "\r\n");
                }
                foreach(string s in files)
                {
                    sb.Append(s.ToString()+ "\r\n");
                }
                FilesListText.Text = sb.ToString();
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing reports false, so ShowDialog returns false.
            DialogResult = false;
            Close();
        }

        private void FilesListexp_Collapsed(object sender, RoutedEventArgs e)
        {
            FilesList.Visibility = Visibility.Collapsed;
            // Hiding the list gives the upper row 150 units instead of 100.
            Row1.Height = new GridLength(150);
        }

        private void FilesListexp_Expanded(object sender, RoutedEventArgs e)
        {
            FilesList.Visibility = Visibility.Visible;
            Row1.Height = new GridLength(100);
        }
    }
}
