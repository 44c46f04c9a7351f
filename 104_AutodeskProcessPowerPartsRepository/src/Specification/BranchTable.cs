namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>A spec's branch table: its branch symbols.</summary>
    public partial class BranchTable
    {
        public BranchSymbols BranchSymbols { get; } = new BranchSymbols();
    }

    /// <summary>A branch symbol of the table, with the spec parts it uses.</summary>
    public partial class BranchSymbol
    {
        public BranchSymbol(string symbol)
        {
            Symbol = symbol;
        }

        public string Symbol { get; private set; }
        public List<BranchPartReference> BranchPartReferences { get; } = new List<BranchPartReference>();
    }

    /// <summary>A spec part a branch symbol uses.</summary>
    public partial class BranchPartReference
    {
        public BranchPartReference(SpecPartReference partReference)
        {
            PartReference = partReference;
        }

        public SpecPartReference PartReference { get; private set; }
    }
}
