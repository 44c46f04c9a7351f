using System.Resources;
using Autodesk.ProcessPower.ValidationRules;

namespace Autodesk.ProcessPower.Interop
{
    public partial class RuleUtils
    {
        private static readonly ResourceManager s_resources = new ResourceManager("Autodesk.ProcessPower.Interop.InteropResources", typeof(RuleUtils).Assembly);

        /// <summary>The rules' resource string of that index.</summary>
        public static string ResourceString(ResourcesIndex index)
        {
            return s_resources.GetString(index.ToString());
        }

        /// <summary>The guid of the rule group the interop module registers its P&amp;ID/3D rules in.</summary>
        public static string ConstRuleGroupGuid()
        {
            return "PnP3dInterop.Group.Guid";
        }
    }
}
