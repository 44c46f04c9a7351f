using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>
    /// The quick iso's advanced options for one iso style: the user settings the run takes (offsets, split and break
    /// attributes, export) edited in a property grid; OK keeps them.
    /// </summary>
    public class QuickIsoOptions : Form
    {
        /// <summary>The model properties whose change always starts a new iso: the line and its spec.</summary>
        private static readonly string[] s_defaultBreakAttributes = { "LineNumberTag", "Spec" };

        private readonly ContextDependentIsoUserSettings m_settings;
        private readonly ContextDependentIsoUserSettings m_edited = new ContextDependentIsoUserSettings();

        public QuickIsoOptions(ref ContextDependentIsoUserSettings settings, string isoType)
        {
            m_settings = settings;
            m_edited.AssignSetting(settings);
            Text = isoType;
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = m_edited };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            ok.Click += (s, e) => m_settings.AssignSetting(m_edited);
            Controls.Add(grid);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public static List<string> FetchDefaultBreakAttributes()
        {
            return s_defaultBreakAttributes.ToList();
        }
    }
}
