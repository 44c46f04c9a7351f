using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// The properties tab of the Edit Parts dialog: the properties of the family's part type, where the user queues
    /// new properties to add and existing ones to remove; Save writes the queue into the file (HelperEditProperties).
    /// </summary>
    public partial class EditProperties : UserControl
    {
        public enum eAddRemove
        {
            eDoNothing,
            eAddProperty,
            eRemoveProperty
        }

        private static readonly Dictionary<string, Type> s_propertyTypes = new Dictionary<string, Type>
        {
            { "Text", typeof(string) }, { "Number", typeof(double) }, { "Integer", typeof(int) }, { "Yes/No", typeof(bool) }
        };

        private readonly PartsRepository.PartsRepository m_repository;
        private readonly PartFamilyWrapper m_partFamilyWrapper;
        private readonly EditPartsDlg m_owner;
        private readonly PropertyManager m_propertyManager = new PropertyManager();

        public EditProperties(SpecFileObject specFile, PartFamilyWrapper pfw, EditPartsDlg owner)
            : this(specFile == null ? null : specFile.PartsRepository, pfw, owner)
        {
        }

        public EditProperties(CatalogFileObject catalogFile, PartFamilyWrapper pfw, EditPartsDlg owner)
            : this(catalogFile == null ? null : catalogFile.PartsRepository, pfw, owner)
        {
        }

        private EditProperties(PartsRepository.PartsRepository repository, PartFamilyWrapper pfw, EditPartsDlg owner)
        {
            InitializeComponent();
            m_repository = repository;
            m_partFamilyWrapper = pfw;
            m_owner = owner;
            foreach (string typeName in s_propertyTypes.Keys)
                cbPropertyType.Items.Add(typeName);
            cbPropertyType.SelectedIndex = 0;
            RefreshList();
        }

        /// <summary>The parts the dialog edits (the family's parts).</summary>
        public PartCollection SelectedParts { get; set; }

        public PropertyManager PropertyManager
        {
            get { return m_propertyManager; }
        }

        private string PartType
        {
            get { return m_partFamilyWrapper.PartFamily.PartType; }
        }

        /// <summary>Empties the entry fields.</summary>
        public void ClearFields()
        {
            tbPropertyName.Text = string.Empty;
            tbDisplayName.Text = string.Empty;
            cbPropertyType.SelectedIndex = 0;
            lbProperties.SelectedIndex = -1;
        }

        /// <summary>
        /// Queues a new property of the part type; false when the name is empty or the part type or the queue has a
        /// property of that name or display name already.
        /// </summary>
        public bool QueueAddProperty(string name, string displayName, Type type)
        {
            if (string.IsNullOrWhiteSpace(name) || m_repository == null)
                return false;
            if (string.IsNullOrWhiteSpace(displayName))
                displayName = name;
            if (m_repository.GetPartPropertyNames(PartType, true).Contains(name)
                || m_propertyManager.ContainsFieldorDisplayName(name, displayName))
                return false;
            PartProperty prop = new PartProperty { Name = name, DisplayName = displayName, Type = type };
            if (type == typeof(string))
                prop.Length = 255;
            m_propertyManager.AddProperty(prop, PartType, displayName, eAddRemove.eAddProperty, false);
            RefreshList();
            return true;
        }

        /// <summary>
        /// Queues an existing property for removal from the table that declares it (a property only queued for adding
        /// is dropped from the queue); false when the part type has no such property.
        /// </summary>
        public bool QueueRemoveProperty(string name)
        {
            if (m_repository == null)
                return false;
            AddedProperty queued = m_propertyManager.UpdatedProperties.Cast<AddedProperty>().FirstOrDefault(p => p.PartProperty.Name == name);
            if (queued != null && !queued.InDB)
            {
                m_propertyManager.UpdatedProperties.Remove(queued);
                RefreshList();
                return true;
            }
            PartProperty prop = m_repository.GetPartProperty(PartType, name, true);
            if (prop == null)
                return false;
            PartsRepository.PartsRepository repository = m_repository;
            string table = m_propertyManager.GetPropertyOwnerTableName(name, PartType, ref repository);
            m_propertyManager.AddProperty(prop, table, prop.DisplayName, eAddRemove.eRemoveProperty, true);
            m_propertyManager.SetPropertyAction(prop, table, eAddRemove.eRemoveProperty);
            RefreshList();
            return true;
        }

        /// <summary>
        /// Writes the queued edits into the file and empties the queue; returns the names of the properties added and
        /// of those removed (both empty when nothing was written).
        /// </summary>
        public (List<string>, List<string>) Save(bool fresh)
        {
            List<AddedProperty> queued = m_propertyManager.UpdatedProperties.Cast<AddedProperty>().ToList();
            List<string> added = new List<string>();
            List<string> removed = new List<string>();
            if (queued.Count > 0 && HelperEditProperties.SaveFileChanges(m_repository, m_propertyManager))
            {
                added = queued.Where(p => p.AddRemove == eAddRemove.eAddProperty).Select(p => p.PartProperty.Name).ToList();
                removed = queued.Where(p => p.AddRemove == eAddRemove.eRemoveProperty && p.InDB).Select(p => p.PartProperty.Name).ToList();
                if (added.Count > 0 || removed.Count > 0)
                    m_partFamilyWrapper.IsModified = true;
            }
            m_propertyManager.Clear();
            if (fresh)
                RefreshList();
            return (added, removed);
        }

        /// <summary>The part type's visible properties with the queued edits marked.</summary>
        private void RefreshList()
        {
            lbProperties.Items.Clear();
            if (m_repository == null)
                return;
            foreach (string name in m_repository.GetPartPropertyNames(PartType, false))
            {
                bool removing = m_propertyManager.UpdatedProperties.Cast<AddedProperty>()
                    .Any(p => p.PartProperty.Name == name && p.AddRemove == eAddRemove.eRemoveProperty);
                lbProperties.Items.Add(new ListBoxItem { Content = removing ? name + " (-)" : name, Tag = name });
            }
            foreach (AddedProperty added in m_propertyManager.UpdatedProperties.Cast<AddedProperty>().Where(p => p.AddRemove == eAddRemove.eAddProperty))
                lbProperties.Items.Add(new ListBoxItem { Content = added.PartProperty.Name + " (+)", Tag = added.PartProperty.Name });
        }

        private void AddProperty_Click(object sender, RoutedEventArgs e)
        {
            Type type = s_propertyTypes[(string)cbPropertyType.SelectedItem ?? "Text"];
            if (QueueAddProperty(tbPropertyName.Text.Trim(), tbDisplayName.Text.Trim(), type))
            {
                ClearFields();
                m_partFamilyWrapper.IsModified = true;
            }
            else
            {
                MessageBox.Show(Window.GetWindow(this) ?? m_owner, Properties.Resources.IDS_EDITPARTS_DUPLICATEPROPERTY);
            }
        }

        private void RemoveProperty_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = lbProperties.SelectedItem as ListBoxItem;
            if (item != null && QueueRemoveProperty((string)item.Tag))
                m_partFamilyWrapper.IsModified = true;
        }
    }
}
