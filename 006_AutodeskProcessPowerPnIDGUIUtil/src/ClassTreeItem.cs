/*
 * A node of a class tree. Each item carries a name, a display name, child items, an optional
 * parent, a PnPTable and a list of ClassPropertyItem entries. Image is the only property that
 * raises PropertyChanged, so bound views refresh when SetImage assigns it. SetImage tries image
 * sources in order: a substitution palette entry that matches both the class name and the table's
 * graphical style; then a line image from a resource library or a style preview; and last a blank
 * transparent bitmap. Errors in each source are swallowed so the next source still gets a try.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.DataObjects;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPID;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Drawing;
using Autodesk.ProcessPower.PnP3dUtilities;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class ClassTreeItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gives SetImage a module handle for the resource library passed to Bitmap.FromResource.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when no name is
        /// passed.
        /// </summary>
        protected internal void NotifyPropertyChanged([CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }

        public List<ClassTreeItem> SubClassTreeItems { get; set; } = new List<ClassTreeItem>();
        public PnPTable Table { get; set; }
        public List<ClassPropertyItem> Properties { get; set; } = new List<ClassPropertyItem>();

        public bool IsSelected { get; set; }
        public bool IsExpanded { get; set; }
        public ClassTreeItem Parent { get; set; }
        public object Tag { get; set; }

        private BitmapSource m_image;
        public BitmapSource Image
        {
            get { return m_image; }
            set { m_image = value; NotifyPropertyChanged("Image"); }
        }

        /// <summary>
        /// Reads the table's GraphicalStyleName attribute; yields null when Table is null or the
        /// read throws.
        /// </summary>
        public string StyleName
        {
            get 
            {
                string styleName = null;
                try
                {
                    styleName = Table?.GetTableAttributeValue("GraphicalStyleName");
                }
                catch
                { }
                return styleName;
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Get Image
        /// </summary>
        /// <param name="standard"></param>
        /// <param name="bRest"></param>
        public void SetImage(PnidStandard standard =  PnidStandard.ISA, int nsize =32, bool bRest = true)
        {
            // With bRest false, an image that is already set is kept and no lookup runs.
            if (Image != null && !bRest)
                return;

            if (Table == null) return;
            BitmapSource newimage = null;
            // get substitituion
            try
            {
                SubPaletteItem[] items;
                if (Util.GetSubstitutionPaletteInfo(Name, out items,true))
                {
                    foreach(var item in items)
                    {
                        // A palette item counts only when both its class name and its graphical
                        // style match this item's, ignoring case; a match with no image data ends
                        // the search without an image.
                        if (item != null && String.Compare(Name, item.ClassName, StringComparison.OrdinalIgnoreCase) == 0 && string.Compare(StyleName, item.GraphicalStyleName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if(item.ImageData == null)
                                break;

                            newimage = PnPUtilClass.CreateImageFromData(item.ImageData);
                            break;
                        }
                    }
                }
            }
            catch
            { }

            if(newimage == null)
            {
                try
                {
                    if (Table.IsKindOf("Lines"))
                    {
                        // Only line classes with an empty derived-table list get a line image.
                        // With ?., a null DerivedTables makes the test false, so such a table is
                        // skipped too.
                        if (Table.DerivedTables?.Count == 0)
                        {
                            var name = Util.GetLineImageName(Name, standard);
                            using (System.Drawing.Bitmap bm = System.Drawing.Bitmap.FromResource(LoadLibrary("PnIDUiRes.dll"), name))
                            {
                                bm.MakeTransparent();
                                newimage = PnPUtilClass.CreateImage(bm);
                            }
                        }
                    }
                    else
                    {
                        newimage = PnPUtilClass.CreatePreviewImage(this.StyleName, nsize);
                    }
                }
                catch
                { }
            }
            if (newimage == null)
            {
                // The blank 32×32 fallback applies only to tables with an empty derived-table
                // list; for any other table, Image keeps its previous value.
                if (Table.DerivedTables?.Count == 0)
                {
                    Bitmap bm = new Bitmap(32, 32);
                    bm.MakeTransparent();
                    newimage = PnPUtilClass.CreateImage(bm);
                    bm.Dispose();
                    Image = newimage;
                }
            }
            else
            {
                Image = newimage;
            }                
        }
    }
}
