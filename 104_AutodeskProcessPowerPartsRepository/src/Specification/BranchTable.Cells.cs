using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>
    /// The table's cells: for a header (run) size and a branch size, the symbols of the branch fittings the spec
    /// offers there (kept with the open spec, like its other sheet settings).
    /// </summary>
    public partial class BranchTable
    {
        private readonly Dictionary<string, BranchTableItem> m_items = new Dictionary<string, BranchTableItem>();

        /// <summary>The cells by header and branch size (this table).</summary>
        public BranchTable Branches
        {
            get { return this; }
        }

        /// <summary>Whether the table changed since AcceptChanges.</summary>
        public bool IsModified { get; private set; }

        private static string Key(NominalDiameter header, NominalDiameter branch)
        {
            return header.ToString() + "|" + branch.ToString();
        }

        public bool Contains(NominalDiameter header, NominalDiameter branch)
        {
            return m_items.ContainsKey(Key(header, branch));
        }

        public BranchTableItem this[NominalDiameter header, NominalDiameter branch]
        {
            get { return m_items.TryGetValue(Key(header, branch), out BranchTableItem item) ? item : null; }
            set
            {
                m_items[Key(header, branch)] = value;
                IsModified = true;
            }
        }

        public IEnumerable<BranchTableItem> Items
        {
            get { return m_items.Values; }
        }

        public void AcceptChanges()
        {
            IsModified = false;
        }
    }

    /// <summary>A cell of the branch table: its header and branch sizes and its symbols.</summary>
    public class BranchTableItem
    {
        public BranchTableItem(NominalDiameter header, NominalDiameter branch)
        {
            Header = header;
            Branch = branch;
        }

        public NominalDiameter Header { get; private set; }
        public NominalDiameter Branch { get; private set; }
        public StringCollection Branches { get; } = new StringCollection();
    }

    /// <summary>The table's branch symbols, also by name (Contains, the indexer and Remove by name).</summary>
    public class BranchSymbols : List<BranchSymbol>
    {
        public bool Contains(string name)
        {
            return this.Any(symbol => symbol.Name == name);
        }

        public BranchSymbol this[string name]
        {
            get { return this.FirstOrDefault(symbol => symbol.Name == name); }
        }

        public void Remove(string name)
        {
            RemoveAll(symbol => symbol.Name == name);
        }
    }

    public partial class BranchSymbol
    {
        /// <summary>A symbol with its description and the spec part family it stands for.</summary>
        public BranchSymbol(string name, string description, BranchPartReference partReference)
            : this(name)
        {
            Description = description;
            BranchPartReferences.Add(partReference);
        }

        /// <summary>The symbol as the legend names it (its Symbol).</summary>
        public string Name
        {
            get { return Symbol; }
        }

        public string Description { get; set; }
    }

    public partial class BranchPartReference
    {
        public string Notes { get; set; }
    }
}
