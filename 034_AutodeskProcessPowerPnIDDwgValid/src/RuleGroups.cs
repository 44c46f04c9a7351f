using Autodesk.ProcessPower.Validation;
using System;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    #region RuleGroups

    /// <summary>
    /// RuleGroups
    /// </summary>
    /// <remarks>
    /// This class provides the rule groups predefined for this
    /// implementation. All its members are static. The members for
    /// this client validation provider are BaseAutoCADObjects and
    /// PnIDObjects.
    /// </remarks>
    sealed internal class RuleGroups
    {
        #region static members
        /// <summary>
        /// RuleGroup "BaseAutoCADObjects" instance
        /// </summary>
        public static AcPpValidationRuleGroup BaseAutoCADObjects
        {
            // This returns the one static instance every time. Rule guids added to its RuleGuids,
            // as ValidationSingleton does, accumulate on that shared object.
            get { return BaseAutoCADObjectsStatic; }
        }

        /// <summary>
        /// RuleGroup "PnIDObjects" instance
        /// </summary>
        public static AcPpValidationRuleGroup PnIDObjects
        {
            get { return PnIDObjectsStatic; }
        }

        #endregion

        #region private members
        /// <summary>
        /// The Guid is a fixed string rather than a generated one, so it is identical on every
        /// load. Changing it changes the group's identity.
        /// </summary>
        private static readonly AcPpValidationRuleGroup BaseAutoCADObjectsStatic = new AcPpValidationRuleGroup()
        {
            Description = LocalResources.IDS_DESCRIPTION_BASEAUTOCAD,
            Guid = "BaseAutoCADObjects.Guid",
            Name = LocalResources.IDS_TOP_BASEAUTOCAD
        };

        private static readonly AcPpValidationRuleGroup PnIDObjectsStatic = new AcPpValidationRuleGroup()
        {
            Description = LocalResources.IDS_DESCRIPTION_PID,
            Guid = "PnIDObjects.Guid",
            Name = LocalResources.IDS_TOP_PID
        };
        #endregion
    }
    #endregion
}
