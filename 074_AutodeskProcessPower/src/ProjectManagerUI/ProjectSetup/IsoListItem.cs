/*
 * Named list entry holding a display name, a list of token items, an Enabled flag that raises
 * change notification through the DataSourceItem base, and a free-form Tag; its text form is the
 * display name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.ProcessPower.PnIDProjectPart;
using Autodesk.ProcessPower.PnIDDocuments;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class IsoListItem : DataSourceItem
    {
        private bool m_enabled;
        public string Name { get; set; }
        public virtual string DisplayName { get; set; }
        public List<TokenItem> Tokens { get; set; } = new List<TokenItem>();
        public virtual bool Enabled
        {
            get
            {
                return m_enabled;
            }
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                m_enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }
        public virtual object Tag { get; set; }

        /// <summary>
        /// Returns null when no display name was set.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
