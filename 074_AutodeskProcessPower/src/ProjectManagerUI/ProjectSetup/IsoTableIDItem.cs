/*
 * List entry that adds an index name and, when its Tag holds an IsoAnnoScheme, pushes its Enabled
 * state into that scheme as well.
 */
using System.Xml.Serialization;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.ProjectData;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class IsoTableIDItem : IsoListItem
    {
        public string IndexName { get; set; }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // The base setter runs first, so change notification fires even when Tag is not a
                // scheme.
                base.Enabled = value;

                IsoAnnoScheme annoScheme = this.Tag as IsoAnnoScheme;
                if (annoScheme != null)
                {
                    annoScheme.Enabled = value;
                    // EnabledSpecified is set only when disabling; enabling leaves its previous
                    // value.
                    if (!value)
                    {
                        annoScheme.EnabledSpecified = true;
                    }
                }
            }
        }
    }
}
