/*
 * Shows a dialog explaining why a folder cannot be renamed or deleted, with a list of the files
 * that block it. Each constructor first sets the title and texts from the command name and from
 * whether the files are open locally or checked out on the server. It then fills the list from
 * plain names or from server files. Server files are sorted by name without case, and each is
 * tagged with who has it checked out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
  /// <summary>
  /// Interaction logic for FolderErrorDialog.xaml
  /// </summary>
  public partial class FolderErrorDialog : Window
  {
    /// <summary>
    /// Orders DocFile objects by name, ignoring case; if either item is not a DocFile, the two
    /// count as equal.
    /// </summary>
    private class DocFileComparer : IComparer
    {
      public int Compare(Object x, Object y)
      {
        DocFile xd = x as DocFile;
        if (xd != null)
        {
          DocFile yd = y as DocFile;
          if (yd != null)
          {
            return String.Compare(xd.Name, yd.Name, StringComparison.OrdinalIgnoreCase);
          }
        }
        return 0;
      }
    }

    public FolderErrorDialog(string sCommand, List<string> files, bool bOpen)
    {
      InitializeComponent();
      ExtraInit(sCommand, bOpen);
      PopulateFilesList(files, bOpen);
    }
    public FolderErrorDialog(string sCommand, DocumentServer ds, DocFile[] files, bool bOpen)
    {
      InitializeComponent();
      ExtraInit(sCommand, bOpen);
      PopulateFilesList(ds, files, bOpen);
    }

    /// <summary>
    /// Only the folder rename and delete commands change the texts; any other command keeps the
    /// defaults from the XAML.
    /// </summary>
    private void ExtraInit(string sCommand, bool bOpen)
    {
      if (String.Compare(sCommand, "Vault_FolderRename", StringComparison.OrdinalIgnoreCase) == 0)
      {
        this.Title = LocalResources.IDS_RENAME_FOLDER_DLG_TITLE_CANNOT;
        if (bOpen)
        {
          this.CannotRename_text.Text = LocalResources.IDS_RENAME_FOLDER_LOCAL_CANNOT;
          this.Close_text.Text = LocalResources.IDS_RENAME_FOLDER_LOCAL_CLOSE;
          this.FilesListexp.Header = LocalResources.IDS_RENAME_FOLDER_LOCAL_SHOW;
        }
        else
        {
          this.CannotRename_text.Text = LocalResources.IDS_RENAME_FOLDER_SERVER_CANNOT;
          this.Close_text.Text = LocalResources.IDS_RENAME_FOLDER_SERVER_CLOSE;
          this.FilesListexp.Header = LocalResources.IDS_RENAME_FOLDER_SERVER_SHOW;
        }
      }
      else if (String.Compare(sCommand, "Vault_FolderDelete", StringComparison.OrdinalIgnoreCase) == 0)
      {
        this.Title = LocalResources.IDS_REMOVE_FOLDER_DLG_TITLE_CANNOT;
        if (bOpen)
        {
          this.CannotRename_text.Text = LocalResources.IDS_REMOVE_FOLDER_LOCAL_CANNOT;
          this.Close_text.Text = LocalResources.IDS_REMOVE_FOLDER_LOCAL_CLOSE;
          this.FilesListexp.Header = LocalResources.IDS_REMOVE_FOLDER_LOCAL_SHOW;
        }
        else
        {
          this.CannotRename_text.Text = LocalResources.IDS_REMOVE_FOLDER_SERVER_CANNOT;
          this.Close_text.Text = LocalResources.IDS_REMOVE_FOLDER_SERVER_CLOSE;
          this.FilesListexp.Header = LocalResources.IDS_REMOVE_FOLDER_SERVER_SHOW;
        }
      }
    }

    /// <summary>
    /// An empty array leaves the list text as it is in the XAML. The array passed in is sorted in
    /// place, so the caller's order changes too.
    /// </summary>
    private void PopulateFilesList(DocumentServer ds, DocFile[] files, bool bOpen)
    {
      if (files.Length > 0)
      {
        Array.Sort(files, new DocFileComparer());

        this.FilesListText.Text = string.Empty;
        StringBuilder sb = new StringBuilder();
        // The header line comes from the rename resources for both commands; only bOpen chooses
        // between them.
        if (bOpen)
          sb.Append(LocalResources.IDS_RENAME_FOLDER_LOCAL_OPEN + "\r\n");
        else
          sb.Append(LocalResources.IDS_RENAME_FOLDER_SERVER_CHECKED_OUT + "\r\n");
        foreach (DocFile file in files)
        {
          // A file checked out by the current user shows a localized "you" instead of the stored
          // user name.
          if (ds.CheckedOutByMe(file))
            sb.Append(file.Name + "(" + LocalResources.IDS_CHECKED_OUT_BY + " " + LocalResources.IDS_VAULT_YOU + ") " + "\r\n");
          else
            sb.Append(file.Name + "(" + LocalResources.IDS_CHECKED_OUT_BY + " " + file.CheckedOutBy + ") " + "\r\n");
        }
        this.FilesListText.Text = sb.ToString();
      }
    }
    private void PopulateFilesList(List<string> files, bool bOpen)
    {
      if (files.Count > 0)
      {
        // Sorts the caller's list in place with the default culture-aware string order.
        files.Sort();

        this.FilesListText.Text = string.Empty;
        StringBuilder sb = new StringBuilder();
        if (bOpen)
          sb.Append(LocalResources.IDS_RENAME_FOLDER_LOCAL_OPEN + "\r\n");
        else
          sb.Append(LocalResources.IDS_RENAME_FOLDER_SERVER_CHECKED_OUT + "\r\n");

        foreach (string file in files)
        {
          sb.Append(file.ToString() + "\r\n");
        }
        this.FilesListText.Text = sb.ToString();
      }
    }

    private void CloseBtn_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
      this.Close();
    }

    private void FilesListexp_Collapsed(object sender, RoutedEventArgs e)
    {
      this.FilesList.Visibility = Visibility.Collapsed;
      // With the file list hidden, the upper row grows from 100 to 150 to use the freed space.
      this.Row1.Height = new GridLength(150);
    }

    private void FilesListexp_Expanded(object sender, RoutedEventArgs e)
    {
      this.FilesList.Visibility = Visibility.Visible;
      this.Row1.Height = new GridLength(100);
    }

  }
}
