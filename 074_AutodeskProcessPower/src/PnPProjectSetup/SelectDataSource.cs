/*
 * Builds an acquisition definition that ties one class property to a source property. The
 * constructor lists the two fixed sources and every class but the drawings table, then looks up
 * the target's existing definition and preselects its source and property. Changing the source
 * refills the property list. On OK the source name decides which kind of property is built, and
 * the result is kept in AcquisitionDefinition, SourceName and SourcePropertyName for the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Acquisition;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Picks where a class property acquires its value from: a property of the project (its General settings), of
    /// the drawing (the drawings table's columns) or of another class of the part's database. OK makes the
    /// AcquisitionDefinition; a definition the property already has is shown selected.
    /// </summary>
    public class SelectDataSource : Form
    {
        /// <summary>
        /// These names serve both as combo entries and as SourceName values; any other value is a
        /// class name.
        /// </summary>
        public const string ProjectSource = "Project";
        public const string DrawingSource = "Drawing";

        private readonly ComboBox m_comboSource = new ComboBox();
        private readonly ListBox m_listProperties = new ListBox();
        private readonly Button m_btnOK = new Button();
        private readonly Button m_btnCancel = new Button();
        private readonly Project m_project;
        private readonly PnPDatabase m_db;
        /// <summary>
        /// The property whose value is to be acquired; the target of every definition this dialog
        /// makes.
        /// </summary>
        private readonly PnPObjectProperty m_target;

        public SelectDataSource(string className, string propertyName, Project project)
        {
            m_project = project;
            // Without a database only the project and drawing entries exist, and the drawing list
            // stays empty.
            m_db = project?.DataLinksManager?.GetPnPDatabase();
            m_target = new PnPObjectProperty(className, propertyName);
            InitializeComponent();
            m_comboSource.Items.Add(ProjectSource);
            m_comboSource.Items.Add(DrawingSource);
            if (m_db != null)
                foreach (PnPTable table in m_db.Tables)
                    if (!string.Equals(table.Name, Project.DRAWINGSTABLE, StringComparison.OrdinalIgnoreCase))
                        m_comboSource.Items.Add(table.Name);
            PnPAcquisitionDefinition current = project?.GetAcquisitionDefinition(m_target);
            // With no definition yet the dialog starts on the project source.
            SourceName = current == null ? ProjectSource : SourceOf(current.SourceProperty);
            SourcePropertyName = current?.SourceProperty.PropertyName ?? string.Empty;
            // Selecting the source raises SelectedIndexChanged, which fills the list, so the
            // Contains check below sees that source's properties.
            m_comboSource.SelectedItem = SourceName;
            if (m_listProperties.Items.Contains(SourcePropertyName))
                m_listProperties.SelectedItem = SourcePropertyName;
        }

        /// <summary>The definition made on OK.</summary>
        public PnPAcquisitionDefinition AcquisitionDefinition { get; private set; }

        /// <summary>"Project", "Drawing" or the source class.</summary>
        public string SourceName { get; private set; }

        /// <summary>
        /// Empty when the property had no definition and OK was not pressed.
        /// </summary>
        public string SourcePropertyName { get; private set; }

        /// <summary>The property's type column attribute (e.g. PnPPickListType for a pick list property), or null.</summary>
        public string getSourcePropertyType(PnPDatabase database, string className, string propertyName)
        {
            // Null when the database, the class or the attribute is missing.
            return database?.Tables[className]?.GetColumnAttribute(propertyName, "type");
        }

        private static string SourceOf(PnPProperty property)
        {
            if (property is PnPObjectProperty objectProperty)
                return objectProperty.ClassName;
            // Anything neither a class nor a drawing property is treated as a project property.
            return property is PnPDrawingProperty ? DrawingSource : ProjectSource;
        }

        private void FillProperties()
        {
            m_listProperties.Items.Clear();
            string source = m_comboSource.SelectedItem as string;
            if (source == ProjectSource)
            {
                // Project properties are the element children of the General category of the
                // project document; comments and text nodes are skipped.
                XmlElement general = m_project?.DocumentElement?[Project.GENERALCATEGORY];
                if (general != null)
                    foreach (XmlNode node in general.ChildNodes)
                        if (node is XmlElement)
                            m_listProperties.Items.Add(node.Name);
                return;
            }
            // The drawing source reads the drawings table; any other entry names its class.
            PnPTable table = m_db?.Tables[source == DrawingSource ? Project.DRAWINGSTABLE : source];
            if (table == null)
                return;
            foreach (PnPColumn column in table.AllColumns)
                if (!column.IsSystem)
                    m_listProperties.Items.Add(column.Name);
        }

        private void OnOK(object sender, EventArgs e)
        {
            string source = m_comboSource.SelectedItem as string;
            string property = m_listProperties.SelectedItem as string;
            if (source == null || property == null)
            {
                // Keeps the dialog open until both a source and a property are chosen.
                DialogResult = DialogResult.None;
                return;
            }
            // The source entry picks the property kind: project, drawing or class property.
            PnPProperty sourceProperty = source == ProjectSource ? new PnPProjectProperty(property)
                : source == DrawingSource ? (PnPProperty)new PnPDrawingProperty(property)
                : new PnPObjectProperty(source, property);
            SourceName = source;
            SourcePropertyName = property;
            AcquisitionDefinition = new PnPAcquisitionDefinition(sourceProperty, m_target);
        }

        /// <summary>
        /// DropDownList allows only the listed sources to be chosen.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "Select Data Source";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 380);
            m_comboSource.DropDownStyle = ComboBoxStyle.DropDownList;
            m_comboSource.SetBounds(10, 10, 300, 24);
            m_comboSource.SelectedIndexChanged += (s, e) => FillProperties();
            m_listProperties.SetBounds(10, 42, 300, 290);
            m_listProperties.Sorted = true;
            m_btnOK.SetBounds(150, 345, 75, 25);
            m_btnOK.Text = "OK";
            m_btnOK.DialogResult = DialogResult.OK;
            m_btnOK.Click += OnOK;
            m_btnCancel.SetBounds(235, 345, 75, 25);
            m_btnCancel.Text = "Cancel";
            m_btnCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = m_btnOK;
            CancelButton = m_btnCancel;
            Controls.AddRange(new Control[] { m_comboSource, m_listProperties, m_btnOK, m_btnCancel });
        }
    }
}
