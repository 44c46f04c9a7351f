namespace Autodesk.ProcessPower.PartsRepository
{
    public partial class PartProperty
    {
        /// <summary>The column attribute AddPartProperty marks a property it adds with.</summary>
        public const string AddedAttribute = "ISADDED";

        /// <summary>Whether a user added the property to its part type (AddPartProperty), rather than the schema having it.</summary>
        public bool IsAdded
        {
            get { return m_table != null && string.Equals(GetAttributeValue(AddedAttribute), "TRUE", StringComparison.OrdinalIgnoreCase); }
        }
    }
}
