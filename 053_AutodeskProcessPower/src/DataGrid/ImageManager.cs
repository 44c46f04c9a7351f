/*
 * Gives the data grid one shared holder of its icon lists, created once by a static initializer
 * and reached through Instance. ImageList16 and ImageList48 pass through to a PnPDataGridImages
 * control, which picks the light or dark list each time one is read. The readonly integer fields
 * are positions in the 16-pixel lists and are read through Instance.
 */
#region

using System.Windows.Forms;

#endregion

namespace Autodesk.ProcessPower.DataGrid
{
    internal class
        ImageManager
    {
        #region Constructor

        public ImageManager()
        {
            // Building the image control loads all four lists from its resources, so the holder is
            // ready as soon as Instance is first read.
            m_pnpDataGridImages = new PnPDataGridImages();
        }
        #endregion
        #region Public Properties

        public static ImageManager
            Instance
        {
            get { return m_instance; }
        }

        public ImageList
            ImageList16
        {
            get
            {
                if (m_pnpDataGridImages == null)
                {
                    return null;
                }

                return m_pnpDataGridImages.PnIDImageList16;
            }
        }

        public ImageList
            ImageList48
        {
            get
            {
                if (m_pnpDataGridImages == null)
                {
                    return null;
                }

                return m_pnpDataGridImages.PnIDImageList48;
            }
        }
        #endregion

        #region Private Data

        private static ImageManager m_instance = new ImageManager();

        private PnPDataGridImages
            m_pnpDataGridImages;

        #endregion

        /// <summary>
        /// Each value is the index of the matching tool icon in the 16-pixel lists, e.g.
        /// ExportToolImage 5 is export.ico in the light list and dark_export_16x16.ico in the dark
        /// one. ImportToolImage and DrawingDataImage have no initializer and so are 0, which is
        /// import.ico in the 16-pixel list.
        /// </summary>
        public readonly int ImportToolImage;
        public readonly int DrawingDataImage;
        public readonly int AcceptToolImage = 1;
        public readonly int RejectToolImage = 2;
        public readonly int AcceptAllToolImage = 3;
        public readonly int RejectAllToolImage = 4;
        public readonly int ExportToolImage = 5;
        public readonly int InstantZoomToolImage = 6;
        public readonly int AnnotateToolImage = 7;
        public readonly int FilterToolImage = 8;
        public readonly int PrintToolImage = 9;
        public readonly int ZoomToolImage = 10;
        public readonly int ClearFilterToolImage = 11;
        public readonly int HideBlankToolImage = 12;
        public readonly int ShowSelectToolImage = 13;
        public readonly int FirstButtonImage = 14;
        public readonly int PreviousButtonImage = 15;
        public readonly int NextButtonImage = 16;
        public readonly int LastButtonImage = 17;
        public readonly int SaveAllButtonImage = 18;
        public readonly int RefreshButtonImage = 19;
        /// <summary>
        /// Indices 20 to 24 use the same files in both themes; the lists' last entry, 25, has no
        /// field here.
        /// </summary>
        public readonly int AssociationNew = 20;
        public readonly int AssociationAddComponent = 21;
        public readonly int AssociationRemoveComponent = 22;
        public readonly int AssociationModify = 23;
        public readonly int AssociationDelete = 24;
    }
}
