namespace Autodesk.ProcessPower.ProjectManager
{
    public partial class PnPCIPWayPoint
    {
        /// <summary>Categories of the iso annotation and dimension setup pages' way points (074).</summary>
        public const string s_IsoAnnotation = "IsoAnnotation";
        public const string s_IsoDimension = "IsoDimension";

        /// <summary>A value of any type, written in invariant form (074's iso way points pass enum, bool and number values).</summary>
        public void AddAttribute(string state, string attribute, object value)
        {
            AddAttribute(state, attribute, System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
