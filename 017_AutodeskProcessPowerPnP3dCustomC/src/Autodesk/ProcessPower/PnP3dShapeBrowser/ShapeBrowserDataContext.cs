/*
 * View model for the shape browser. It combines port, group and text filters into one
 * DataTable.Select expression over the first table of the script group data set, then turns each
 * matching row into a ShapeDataContext. Each filter setter raises PropertyChanged for Shapes, so
 * bound views read it again and get a newly built array. ShapeDataContext reads metadata, display
 * name and thumbnail lazily through the shared P3D adapter, and the thumbnail format follows the
 * browser's ImageSize. The content manager and adapter are static and shared by all instances.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using Autodesk.ProcessPower.PnP3dContentMgd;
using System.Windows.Media.Imaging;

namespace Autodesk.ProcessPower.PnP3dShapeBrowser
{
    // Data Context for the Shape Browser
    //----------------------------------------------------------------
    public class ShapeBrowserDataContext : DataContext
    {
        /// <summary>
        /// The adapter is looked up only while the static field is still null, so the first
        /// constructed instance sets it for every later one; preGetDescription makes
        /// ScriptGroupDataSet add and fill a Description column.
        /// </summary>
        public ShapeBrowserDataContext(bool preGetDescription = false)
        {
            if (null == m_acpAdapter && null != m_contentManager)
            { m_acpAdapter = m_contentManager.findAdapterByContentDomain("P3D") as PnP3dACPAdapter; }
            // The default size of 200 lies in the GIF band used by ImageSize (100 to 399); a
            // PortFilter of -1 adds no port clause.
            m_imageType = PnP3dContentAdapter.imageType.TYPE_GIF;
            m_imageSize = 200;
            m_selectedShape = null;
            m_groups = null;
            m_portFilter = -1;
            m_bpreGetDescription = preGetDescription;
        }

        //------------------------------------------------------------
        public List<string> Groups
        {
            get
            {
                // Created empty on first read, so callers can add to it directly; such additions
                // only take effect once GroupFilter is blank.
                return null != m_groups ? m_groups : m_groups = new List<string>();
            }
            set
            {
                // Shapes builds its group clause from this list, so the clause built from the old
                // list is dropped and a change here is announced as a change to Shapes.
                m_groups = value;
                m_groupFilter = null;
                NotifyPropertyChanged("Shapes");
            }
        }

        //------------------------------------------------------------
        public int PortFilter
        {
            get
            {
                return m_portFilter;
            }
            set
            {
                if (m_portFilter != value)
                {
                    m_portFilter = value;
                    NotifyPropertyChanged("Shapes");
                }
            }
        }

        //------------------------------------------------------------
        public string GroupFilter
        {
            get
            {
                return m_groupFilter;
            }
            set
            {
                // A non-blank value replaces the clause built from Groups; setting it blank makes
                // Shapes rebuild the clause from Groups.
                if (m_groupFilter != value)
                {
                    m_groupFilter = value;
                    NotifyPropertyChanged("Shapes");
                }
            }
        }

        //------------------------------------------------------------
        public string TextFilter
        {
            get
            {
                return m_textFilter;
            }
            set
            {
                // Inserted into the expression verbatim, so it must use DataTable.Select syntax.
                if (m_textFilter != value)
                {
                    m_textFilter = value;
                    NotifyPropertyChanged("Shapes");
                }
            }
        }

        //------------------------------------------------------------
        public List<System.Collections.Generic.KeyValuePair<string, string>> PresetFilters
        {
            get
            {
                return null != m_presetFilters ? m_presetFilters : m_presetFilters = new List<System.Collections.Generic.KeyValuePair<string, string>>();
            }
            set
            {
                m_presetFilters = value;
            }
        }

        //------------------------------------------------------------
        public ShapeDataContext[] Shapes
        {
            get
            {
                // The clauses are joined with AND; with none, the filter is the empty string,
                // which Select treats as matching all rows.
                List<string> filters = new List<string>();

                // Each listed PortFilter value adds one fixed ScriptName pattern clause; any other
                // value, including the default of -1, adds none.
                switch (m_portFilter)
                {
                    case 1:
                        filters.Add("(ScriptName like 'CMANHOLE*' OR ScriptName like 'CPC*' OR ScriptName like 'CPFB*' OR ScriptName like 'CPI0*')");
                        break;
                    case 21:
                        filters.Add("(ScriptName like 'CCLAMP*' OR ScriptName like 'CCOUPLING*' OR ScriptName like 'CDBOX*' OR ScriptName like 'CDCYLINDER*' OR ScriptName like 'CDUMMY*' OR ScriptName like 'CGLAND*' OR ScriptName like 'CFLO*' OR ScriptName like 'CFLR*' OR ScriptName like 'CPFWO*' OR ScriptName like 'CPFWR*' OR ScriptName like 'CPIB*' OR ScriptName like 'CPJ*' OR ScriptName like 'CPMB*' OR ScriptName like 'CPMG*' OR ScriptName like 'CPMH*' OR ScriptName like 'CPMU*' OR ScriptName like 'CPMW*' OR ScriptName like 'CPNE*' OR ScriptName like 'CPNL*' OR ScriptName like 'CNS*' OR ScriptName like 'CPP*' OR ScriptName like 'CPSI*' OR ScriptName like 'CPSY*' OR ScriptName like 'CPVI*' OR ScriptName like 'CYLSTACK*')");
                        break;
                    case 22:
                        filters.Add("(ScriptName like 'CDBBEND*' OR ScriptName like 'CDCBEND*' OR ScriptName like 'CPB*' OR ScriptName like 'CPMDB*' OR ScriptName like 'CPMDD*' OR ScriptName like 'CPMDU*' OR ScriptName like 'CPNO*' OR ScriptName like 'CPSA*' OR ScriptName like 'CPSR*' OR ScriptName like 'CPVA*' OR ScriptName like 'CPVB*' OR ScriptName like 'CPVR*')");
                        break;
                    case 3:
                        filters.Add("(ScriptName like 'CDBTEE*' OR ScriptName like 'CDCTEE*' OR ScriptName like 'CPBN*' OR ScriptName like 'CPT*' OR ScriptName like 'CPV3*' OR ScriptName like 'CPVC*' OR ScriptName like 'CPVD*' OR ScriptName like 'CPVE*' OR ScriptName like 'CPVL*')");
                        break;
                    case 4:
                        filters.Add("(ScriptName like 'CDBCROSS*' OR ScriptName like 'CDCCROSS*' OR ScriptName like 'CPV4*' OR ScriptName like 'CPVF*' OR ScriptName like 'CPVG*' OR ScriptName like 'CPVH*' OR ScriptName like 'CPVJ*' OR ScriptName like 'CPVK*' OR ScriptName like 'CPXT*' OR ScriptName like 'CPXX*')");
                        break;
                    case 1001:
                        filters.Add("(ScriptName IN ('CSGPRIM', 'CSGB013') OR ScriptName like 'CSGC*' OR ScriptName like 'CSGD*')");
                        break;
                    case 1002:
                        filters.Add("(ScriptName IN ('CSGB011', 'CSGB012') OR ScriptName like 'CSGB00*')");
                        break;
                    case 1003:
                        filters.Add("(ScriptName like 'CSGR*' OR ScriptName like 'CSGE*' OR ScriptName like 'CSGF*')");
                        break;
                    case 1004:
                        filters.Add("(ScriptName like 'CSGH*' OR ScriptName like 'CSGT*')");
                        break;
                    default:
                        break;
                }
                // A clause is built from Groups only while GroupFilter is blank, and it is stored
                // in m_groupFilter. Assigning Groups clears it; changes made inside the same list
                // are not applied until GroupFilter is set blank again. Reading Groups here creates
                // the list, so m_groups is non-null below. Example: ["A","B"] gives
                // "(Group LIKE '*A*' OR Group LIKE '*B*')", and ["A"] gives "(Group LIKE '*A*')".
                if (Groups.Count > 0 && string.IsNullOrWhiteSpace(m_groupFilter))
                {
                    string group = m_groups.Count == 1 ? m_groups[0] : string.Join("*' OR Group LIKE '*", m_groups);
                    m_groupFilter = string.Format("(Group LIKE '*{0}*')", group);
                }
                if (!string.IsNullOrWhiteSpace(m_groupFilter))
                {
                    filters.Add(m_groupFilter);
                }
                if (!string.IsNullOrWhiteSpace(m_textFilter))
                {
                    filters.Add(m_textFilter);
                }

                // Example: PortFilter 1004 with Groups ["A"] gives "(ScriptName like 'CSGH*' OR
                // ScriptName like 'CSGT*') AND (Group LIKE '*A*')".
                string filter = string.Join(" AND ", filters);

                List<ShapeDataContext> shapes = new List<ShapeDataContext>();
                // The first read of ScriptGroupDataSet may load the data set and fill
                // descriptions.
                DataTable dt = ScriptGroupDataSet.Tables[0];
                var hasDescription = dt.Columns.Contains("Description");
                // Matching rows are sorted by Group and then by ScriptName.
                foreach (DataRow r in dt.Select(filter, "Group,ScriptName"))
                {
                    // Every read of Shapes creates new objects, so thumbnails cached on the items
                    // of an earlier read are not reused.
                    var shape = new ShapeDataContext(this, r["ScriptName"].ToString(), r["Group"].ToString());
                    // The stored description takes the place of the lazy ShortTip lookup; a DBNull
                    // cell becomes an empty string, which is not null, so no metadata is fetched
                    // for it.
                    if (hasDescription)
                        shape.DisplayName = r["Description"].ToString();
                    shapes.Add(shape);
                }

                return shapes.ToArray();
            }
        }

        //------------------------------------------------------------
        public ShapeDataContext SelectedShape
        {
            get
            {
                return m_selectedShape;
            }
            set
            {
                if (m_selectedShape != value)
                {
                    m_selectedShape = value;
                    NotifyPropertyChanged("SelectedShape");
                }
            }
        }

        public PnP3dACPAdapter ACPAdapter
        {
            get
            {
                return m_acpAdapter;
            }
        }

        //------------------------------------------------------------
        public int ImageSize
        {
            get
            {
                return m_imageSize;
            }
            set
            {
                if (m_imageSize != value)
                {
                    m_imageSize = value;
                    // Bands: below 48 gives BMP, 48 to 99 PNGT, 100 to 399 GIF, and 400 or more
                    // PNG; for example, 64 gives PNGT. Thumbnails already cached keep the type
                    // they were made with.
                    if (value < 48)
                    {
                        m_imageType = PnP3dContentAdapter.imageType.TYPE_BMP;
                    }
                    else if (value < 100)
                    {
                        m_imageType = PnP3dContentAdapter.imageType.TYPE_PNGT;
                    }
                    else if (value < 400)
                    {
                        m_imageType = PnP3dContentAdapter.imageType.TYPE_GIF;
                    }
                    else
                    {
                        m_imageType = PnP3dContentAdapter.imageType.TYPE_PNG;
                    }
                    NotifyPropertyChanged("ImageSize");
                    NotifyPropertyChanged("ImageType");
                }
            }
        }

        public PnP3dContentAdapter.imageType ImageType
        {
            get
            {
                return m_imageType;
            }
        }

        public System.Data.DataSet ScriptGroupDataSet
        {
            get
            {
                if (null == m_scriptGroupDataSet)
                {
                    // Taken from the adapter's static data set on first access; a data set
                    // assigned through the setter skips the description step.
                    m_scriptGroupDataSet = PnP3dACPAdapter.ScriptGroupDataSet;
                    DataTable dt = ScriptGroupDataSet.Tables[0];
                    // The Description column is added only if it is missing and preGetDescription
                    // was requested; rows without metadata keep DBNull there.
                    if (!dt.Columns.Contains("Description") && m_bpreGetDescription)
                    {
                        dt.Columns.Add("Description", typeof(string));
                        foreach (DataRow r in dt.Rows)
                        {
                            // Makes one metadata call per row, all at once when the data set is
                            // first read.
                            PnP3dACPScript script = m_acpAdapter.getMetaData(r["ScriptName"].ToString());
                            if (null != script)
                            {
                                r["Description"] = script.ShortTip;
                            }
                        }
                    }
                }
                return m_scriptGroupDataSet;
            }
            set
            {
                if (m_scriptGroupDataSet != value)
                {
                    m_scriptGroupDataSet = value;
                    // A new data set changes the rows that Shapes selects from.
                    NotifyPropertyChanged("Shapes");
                }
            }
        }

        /// <summary>
        /// Static initializer, evaluated once for the type before any instance is created.
        /// </summary>
        static PnP3dContentManager m_contentManager = PnP3dContentManager.getContentManager();
        bool m_bpreGetDescription;
        int m_imageSize;
        System.Data.DataSet m_scriptGroupDataSet;

        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> m_presetFilters;
        PnP3dContentAdapter.imageType m_imageType;
        ShapeDataContext m_selectedShape;
        System.Collections.Generic.List<string> m_groups;
        int m_portFilter;
        string m_groupFilter;
        string m_textFilter;
        /// <summary>
        /// Shared by all instances and assigned in the constructor; ShapeDataContext instances copy
        /// it.
        /// </summary>
        static PnP3dACPAdapter m_acpAdapter = null;
    }

    //----------------------------------------------------------------
    public class ShapeDataContext : DataContext
    {
        /// <summary>
        /// Takes the adapter from the browser; the browser also supplies the image type when the
        /// thumbnail is first read.
        /// </summary>
        public ShapeDataContext(ShapeBrowserDataContext browser, string scriptName, string groupName)
        {
            m_browser = browser;
            m_adapter = browser.ACPAdapter;
            m_scriptName = scriptName;
            m_groupName = groupName;
            m_script = null;
            m_thumbnail = null;
            m_displayName = null;
        }
        /// <summary>
        /// With no browser, thumbnails are always requested as GIF.
        /// </summary>
        public ShapeDataContext(PnP3dACPAdapter adapter, string scriptName, string groupName)
        {
            m_browser = null;
            m_adapter = adapter;
            m_scriptName = scriptName;
            m_groupName = groupName;
            m_script = null;
            m_thumbnail = null;
            m_displayName = null;
        }
        //------------------------------------------------------------
        public PnP3dACPAdapter ACPAdapter
        {
            get
            {
                return m_adapter;
            }
        }

        public PnP3dACPScript Script
        {
            get
            {
                // Metadata is fetched once and cached; a null result is fetched again on the next
                // read.
                return null != m_script ? m_script : m_script = m_adapter.getMetaData(m_scriptName);
            }
        }
        //------------------------------------------------------------
        public System.Windows.Media.ImageSource Thumbnail
        {
            get
            {
                if (null == m_thumbnail)
                {
                    // The image type is read from the browser only on first access, so later
                    // ImageSize changes do not affect a cached thumbnail.
                    Bitmap img = m_adapter.getImage(m_scriptName, m_browser != null ? m_browser.ImageType : PnP3dContentAdapter.imageType.TYPE_GIF);
                    if (null != img)
                    {
                        // GetHbitmap creates a GDI bitmap that must be released with DeleteObject;
                        // the finally releases it even when the conversion throws.
                        IntPtr hBitmap = img.GetHbitmap();
                        try
                        {
                            m_thumbnail = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        }
                        finally
                        {
                            DeleteObject(hBitmap);
                        }
                    }
                }
                return m_thumbnail;
            }
        }

        /// <summary>
        /// P/Invoke to the GDI DeleteObject, used to free the handle made by GetHbitmap.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(nint handle);

        public string DisplayName
        {
            get
            {
                if (null == m_displayName)
                {
                    // Falls back to the script's ShortTip; a missing script leaves null, so the
                    // lookup runs again on the next read.
                    m_displayName = Script?.ShortTip;

                }
                return m_displayName;
            }
            set
            {
                // Assigning null makes the getter fall back to the metadata lookup again.
                m_displayName = value;

            }
        }

        //------------------------------------------------------------
        public string ScriptName
        {
            get
            {
                return m_scriptName;
            }
        }

        //------------------------------------------------------------
        public string GroupName
        {
            get
            {
                return m_groupName;
            }
        }

        private ShapeBrowserDataContext m_browser;
        private PnP3dACPAdapter m_adapter;
        private string m_scriptName;
        private System.Windows.Media.ImageSource m_thumbnail;
        private string m_displayName;
        private string m_groupName;

        PnP3dACPScript m_script;
    }
}
