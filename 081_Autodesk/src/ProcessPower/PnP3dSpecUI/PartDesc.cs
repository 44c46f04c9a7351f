#region Namespace Declarations

using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;

using Autodesk.ProcessPower.PartsRepository;
using PNPPartsRepository = Autodesk.ProcessPower.PartsRepository;

using Autodesk.ProcessPower.P3dProjectParts;

using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

#endregion

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    /// <summary>
    /// This class encapsulate a part with its image and description,
    /// this makes it more convenient for displaying parts in the Available Parts List.
    /// </summary>
    public class PartDesc
    {
        /// <summary>
        /// Empty constructor, the Part and Image will be null, the Description will be empty.
        /// </summary>
        public PartDesc()
        {
            m_part = null;
            m_image = null;
            m_description = string.Empty;
        }

        /// <summary>
        /// General constructor, accepts a part and initializes
        /// description and image.
        /// </summary>
        /// <param name="part">part object</param>
        public PartDesc(Part part)
        {
            m_part = part;

            InitImageAndDesc();
        }

        // Accessors

        /// <summary>
        /// Returns the original part object.
        /// </summary>
        public Part Part
        {
            get
            {
                return m_part;
            }
        }

        /// <summary>
        /// Returns the image of the part.
        /// </summary>
        public System.Windows.Media.ImageSource PartImage
        {
            get
            {
                return m_image;
            }
        }

        /// <summary>
        /// Returns the description of the part.
        /// </summary>
        public string PartDescription
        {
            get
            {
                return m_description;
            }
        }

        public string PartSizeDescription
        {
            get
            {
                return m_partSizeDesc;
            }
        }

        // Private Methods

        private void InitImageAndDesc()
        {
            // The preview comes from the content adapter that matches the part's geometry domain,
            // so parts of different domains get their images from different adapters.
            System.Drawing.Bitmap image = Autodesk.ProcessPower.PnP3dContentMgd.PnP3dContentManager.
                getContentManager().findAdapterByContentDomain(m_part.Geometry.Domain).getPreviewImage(m_part);

            // The adapter hands back a GDI bitmap; WPF list bindings need an ImageSource, so it is
            // converted here once and cached for the life of this object.
            m_image = Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.loadBitmap(image);

            string seperator = "   ";
            StringBuilder desc = new StringBuilder();

            // The description is laid out as separator, size, separator, long family description,
            // so the list shows entries such as "   6\"   Gate Valve" with the size in a column of
            // its own.
            desc.Append(seperator);
            desc.Append(GetSize());
            desc.Append(seperator);
            desc.Append(GetLongDesc());

            m_description = desc.ToString();

            // This is computed once at construction; later changes to the part do not refresh it.
            m_partSizeDesc = GetPartSizeLongDesc();
        }

        private string GetSize()
        {
            string size = string.Empty;

            bool bDisplayNativeSize = m_UISeting.DisplayNativeSize;

            // When the part has no Size text of its own, the nominal diameter is formatted in
            // project units; otherwise the stored size string is reformatted with the diameter's
            // own units as the source.
            if (m_part["Size"] == DBNull.Value)
                size = m_part.NominalDiameter.ToDisplayString(null, PlacePartUtils.GetPipingProjectUnits(), bDisplayNativeSize);
            else
                size = PartsRepository.Part.FormatSizeDisplay(
                    (string)m_part["Size"],
                    PlacePartUtils.GetPipingProjectUnits(),
                    bDisplayNativeSize,
                    m_part.NominalDiameter.EUnits);

            return size;
        }

        private string GetLongDesc()
        {
            // A DBNull in this column yields an empty description.
            object longDesc = m_part["PartFamilyLongDesc"];
            return longDesc == DBNull.Value ? string.Empty : (String)longDesc;
        }

        private string GetPartSizeLongDesc()
        {
            return (string)m_part["PartSizeLongDesc"];
        }

        // Static Fields

        /// <summary>
        /// Current UI settings
        /// </summary>
        private static Autodesk.ProcessPower.P3dUI.UISettings m_UISeting =
            new Autodesk.ProcessPower.P3dUI.UISettings();

        // Private Data Members

        private Part m_part;
        private System.Windows.Media.ImageSource m_image;
        private string m_description;
        private string m_partSizeDesc;
    }

    /// <summary>
    /// This class inherits the ObservableCollection class.
    /// The purpose of this encapsulation of part and some methods. 
    /// </summary>
    public class PartDescList :
        ObservableCollection<PartDesc>
    {
        /// <summary>
        /// Constructor, accepts a array of parts, and assign them to its inherited list.
        /// </summary>
        /// <param name="parts">array of parts</param>
        public PartDescList(Part[] parts)
        {
            // One PartDesc is built for each part in array order, and every construction fetches a
            // preview image, so a large array makes this constructor slow.
            foreach(Part p in parts)
            {
                this.Add(new PartDesc(p));
            }
        }
    }
}
