namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>A property a caller describes to add to a part type (see PipePartCatalog.AddPartProperty).</summary>
    public partial class PartProperty
    {
        public PartProperty()
        {
        }

        /// <summary>The length of a text property's values.</summary>
        public int Length { get; set; }

        /// <summary>The value a new part takes (its DefaultValue attribute).</summary>
        public string DefaultValue { get; set; }
    }
}
