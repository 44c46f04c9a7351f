namespace Autodesk.ProcessPower.PartsRepository
{
    public partial class Port
    {
        /// <summary>The port's name (its PortName); empty when the Port table has no such column.</summary>
        public string Name
        {
            get { return PropertyNames.Contains(Part.PortNameProperty) ? System.Convert.ToString(this[Part.PortNameProperty]) : string.Empty; }
        }
    }
}
