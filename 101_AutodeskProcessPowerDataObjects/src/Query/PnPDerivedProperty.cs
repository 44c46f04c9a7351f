namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>A result column computed by an aggregate over each group of a query's results.</summary>
    public class PnPDerivedProperty
    {
        public PnPDerivedProperty(string name, PnPAggregateFunction function)
        {
            Name = name;
            Function = function;
        }

        public string Name { get; private set; }
        public PnPAggregateFunction Function { get; private set; }
    }
}
