/*
 * Builds a lazily expanded tree of group nodes for a WPF tree. The base GroupBrowserDataContext
 * has no children. RepositoryGroupBrowserDataContext opens the first custom part spec database and
 * turns a table's derived tables into GroupDataContext nodes. Each node asks its browser for its
 * own children, using its name as the table name, and for its localized display name, caching both
 * on first read. Selection is kept on each node (IsSelected) and on the browser (SelectedGroup),
 * and each raises PropertyChanged only when the value actually changes.
 */
using Autodesk.ProcessPower.DataObjects;
using System.Collections.Specialized;
using Autodesk.ProcessPower.PnP3dContentMgd;

namespace Autodesk.ProcessPower.PnP3dShapeBrowser
{
    public class GroupBrowserDataContext : DataContext
    {
        /// <summary>
        /// Maps a raw group name to display text; GetLocalizedName forwards to it, so every node's
        /// DisplayName goes through this delegate.
        /// </summary>
        public delegate string Localizer(string glob);

        public GroupBrowserDataContext(Localizer localizer)
        {
            m_localizer = localizer;
        }

        //------------------------------------------------------------
        public virtual GroupDataContext[] Children
        {
            get
            {
                // The base browser exposes no tree; subclasses supply nodes by overriding Children
                // and GetChildren.
                return null;
            }
        }

        //------------------------------------------------------------
        public virtual GroupDataContext[] GetChildren(string name)
        {
            return null;
        }

        //------------------------------------------------------------
        public GroupDataContext SelectedGroup
        {
            get
            {
                return m_selectedItem;
            }
            set
            {
                // Compares by reference, so assigning the same node again raises no notification.
                if (m_selectedItem != value)
                {
                    m_selectedItem = value;
                    NotifyPropertyChanged("SelectedGroup");
                }
            }
        }

        //------------------------------------------------------------
        public string GetLocalizedName(string s)
        {
            // Calls the stored delegate directly; GroupDataContext.DisplayName caches the result
            // per node.
            return m_localizer(s);
        }

        GroupDataContext m_selectedItem;
        GroupBrowserDataContext.Localizer m_localizer;
    }
    //------------------------------------------------------------
    public class RepositoryGroupBrowserDataContext : GroupBrowserDataContext
    {
        public RepositoryGroupBrowserDataContext(string browseRoot, GroupBrowserDataContext.Localizer localizer)
            : base(localizer)
        {
            // Only the first configured custom part spec path is opened.
            string spec = PnP3dContentConfig.GetInstance().CPackCommon.GetCustomPartSpecPaths()[0];
            // If opening throws, m_db stays null and GetChildren returns null for every name,
            // leaving the tree empty.
            try
            {
                m_db = PnPDatabase.Open(spec);
            }
            catch(System.Exception)
            {
            }
            m_root = browseRoot;
        }

        //------------------------------------------------------------
        public override GroupDataContext[] Children
        {
            get
            {
                // Computed from the browse root on first read and cached; a null result is not
                // cached, so it is queried again on the next read.
                return null != m_children ? m_children : (m_children = GetChildren(m_root));
            }
        }

        //------------------------------------------------------------
        public override GroupDataContext[] GetChildren(string name)
        {
            // The null-conditional operator yields null when there is no database; a missing table
            // name also gives null.
            PnPTable pnpTable = m_db?.Tables[name];
            if (pnpTable == null)
            {
                return null;
            }
            StringCollection derivedTables = pnpTable.DerivedTables;
            // One node per derived table name, in the collection's order; a table with no derived
            // tables gives an empty array rather than null.
            GroupDataContext[] items = new GroupDataContext[derivedTables.Count];
            for (int i = 0; i < derivedTables.Count; i++)
            {
                items[i] = new GroupDataContext(this, derivedTables[i]);
            }
            return items;
        }

        PnPDatabase m_db;
        GroupDataContext[] m_children;
        string m_root;
    }

    //------------------------------------------------------------
    public class GroupDataContext : DataContext
    {
        public GroupDataContext(GroupBrowserDataContext browser, string name)
        {
            m_browser = browser;
            m_name = name;
        }

        //------------------------------------------------------------
        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }
            set
            {
                if (m_isSelected != value)
                {
                    m_isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        //------------------------------------------------------------
        public GroupDataContext[] Children
        {
            get
            {
                // Asks the browser for children named after this node on first read and caches
                // them, so each level is only loaded when it is expanded.
                return null != m_children ? m_children : (m_children = m_browser.GetChildren(m_name));
            }
        }

        //------------------------------------------------------------
        public string Name
        {
            get
            {
                return m_name;
            }
        }

        //------------------------------------------------------------
        public string DisplayName
        {
            get
            {
                // Localized once through the browser and cached; a null localizer result is
                // recomputed on every read.
                return null != m_displayName ? m_displayName : (m_displayName = m_browser.GetLocalizedName(m_name));
            }
        }

        //------------------------------------------------------------
        public override string ToString()
        {
            // Returns the raw name, not the localized DisplayName.
            return m_name;
        }
        bool m_isSelected;
        GroupDataContext[] m_children;
        GroupBrowserDataContext m_browser;
        string m_name;
        string m_displayName;
    }
}
