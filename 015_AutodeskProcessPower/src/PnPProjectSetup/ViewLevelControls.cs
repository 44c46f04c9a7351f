using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Acquisition;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Picks a property of a class (object definition) of the P&amp;ID or piping part for a view level: a tree of the
    /// part's classes, each with its properties (node names are the internal names, texts the display names).
    /// </summary>
    public class SelectObjectDefinitionPropertyDlg : SelectCategoryPropertyDlg
    {
        private readonly bool m_b2d;

        public SelectObjectDefinitionPropertyDlg(bool b2d)
            : base(string.Empty)
        {
            m_b2d = b2d;
        }

        protected override string PartName { get { return m_b2d ? "PnId" : "Piping"; } }

        /// <summary>The chosen class and property, set on OK.</summary>
        public PnPObjectProperty ObjectDefinitionProperty
        {
            get { return DialogResult == DialogResult.OK ? new PnPObjectProperty(getSelectedCategory(), getSelectedProperty()) : null; }
        }

        public string ClassDisplayName { get { return SelectedCategoryText; } }
        public string PropertyDisplayName { get { return SelectedPropertyText; } }

        protected override IEnumerable<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>> Categories(Project part)
        {
            PnPDatabase db = part.DataLinksManager?.GetPnPDatabase();
            if (db == null)
                return Enumerable.Empty<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>>();
            return db.Tables.Cast<PnPTable>().Select(table => new KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>(
                new KeyValuePair<string, string>(table.Name, part.GetClassDisplayName(table.Name)),
                table.AllColumns.Cast<PnPColumn>().Select(column => new KeyValuePair<string, string>(column.Name, part.GetColumnDisplayName(table, column.Name))).ToList()));
        }
    }

    /// <summary>The customized project data view page: it holds the view's level controls.</summary>
    public class CustomizedViewUserControl : UserControl
    {
        /// <summary>
        /// A new level whose property pick was cancelled: the level control owning the delete button (sender) is taken
        /// off the page.
        /// </summary>
        public void DelLevelForClickCancel(object sender, EventArgs e)
        {
            Control control = sender as Control;
            while (control != null && !(control is ViewLevelUserCtrl))
                control = control.Parent;
            if (control == null || control.Parent == null)
                return;
            control.Parent.Controls.Remove(control);
            control.Dispose();
        }
    }
}
