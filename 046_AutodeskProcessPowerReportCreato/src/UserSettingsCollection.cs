using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// The user's window layouts and recent projects, each under its alias. Saving under an alias
    /// replaces what it held; LookupApply applies what an alias holds to a window or list.
    /// </summary>
    public class UserSettingsCollection
    {
        private readonly Dictionary<string, Settings> m_entries = new Dictionary<string, Settings>();

        internal Dictionary<string, Settings> Entries
        {
            get { return m_entries; }
        }

        public void Add(string alias, Settings settings)
        {
            m_entries[alias] = settings;
        }

        /// <summary>Applies the settings kept under the alias to the target, when they are of that kind.</summary>
        public void LookupApply<TSettings, TTarget>(string alias, TTarget target) where TSettings : Settings
        {
            Settings settings;
            if (m_entries.TryGetValue(alias, out settings) && settings is TSettings)
            {
                settings.Apply(target);
            }
        }

        [XmlInclude(typeof(FormSettings)), XmlInclude(typeof(SplitterSettings)), XmlInclude(typeof(ListViewSettings)),
         XmlInclude(typeof(DataGridViewSettings)), XmlInclude(typeof(MostRecentlyUsedProjectsSettings))]
        public abstract class Settings
        {
            public abstract void Apply(object target);
        }

        public class FormSettings : Settings
        {
            public FormSettings() { }

            public FormSettings(Form form)
            {
                WindowState = form.WindowState;
                Bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            }

            public Rectangle Bounds { get; set; }
            public FormWindowState WindowState { get; set; }

            public override void Apply(object target)
            {
                Form form = (Form)target;
                form.StartPosition = FormStartPosition.Manual;
                form.Bounds = Bounds;
                form.WindowState = WindowState == FormWindowState.Minimized ? FormWindowState.Normal : WindowState;
            }
        }

        public class SplitterSettings : Settings
        {
            public SplitterSettings() { }

            public SplitterSettings(SplitContainer splitter)
            {
                SplitterDistance = splitter.SplitterDistance;
            }

            public int SplitterDistance { get; set; }

            public override void Apply(object target)
            {
                ((SplitContainer)target).SplitterDistance = SplitterDistance;
            }
        }

        public class ListViewSettings : Settings
        {
            public ListViewSettings() { }

            public ListViewSettings(ListView listView)
            {
                ColumnWidths = listView.Columns.Cast<ColumnHeader>().Select(c => c.Width).ToArray();
            }

            public int[] ColumnWidths { get; set; }

            public override void Apply(object target)
            {
                ListView listView = (ListView)target;
                for (int i = 0; i < ColumnWidths.Length && i < listView.Columns.Count; i++)
                {
                    listView.Columns[i].Width = ColumnWidths[i];
                }
            }
        }

        public class DataGridViewSettings : Settings
        {
            public DataGridViewSettings() { }

            public DataGridViewSettings(DataGridView dgv)
            {
                ColumnWidths = dgv.Columns.Cast<DataGridViewColumn>().Select(c => c.Width).ToArray();
            }

            public int[] ColumnWidths { get; set; }

            public override void Apply(object target)
            {
                DataGridView dgv = (DataGridView)target;
                for (int i = 0; i < ColumnWidths.Length && i < dgv.Columns.Count; i++)
                {
                    dgv.Columns[i].Width = ColumnWidths[i];
                }
            }
        }

        public class MostRecentlyUsedProjectsSettings : Settings
        {
            public MostRecentlyUsedProjectsSettings() { }

            public MostRecentlyUsedProjectsSettings(StringCollection projects)
            {
                Projects = projects.Cast<string>().ToArray();
            }

            public string[] Projects { get; set; }

            public override void Apply(object target)
            {
                ((StringCollection)target).AddRange(Projects);
            }
        }
    }
}
