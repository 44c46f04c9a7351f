using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoUI;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Add anchor/ Exclusion data object for dialog
    /// </summary>
    public class AddAnchorData : AddDialogData
    {
        /// <summary>
        /// Constructor for AddAnchorData
        /// </summary>
        /// <param name="anchorNames"></param>
        public AddAnchorData(List<string> anchorNames) : base(anchorNames)
        {
        }

        /// <summary>
        /// is this for exclusion?
        /// </summary>
        public bool IsForExclusion { get; set; }

        /// <summary>
        /// convert to AnchorInfo object.
        /// </summary>
        /// <returns>new created AnchorInfo object.</returns>
        public AnchorInfo ToAchorInfo()
        {
            // Build picks the tab-specific name, filter and Existing flag, and they are copied
            // over as-is.
            var item = Build();
            return new AnchorInfo
            {
                AnchorName = item.Name,
                FilterName = item.FilterName,
                Filter = item.Filter,
                Existing = item.Existing
            };
        }

        /// <summary>
        /// dialog tree title for customer
        /// when select dimension, the title should be "Select which component will be involved in dimension"
        /// when select Exclusion, the tltle should be "Select which component will not be involved in dimension"
        /// </summary>
        public override string DialogTreeTitle
        {
            get
            {
                // The title always comes from IsForExclusion; a value that is set is stored in the
                // base but never read back here.
                return !IsForExclusion ? Local_Resources.Isometric_Anchors_Component_Prompt_Dimension : Local_Resources.Isometric_Anchors_Component_Prompt_Exclusion;
            }
            set
            {
                base.DialogTreeTitle = value;
            }
        }
    }
}
