/*
 * A list item for piping annotations that copies its enabled state onto the annotation scheme held
 * in Tag, and holds token lists keyed by string plus a list of field names, both starting empty.
 */
using System.Collections.Generic;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class PipingAnnotationItem : IsoListItem
    {
        public const string Line = "Line";
        public const string Component = "Component";
        public override bool Enabled
        {
            get=> base.Enabled;
            set
            {
                base.Enabled = value;
                // If Tag holds no IsoAnnoScheme, only the base state changes.
                if (Tag is IsoAnnoScheme anno)
                {
                    anno.Enabled = value;
                    // Only disabling forces EnabledSpecified to true; enabling leaves that flag as
                    // it was.
                    if (!value)
                    {
                        anno.EnabledSpecified = true;
                    }
                }

            }
        }

        public Dictionary<string, List<TokenItem>> SubTokenDic { get; set; }

        public List<string> ConcretFields { get; set; }

        public PipingAnnotationItem() : base()
        {
            SubTokenDic = new Dictionary<string, List<TokenItem>>();
            ConcretFields = new List<string>();
        }
    }
}
