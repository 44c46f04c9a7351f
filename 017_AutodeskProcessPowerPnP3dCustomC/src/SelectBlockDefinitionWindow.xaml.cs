/*
 * Dialog that lists the blocks of one DWG file whose port count equals a requested number, each
 * with a preview bitmap loaded from the DWG's folder. The first match is preselected, and
 * selection changes update the preview and the name label. On OK the chosen block's definition is
 * read from a side database to fill BlockPorts before the dialog closes with true. BlockInfo
 * returns the path, name and image of the current selection. F1 and the help button open the same
 * help topic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Drawing;
using System.IO;


namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Interaction logic for SelectBlockDefinitionWindow.xaml
    /// </summary>
    public partial class SelectBlockDefinitionWindow : Window
    {
        private string dwgFile;
        private int portNubmer;
        /// <summary>
        /// Null until OK is pressed; it stays null if no block is selected, the DWG cannot be read
        /// or the block record is null.
        /// </summary>
        private Autodesk.ProcessPower.PnP3dObjects.PortCollection m_selectedBockPorts;
       

        public SelectBlockDefinitionWindow(string dwgFile,int portNumber)
        {
            InitializeComponent();
            this.dwgFile = dwgFile;
            this.portNubmer = portNumber;
            // Must run after the fields above are set, since the list is filled from dwgFile and
            // portNubmer.
            ExternalInitialize();
        }

        private void ExternalInitialize()
        {
            blockListBox.Items.Clear();
           

            BlockInfoCollection blockInfos = HelperUtils.GetBlockInfoCollection(this.dwgFile);
           
            // A null collection leaves the list empty and returns early.
            if (blockInfos == null)
            {
                return;
            }

            for(int i = 0;i<blockInfos.Count;i++)
            {
                BlockDescription blockDesc = blockInfos[i];
                 // Only exact port-count matches are listed; e.g. with portNumber 2, a block with
                 // 3 ports is skipped.
                 if(blockDesc.portCnt == this.portNubmer)
                 {
                    string blockName = blockDesc.name;

                    // Images are looked up by imageName in the same folder as the DWG file.
                    ImageSource blkImageSource = HelperUtils.loadBitmap(GetBlockBitmap(System.IO.Path.GetDirectoryName(this.dwgFile), blockDesc.imageName));


                    BlockListItem item = new BlockListItem(blockName, blkImageSource);
                    item.PortNumber = blockDesc.portCnt;

                    blockListBox.Items.Add(item);
                 }
            }

            // With no matching block OK is disabled, so the dialog cannot be confirmed with an
            // empty list.
            if (blockListBox.Items.Count > 0)
                blockListBox.SelectedIndex = 0;
            else
                OKButton.IsEnabled = false;
             

        }


        /// <summary>
        /// Returns null when no file exists at the combined path.
        /// </summary>
        private System.Drawing.Bitmap GetBlockBitmap(string dwgPath, string imgName)
        {
            string bmpPath = System.IO.Path.Combine(dwgPath, imgName);
            System.Drawing.Bitmap bmap = null;
            if (System.IO.File.Exists(bmpPath))
            {
                bmap = new Bitmap(bmpPath);
            }
            return bmap;
        }

        private void ReadDWG()
        {          
        }

        private void TestPort()
        {
           
                // Cleared first so a failed read or an empty selection leaves BlockPorts null
                // rather than holding a previous result.
                m_selectedBockPorts = null;
               BlockListItem item = blockListBox.SelectedItem as BlockListItem;
               if (item == null)
               {
                   return;
               }


               Autodesk.AutoCAD.DatabaseServices.Database xDb = null;

               try
               {
                   // A database with no default drawing and no document, used only to read the
                   // file; a read failure returns with BlockPorts still null.
                   xDb = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
                   xDb.ReadDwgFile(dwgFile, Autodesk.AutoCAD.DatabaseServices.FileOpenMode.OpenForReadAndReadShare, true, null);
               }
               catch (Autodesk.AutoCAD.Runtime.Exception)
               {
                   return;
               }


               using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = xDb.TransactionManager.StartTransaction())
               {
                   Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(xDb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                   // The block table indexer finds the record by the selected item's name.
                   Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[item.Name], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                   if (btr != null)
                   {
                       Autodesk.ProcessPower.PnP3dObjects.Db3dXData dxd = new Autodesk.ProcessPower.PnP3dObjects.Db3dXData(btr.ObjectId);
                       // Ports are read from the block table record's own extended data.
                       m_selectedBockPorts = dxd.GetBlockStaticPorts();
                       dxd.Dispose();
                       btr.Dispose();
                   }

                   bt.Dispose();
                   tr.Commit();
               }

               // Disposed only after the transaction has been committed and closed.
               xDb.Dispose();
           
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Ports are read before DialogResult is set, because setting DialogResult on a dialog
            // shown with ShowDialog closes it.
            TestPort();
            this.DialogResult = true;         
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        public Autodesk.ProcessPower.PnP3dObjects.PortCollection BlockPorts
        {
            get 
            { 
                return m_selectedBockPorts;
            }
        }

        /// <summary>
        /// Built fresh on each read from the current selection; with nothing selected the name is
        /// empty and the image null.
        /// </summary>
        public BlockInfo BlockInfo
        {
            get
            {
                return new BlockInfo()
                {
                    DWGPath = this.dwgFile,
                    BlockName = blockListBox.SelectedItem != null ? ((BlockListItem)blockListBox.SelectedItem).Name : string.Empty,
                    ImageSource = blockListBox.SelectedItem != null ? ((BlockListItem)blockListBox.SelectedItem).ImageSource : null
                };
            }
        }

        public void SelectionChangedEventHandlerFunc(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A null item, such as after the selection is cleared, leaves the previous preview and
            // name showing.
            BlockListItem item = (sender as ListBox).SelectedItem as BlockListItem;
            if (item == null)
            {
                return;
            }
            PreviewImg.Source = item.ImageSource;
            selectedBlockName.Text = item.Name;
           
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelpTopic("SelectBlockDefinitionDialog");  
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {             
                InvokeHelp();
            }
        }
    }

    class BlockListItem
    {
        public BlockListItem(string name, ImageSource imageSource)
        {
            m_blockName = name;
            m_imageSource = imageSource;
        }

        public string Name
        {
            get
            {
                return this.m_blockName;
            }
            set
            {
                this.m_blockName = value;
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                return this.m_imageSource;
            }
            set
            {
                this.m_imageSource = value;
            }
        }

        public int PortNumber
        {
            get
            {
                return m_portNumber;
            }
            set
            {
                m_portNumber = value;
            }
        }

        /// <summary>
        /// Returns the block name, which WPF displays for items shown without a template.
        /// </summary>
        public override string ToString()
        {
            if (m_blockName != null)
                return m_blockName;
            else
                return null;
        }

        private string m_blockName;
        private ImageSource m_imageSource;
        private int m_portNumber;
    }

    /// <summary>
    /// Plain carrier for the chosen DWG path, block name and preview image.
    /// </summary>
    public class BlockInfo
    {
        private string dwgpath;
        private string blockName;

        public string DWGPath
        {
            get
            {
                return dwgpath;
            }
            set
            {
                dwgpath = value;
            }
        }
        public string BlockName
        {
            get
            {
                return blockName;
            }
            set
            {
                blockName = value;
            }
        }
               
        public ImageSource ImageSource { get; set; }
    }
}
