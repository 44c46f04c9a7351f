namespace Autodesk.ProcessPower.ExtensionMethods
{
    public static class ObjectExtensions
    {
        /// <summary>The value's text; empty for null (a DBNull reads as empty too, through its ToString).</summary>
        public static string SafeToString(this object value)
        {
            return value == null ? string.Empty : value.ToString();
        }
    }
}
