using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// The fields of a new catalog component: its category and class (from the catalog's schema), end type, short
    /// description, port count, size range (sizes of the nominal diameter map between two sizes) and geometry (a
    /// parametric script, or block based). CreateComponent makes the new part family, one part per size, through
    /// PartFamilyWrapper.CreatPartSize.
    /// </summary>
    public partial class ComponentEditor : UserControl
    {
        private CatalogFileObject m_CatalogFile;

        public ComponentEditor()
        {
            InitializeComponent();
            UnitsCombo.SelectedIndex = 0;
        }

        public void SetCatalog(CatalogFileObject catalogObject)
        {
            m_CatalogFile = catalogObject;
            CategoryCombo.ItemsSource = catalogObject.PartsRepository.GetAvailablePartCategories().Cast<string>().Select(category => new PartCategoryComboBoxItem(category)).ToList();
            ClassCombo.ItemsSource = catalogObject.PartsRepository.GetAvailablePartTypes().Cast<string>().OrderBy(name => name).ToList();
            EndTypeCombo.ItemsSource = PropertiesLists.EndTypeList;
        }

        private void UnitsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string units = UnitsCombo.SelectedIndex == 1 ? NominalDiameter.Metric : NominalDiameter.Imperial;
            var sizes = NominalDiameterMap.DefaultMap.Where(entry => entry.ND.Units == units && entry.ND.Value > 0).ToList();
            FromSizeCombo.ItemsSource = sizes;
            ToSizeCombo.ItemsSource = sizes;
        }

        /// <summary>Creates the component from the fields; the new family's id, or null when a field is missing or creation fails.</summary>
        public string CreateComponent()
        {
            string className = ClassCombo.SelectedItem as string;
            int portCount;
            if (m_CatalogFile == null || className == null || CategoryCombo.SelectedItem == null
                || !(FromSizeCombo.SelectedItem is NominalDiameterMapEntry from) || !(ToSizeCombo.SelectedItem is NominalDiameterMapEntry to)
                || !int.TryParse(PortCountText.Text, out portCount))
            {
                MessageBox.Show("Choose a category, a class, a size range and a number of ports.", Properties.Resources.IDS_CE_REMINDER);
                return null;
            }

            NewPartSizePropertiesCollection props;
            if (ParametricRadio.IsChecked == true)
                props = new Plant3DParametricPropertiesCollection { P3dParametricScript = ScriptText.Text.Trim(), P3dGeometryParamDefinition = string.Empty };
            else
                props = new CustomGeometryPropertiesCollection();
            props[HelperUtils.PartCategory] = ((PartCategoryComboBoxItem)CategoryCombo.SelectedItem).CategoryName;
            props[HelperUtils.PnPClassName] = className;
            props[HelperUtils.EndType] = EndTypeCombo.Text;
            props[HelperUtils.ShortDescription] = ShortDescriptionText.Text;
            props.PortCount = portCount;
            props.SizeRange = new NewPartSizeRange(UnitsCombo.SelectedIndex == 1 ? Units.Metric : Units.Imperial, from.ND, to.ND);

            string familyId = Guid.NewGuid().ToString();
            PartFamilyWrapper wrapper = new PartFamilyWrapper(new PartFamily(m_CatalogFile, className, familyId), true);
            bool created = props is Plant3DParametricPropertiesCollection parametric ? wrapper.CreatPartSize(parametric) : wrapper.CreatPartSize((CustomGeometryPropertiesCollection)props);
            if (!created)
                return null;
            m_CatalogFile.CatalogModified = true;
            return familyId;
        }
    }
}
