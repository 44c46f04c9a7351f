/*
 * A WinForms dialog that shows a root folder and every subfolder beneath it as a WPF tree, and
 * lets the user pick one and create, rename or delete folders on disk. Each tree item keeps its
 * full path in Tag, and its header is a horizontal panel of a 16x16 icon followed by a TextBlock
 * holding the folder name. A rename puts a TextBox in the header as a third child; EndEdit takes
 * it out, moves the directory and rewrites the stored paths of the item and all its descendants.
 * Pressing Enter or Escape in that TextBox sets BlockClose, so the OK or Cancel key that ends the
 * edit keeps the dialog open, and EndEdit clears the flag again.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Autodesk.ProcessPower.PnPUtilMgd
{
    using IO = System.IO; 

    public class BrowseSubFolderDialog : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
         
        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap creates, which the garbage collector
        /// does not release.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr handle);
        public string TreeLabel
        {
            get { return m_Label.Text; }
            set { m_Label.Text = value; }
        }
        /// <summary>
        /// The getter returns the full path held in the selected item's Tag, or an empty string
        /// when nothing is selected. The setter walks the whole tree and selects the item whose
        /// path matches the value as text, ignoring case.
        /// </summary>
        public string SelectedPath
        {
            get
            {
                var item = m_TreeView.TreeViewControl.SelectedItem as TreeViewItem;
                if (item != null && item.Tag != null)
                    return item.Tag.ToString();
                else
                    return string.Empty;
            }
            set { SelectItem(m_TreeView.TreeViewControl.Items, value); }
        }
           
        /// <summary>
        /// rootLabel and rootImage may be null; InitTreeView then uses the folder path and the
        /// default folder icon. The context menu is built before the tree is filled because
        /// AddSubFolders attaches it to every item it creates.
        /// </summary>
        public BrowseSubFolderDialog(string rootFolder, string rootLabel, System.Drawing.Bitmap rootImage)
        {
            InitializeComponent();

            m_Label.Text = string.Empty;

            TreeViewContextMenu = CreateContextMenu();
            m_TreeView.TreeViewControl.ContextMenuOpening += TreeViewControl_ContextMenuOpening;

            InitTreeView(rootFolder, rootLabel, rootImage);
            m_TreeView.TreeViewControl.Focus();
            EditingItem = null;
            BlockClose = false;
        }

        private ContextMenu TreeViewContextMenu { get; set; }

        /// <summary>
        /// The root item gets no context menu, so it cannot be renamed or deleted through the menu,
        /// but the New Folder button can still add folders under it while it is selected.
        /// </summary>
        private void InitTreeView(string rootFolder, string rootLabel, System.Drawing.Bitmap rootImage)
        {
            if (rootLabel == null)
            {
                rootLabel = rootFolder;
            }
            if (rootImage == null)
            {
                rootImage = Properties.Resources.Folder_Open;
            }

            TreeViewItem rootItem = CreateTreeViewItem(rootLabel, rootFolder, rootImage);
            rootItem.IsSelected = true;
            m_TreeView.TreeViewControl.Items.Add(rootItem);

            AddSubFolders(rootItem);
        }

        private TreeViewItem CreateTreeViewItem(string header, string tag, System.Drawing.Bitmap bmp)
        {
            TreeViewItem item = new();

            var panel = new StackPanel(); 
            panel.Orientation = System.Windows.Controls.Orientation.Horizontal; 
            var folderImg = new System.Windows.Controls.Image();
            // GetHbitmap creates an unmanaged handle, so the finally block deletes it even if the
            // WPF conversion throws.
            var hBitmap = bmp.GetHbitmap();
            try
            {
                folderImg.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                    hBitmap,
                                    IntPtr.Zero, System.Windows.Int32Rect.Empty,
                                    System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(16, 16));
            }
            finally
            {
                DeleteObject(hBitmap);
            }
            panel.Children.Add(folderImg);
            var folderName = new TextBlock();
            panel.Children.Add(folderName);

            item.Header = panel;
            item.Tag = tag;

            // Children[0] is the icon and Children[1] the name TextBlock; SetItemFolder,
            // GetItemFolder, EditFolder and EndEdit all depend on these positions.
            SetItemFolder(item, header);
            return item;
        }

        /// <summary>
        /// Prefixes a space to set the name apart from the icon, and GetItemFolder strips it again,
        /// so "Pipes" is stored as " Pipes" and read back as "Pipes".
        /// </summary>
        private void SetItemFolder(TreeViewItem item, string folder)
        {
            ((item.Header as StackPanel)!.Children[1] as TextBlock)!.Text = " " + folder;
        }

        private string GetItemFolder(TreeViewItem item)
        {
            var text = ((item.Header as StackPanel)!.Children[1] as TextBlock)!.Text;
            return text.Substring(1);
        }

        /// <summary>
        /// Loads the entire subtree at once, going as deep as the folders go. If enumeration fails,
        /// the catch ends that folder's listing and keeps the children already added. Each
        /// recursive call has its own try, so a failure inside one child does not stop its
        /// siblings.
        /// </summary>
        private void AddSubFolders(TreeViewItem node)
        {
            try
            {
                string parent = node.Tag.ToString();
                foreach (string folder in IO.Directory.EnumerateDirectories(parent))
                {
                    string folderName = IO.Path.GetFileName(folder);

                    TreeViewItem item = CreateTreeViewItem(folderName, folder, Properties.Resources.Folder_Open);
                    item.ContextMenu = TreeViewContextMenu;
                    node.Items.Add(item);
                    AddSubFolders(item);
                }
            }
            catch { }
        }

        /// <summary>
        /// One menu instance is shared by every item; GetTreeViewItem uses its PlacementTarget to
        /// find which item it was opened on.
        /// </summary>
        private ContextMenu CreateContextMenu()
        {
            ContextMenu contextMenu = new();

            var menuItem = new MenuItem();
            menuItem.Header = Properties.Resources.IDS_NEW_FOLDER_MNU;
            menuItem.Click += NewFolderMnu_Click;
            contextMenu.Items.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Header = Properties.Resources.IDS_DELETE_FOLDER_MNU;
            menuItem.Click += DeleteFolderMnu_Click;
            contextMenu.Items.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Header = Properties.Resources.IDS_RENAME_FOLDER_MNU;
            menuItem.Click += RenameFolderMnu_Click;
            contextMenu.Items.Add(menuItem);

            return contextMenu;
        }

        /// <summary>
        /// Checks every item at every depth: matching items are selected and all their ancestors
        /// expanded, and every other item is deselected.
        /// </summary>
        private void SelectItem(ItemCollection nodes, string tag)
        {
            foreach (TreeViewItem item in nodes)
            {
                if (String.Compare(item.Tag.ToString(), tag, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    item.IsSelected = true;
                    for (var parent = item.Parent as TreeViewItem; parent != null; parent = parent.Parent as TreeViewItem)
                    {
                        parent.IsExpanded = true;
                    }
                }
                else
                {
                    item.IsSelected = false;
                }

                SelectItem(item.Items, tag);
            }
        }

        private void m_OKButton_Click(object sender, EventArgs e)
        {
            // When an Enter key press has just ended an edit, the dialog stays open. Moving focus
            // to the tree makes the TextBox lose focus, which runs EndEdit to apply the rename and
            // clear BlockClose.
            if (BlockClose)
            {
                m_TreeView.TreeViewControl.Focus();
                return;
            }
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The Cancel button's DialogResult closes the dialog on its own. Setting it back to None
        /// while an edit is ending keeps the dialog open.
        /// </summary>
        private void m_CancelButton_Click(object sender, EventArgs e)
        {
            if (BlockClose)
            {
                DialogResult = System.Windows.Forms.DialogResult.None;
                m_TreeView.TreeViewControl.Focus();
            }
        }

        private void m_NewFolderButton_Click(object sender, EventArgs e)
        {
            TreeViewItem item = m_TreeView.TreeViewControl.SelectedItem as TreeViewItem;
            if (item != null)
            {
                AddFolder(item);
            }
        }

        private void NewFolderMnu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TreeViewItem item = GetTreeViewItem(e);
            if (item != null)
            {
                AddFolder(item);
            }
        }

        private void RenameFolderMnu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TreeViewItem item = GetTreeViewItem(e);
            if (item != null)
            {
                EditFolder(item);
            }
        }

        /// <summary>
        /// Directory.Delete without the recursive flag fails on a folder that is not empty. The
        /// error message is then shown and the tree is left unchanged.
        /// </summary>
        private void DeleteFolderMnu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TreeViewItem item = GetTreeViewItem(e);
            if (item != null)
            {
                string path = item.Tag.ToString();
                try
                {
                    IO.Directory.Delete(path);
                }
                catch (Exception ex)
                {
                    if (!string.IsNullOrEmpty(ex.Message))
                        System.Windows.Forms.MessageBox.Show(this, ex.Message);
                    return;
                }

                TreeViewItem parent = item.Parent as TreeViewItem;
                if (parent != null)
                {
                    // Selection moves to the parent before removal so that SelectedPath keeps
                    // pointing at a folder that still exists.
                    if (item.IsSelected)
                    {
                        parent.IsSelected = true;
                    }
                    parent.Items.Remove(item);
                }
            }
        }

        private TreeViewItem GetTreeViewItem(System.Windows.RoutedEventArgs e)
        {
            TreeViewItem item = null;
            MenuItem menuItem = e.Source as MenuItem;
            if (menuItem != null)
            {
                ContextMenu menu = menuItem.Parent as ContextMenu;
                if (menu != null)
                {
                    item = menu.PlacementTarget as TreeViewItem;
                }
            }
            return item;
        }

        /// <summary>
        /// Creates the directory under a name not yet in use, adds its item, expands the parent so
        /// the item can be seen, and opens it for renaming right away. If the directory cannot be
        /// created, the error is shown and nothing is added.
        /// </summary>
        private void AddFolder(TreeViewItem node)
        {
            string parent = node.Tag.ToString();
            string folderName = DefaultFolderName(parent);
            string path = IO.Path.Combine(parent, folderName);
            try
            {
                IO.Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                    System.Windows.Forms.MessageBox.Show(this, ex.Message);
                return;
            }
            TreeViewItem item = CreateTreeViewItem(folderName, path, Properties.Resources.Folder_Open);
            item.ContextMenu = TreeViewContextMenu;
            node.Items.Add(item);
            node.IsExpanded = true;

            EditFolder(item);
        }

        /// <summary>
        /// Selects the node, blanks its label and appends a TextBox holding the current name.
        /// EditingItem records the node so EndEdit knows which item to finish.
        /// </summary>
        private void EditFolder(TreeViewItem node)
        {
            var selectedItem = m_TreeView.TreeViewControl.SelectedItem as TreeViewItem;
            if (selectedItem != null)
            {
                selectedItem.IsSelected = false;
            }
            node.IsSelected = true;

            string folder = GetItemFolder(node);
            SetItemFolder(node, string.Empty);

            var text = new TextBox();
            text.Text = folder;
            text.IsReadOnly = false;
            text.SelectAll();

            ((node.Header as StackPanel)!.Children as System.Collections.IList)!.Add(text);

            // Focus is requested later, at Input priority, so that it happens after the current
            // click or menu handling is done.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Input,
                new System.Threading.ThreadStart(() => { text.Focus(); }));

            EditingItem = node;
            text.LostFocus += textLostFocus;
            text.KeyDown += textKeyDown;
        }

        /// <summary>
        /// With the resource name N, tries N, then N(2), N(3) and so on, and returns the first one
        /// that does not exist as a directory under the path.
        /// </summary>
        private string DefaultFolderName(string path)
        {
            string defaultName = Properties.Resources.IDS_New_Folder;
            int index = 1;
            while (true)
            {
                var name = (index != 1) ? $"{defaultName}({index})" : defaultName;
                if (!IO.Directory.Exists(IO.Path.Combine(path, name)))
                {
                    return name;
                }
                ++index;
            }
        }

        private TreeViewItem EditingItem { get; set; }
        private bool BlockClose { get; set; }

        /// <summary>
        /// Opening the context menu during an edit applies the pending rename first, so the menu
        /// acts on the renamed item.
        /// </summary>
        private void TreeViewControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (EditingItem != null)
            {
                EndEdit();
            }
        }

        private void textLostFocus(object sender, EventArgs e)
        {
            EndEdit();
        }

        private void EndEdit()
        {
            // The state is cleared before any work, so a second call made while the TextBox is
            // being removed finds no item and returns.
            var item = EditingItem;
            EditingItem = null;
            BlockClose = false;

            if (item == null)
                return;
            var panel = item.Header as StackPanel;
            // Fewer than three header children means no TextBox is present, and there is nothing
            // to finish.
            if (!(panel!.Children.Count >= 3))
                return;
            var textBox = (panel.Children as System.Collections.IList)![2] as TextBox;
            ((panel.Children as System.Collections.IList)!).RemoveAt(2);
            if (textBox == null)
                return;

            textBox.LostFocus -= textLostFocus;
            textBox.KeyDown -= textKeyDown;

            TreeViewItem parent = item.Parent as TreeViewItem;
            if (parent == null)
                return;

            string oldPath = item.Tag.ToString();
            string parentPath = parent.Tag.ToString();
            string folder = textBox.Text;
            string newPath = IO.Path.Combine(parentPath, folder);
            // When the new path differs from the old one, ignoring case, the folder is moved on
            // disk and the item's Tag and all its descendants' Tags are updated.
            if (String.Compare(oldPath, newPath, StringComparison.OrdinalIgnoreCase) != 0)
            {
                try
                {
                    IO.Directory.Move(oldPath, newPath);
                    SetItemPath(item, newPath);
                }
                catch (Exception ex)
                {
                    // On failure the label goes back to the old folder name, so the tree still
                    // matches the disk.
                    folder = IO.Path.GetFileName(oldPath);
                    if (!string.IsNullOrEmpty(ex.Message))
                        System.Windows.Forms.MessageBox.Show(this, ex.Message);
                }
            }
            
            SetItemFolder(item, folder);
        }

        /// <summary>
        /// Rebuilds each child's path from its displayed name under the new parent path; renaming
        /// C:\A to C:\B turns a child "X" from C:\A\X into C:\B\X.
        /// </summary>
        private void SetItemPath(TreeViewItem item, string path)
        {
            item.Tag = path;

            foreach (TreeViewItem child in item.Items)
            {
                string childPath = IO.Path.Combine(path, GetItemFolder(child));
                SetItemPath(child, childPath);
            }
        }

        /// <summary>
        /// Only sets the flag. Escape does not discard the typed name: like Enter, the edit is
        /// applied when focus leaves the TextBox.
        /// </summary>
        private void textKeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Escape)
            {
                BlockClose = true;
            }
        }

        #region Windows Form generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private System.Windows.Forms.Label m_Label;
        private System.Windows.Forms.Button m_NewFolderButton;
        private System.Windows.Forms.Button m_OKButton;
        private System.Windows.Forms.Button m_CancelButton;
        /// <summary>
        /// Hosts the WPF tree view inside the WinForms panel.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost m_ElementHost;
        private WPFTreeView m_TreeView;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowseSubFolderDialog));
            this.m_Label = new System.Windows.Forms.Label();
            this.m_NewFolderButton = new System.Windows.Forms.Button();
            this.m_OKButton = new System.Windows.Forms.Button();
            this.m_CancelButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_ElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.m_TreeView = new WPFTreeView();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Label
            // 
            resources.ApplyResources(this.m_Label, "m_Label");
            this.m_Label.Name = "m_Label";
            // 
            // m_NewFolderButton
            // 
            resources.ApplyResources(this.m_NewFolderButton, "m_NewFolderButton");
            this.m_NewFolderButton.Name = "m_NewFolderButton";
            this.m_NewFolderButton.UseVisualStyleBackColor = true;
            this.m_NewFolderButton.Click += new System.EventHandler(this.m_NewFolderButton_Click);
            // 
            // m_OKButton
            // 
            resources.ApplyResources(this.m_OKButton, "m_OKButton");
            this.m_OKButton.Name = "m_OKButton";
            this.m_OKButton.UseVisualStyleBackColor = true;
            this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
            // 
            // m_CancelButton
            // 
            resources.ApplyResources(this.m_CancelButton, "m_CancelButton");
            this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_CancelButton.Name = "m_CancelButton";
            this.m_CancelButton.UseVisualStyleBackColor = true;
            this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.m_ElementHost);
            this.panel1.Name = "panel1";
            // 
            // m_ElementHost
            // 
            resources.ApplyResources(this.m_ElementHost, "m_ElementHost");
            this.m_ElementHost.Name = "m_ElementHost";
            this.m_ElementHost.Child = this.m_TreeView;
            // 
            // BrowseSubFolderDialog
            // 
            this.AcceptButton = this.m_OKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_CancelButton;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.m_CancelButton);
            this.Controls.Add(this.m_OKButton);
            this.Controls.Add(this.m_NewFolderButton);
            this.Controls.Add(this.m_Label);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrowseSubFolderDialog";
            this.ShowIcon = false;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
