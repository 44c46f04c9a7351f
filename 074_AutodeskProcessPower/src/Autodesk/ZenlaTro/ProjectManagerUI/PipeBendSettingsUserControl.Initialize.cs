/*
 * Loads the pipe bend settings page. It reads the piping part's joints configuration file, or
 * starts a default one, and sets the weld/pipe radio pair from it. It then binds the per-size bend
 * values to the grid and the radius factors to the combo. Finally it sets the two checkboxes from
 * the loaded values and runs their handlers, so the dependent controls match.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using Autodesk.ProcessPower.ProjectManager;

using PnPUnits = Autodesk.ProcessPower.PartsRepository.Units;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public partial class PipeBendSettingsUserControl
    {
        /// <summary>
        /// Fills the page from the project: the joints configuration's choice for pipe-to-bend connections (the
        /// part's DefaultConnectorsConfig.xml, which SaveConfiguration writes back), the bend defaults per size, and the
        /// tangent and radius options the values show (equal tangents; one radius factor of the sizes, 2D when none).
        /// </summary>
        public void Initialize()
        {
            // Without a current project, or when its Piping part is not a PipingProject, piping is
            // null; the path then stays null and a new, empty configuration is used.
            PipingProject piping = PlantApplication.CurrentProject == null ? null : PlantApplication.CurrentProject.ProjectParts["Piping"] as PipingProject;
            m_configXmlFullPath = piping == null ? null : Path.Combine(piping.ProjectDirectory ?? string.Empty, JointsConfigXmlFileName);
            m_config = m_configXmlFullPath != null && File.Exists(m_configXmlFullPath) ? P3dConnectorsConfiguration.FromXmlFile(m_configXmlFullPath) : new P3dConnectorsConfiguration();
            // A missing joints configuration counts as no weld, so the page then selects
            // treat-as-pipe.
            bool bWeld = m_config != null && m_config.JointsConfiguration != null && m_config.JointsConfiguration.ConnectPipeToBendWithWeld;
            radioButton_TreatAsFittings.Checked = bWeld;
            radioButton_TreatAsPipe.Checked = !bWeld;

            BendValueItem.PrjUnits = piping != null && piping.ProjectUnitsType == ProjectUnitsType.Imperial ? PnPUnits.ENGLISH : PnPUnits.Metric;
            // The shared BendValueItem flags are reset before the items are built; the checkboxes
            // below are set from the loaded values instead.
            BendValueItem.TangentsAreEqual = false;
            BendValueItem.RadiusBasedOnND = false;
            PipeBendConfig bendConfig = new PipeBendConfig(true);
            m_bendValueItems = new BindingList<BendValueItem>(bendConfig.Values
                .Select(v => new BendValueItem(v.Key, v.Value.Radius, v.Value.L1, v.Value.L2)).ToList());
            dataGridView_Defaults.AutoGenerateColumns = false;
            dataGridView_Defaults.DataSource = m_bendValueItems;

            // These fixed factors, 1.5 to 5.0 times the diameter, are the choices the combo
            // offers.
            m_radiusFactorItems = new BindingList<RadiusBasedOnDiameterFactor>(new List<double> { 1.5, 2.0, 3.0, 4.0, 5.0 }
                .Select(f => new RadiusBasedOnDiameterFactor(f)).ToList());
            comboBox_RadiusBasedOnDiameter.DataSource = m_radiusFactorItems;

            double dFactor = -1.0;
            // dFactor is filled only when all sizes share one factor; with no sizes, both
            // checkboxes stay off.
            bool bCommonFactor = m_bendValueItems.Count > 0 && GetCommonRadiusFactor(m_bendValueItems, ref dFactor);
            checkBox_TangentsAreEqual.Checked = m_bendValueItems.Count > 0 && AreTangentsEqual(m_bendValueItems);
            checkBox_RadiusBasedOnDiameter.Checked = bCommonFactor;
            // The handlers are called directly so the dependent controls follow the states just
            // set, even when setting Checked did not change the value and so raised no event.
            checkBox_TangentsAreEqual_CheckedChanged(checkBox_TangentsAreEqual, System.EventArgs.Empty);
            checkBox_RadiusBasedOnDiameter_CheckedChanged(checkBox_RadiusBasedOnDiameter, System.EventArgs.Empty);
        }
    }
}
