using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// A branch symbol of the table with the spec part family it stands for (type and family id), and, when a reducer
    /// is added to it, the reducer's family.
    /// </summary>
    public class BranchSymbolPartTypeFamilyIDRelation
    {
        public BranchSymbolPartTypeFamilyIDRelation(string symbolName, string partType, string partFamilyId)
        {
            SymbolName = symbolName;
            PartType = partType;
            PartFamilyID = partFamilyId;
        }

        public string SymbolName { get; set; }
        public string PartType { get; set; }
        public string PartFamilyID { get; set; }
        public bool IsAddReducer { get; set; }
        public string ReducerPartType { get; set; }
        public string ReducerPartFamilyID { get; set; }
    }

    /// <summary>A cell of the branch table with the text it is given (by a paste, an undo ...).</summary>
    public class SpecifiedBranchCell
    {
        public SpecifiedBranchCell(int rowIndex, int colIndex, string text)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Text = text;
        }

        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
        public string Text { get; private set; }
    }

    /// <summary>The header (run) and branch sizes of a selected cell, as the cell's tag shows them.</summary>
    public class SelectedBranchesDimension
    {
        public SelectedBranchesDimension(string headerDiameter, string branchDiameter)
        {
            HeaderDiameter = headerDiameter;
            BranchDiameter = branchDiameter;
        }

        public string HeaderDiameter { get; private set; }
        public string BranchDiameter { get; private set; }
    }

    /// <summary>The cells selected in the branch table (by row and column).</summary>
    public static class SelectedBranches
    {
        public static Dictionary<ControlIndex, TextBox> SelectedBranchesDic { get; } = new Dictionary<ControlIndex, TextBox>();

        public static void AddSelectedBranch(int rowIndex, int colIndex, TextBox cell, double cellWidth, double cellHeight, double ratio)
        {
            SelectedBranchesDic[new ControlIndex(rowIndex, colIndex)] = cell;
        }

        /// <summary>Unselects the cell and gives it back the background of its state.</summary>
        public static void RemoveSelectedBranch(PipePartSpecification spec, int rowIndex, int colIndex, TextBox cell, bool bNeedShaded)
        {
            SelectedBranchesDic.Remove(new ControlIndex(rowIndex, colIndex));
            if (cell != null)
                cell.Background = BranchTableControls.GetCellBackgroundBrush(cell, !BranchTableHelper.IsBranchSizeUnavailableForCell(rowIndex, colIndex), false, bNeedShaded);
        }

        public static void ClearSelectedBranches(SpecFileObject specFile, bool bNeedShaded)
        {
            foreach (KeyValuePair<ControlIndex, TextBox> selected in SelectedBranchesDic.ToList())
                RemoveSelectedBranch(specFile == null ? null : specFile.PipePartSpecification, selected.Key.RowIndex, selected.Key.ColIndex, selected.Value, bNeedShaded);
        }

        public static bool IsAlreadySelected(int rowIndex, int colIndex)
        {
            return SelectedBranchesDic.ContainsKey(new ControlIndex(rowIndex, colIndex));
        }

        /// <summary>The symbols text of the (first) selected cell; empty without a selection.</summary>
        public static string GetCurrentSelectedText()
        {
            ControlTag tag = SelectedBranchesDic.Values.Select(cell => cell.Tag as ControlTag).FirstOrDefault(t => t != null);
            return tag == null ? string.Empty : tag.Text ?? string.Empty;
        }
    }

    /// <summary>
    /// The branch table's rules: which symbol stands for which spec part family (cached from the spec's branch
    /// symbols), whether a symbol's family has a part for a cell's header and branch sizes, and which cells were found
    /// unavailable. A part fits a cell when its ports include both sizes (a pipe, used as a stub-in, when it has the
    /// branch size); a symbol with an added reducer also fits when its family has the header size on every port and
    /// its reducer family reduces from the header to the branch size.
    /// </summary>
    public static class BranchTableHelper
    {
        private static readonly object s_lock = new object();
        private static Dictionary<string, BranchSymbolPartTypeFamilyIDRelation> s_symbolFamilies;
        private static readonly Dictionary<string, List<Part>> s_partsByFamily = new Dictionary<string, List<Part>>();
        private static readonly Dictionary<ControlIndex, bool> s_unavailableCells = new Dictionary<ControlIndex, bool>();

        /// <summary>The symbols by name, read from the spec's branch table the first time (or again when bReload).</summary>
        public static Dictionary<string, BranchSymbolPartTypeFamilyIDRelation> GetCachedSymbolFamilyDict(PipePartSpecification spec, bool bReload)
        {
            lock (s_lock)
            {
                if (s_symbolFamilies != null && !bReload)
                    return s_symbolFamilies;
                s_symbolFamilies = new Dictionary<string, BranchSymbolPartTypeFamilyIDRelation>();
                if (spec == null)
                    return s_symbolFamilies;
                foreach (BranchSymbol symbol in spec.BranchTable.BranchSymbols)
                {
                    if (symbol.BranchPartReferences.Count == 0)
                        continue;
                    SpecPartReference family = symbol.BranchPartReferences[0].PartReference;
                    BranchSymbolPartTypeFamilyIDRelation relation = new BranchSymbolPartTypeFamilyIDRelation(symbol.Name, family.PartType, family.PartFamilyId);
                    if (symbol.BranchPartReferences.Count > 1)
                    {
                        relation.IsAddReducer = true;
                        relation.ReducerPartType = symbol.BranchPartReferences[1].PartReference.PartType;
                        relation.ReducerPartFamilyID = symbol.BranchPartReferences[1].PartReference.PartFamilyId;
                    }
                    s_symbolFamilies[symbol.Name] = relation;
                }
                return s_symbolFamilies;
            }
        }

        public static void UpdateCachedSymbolFamily(string symbolName, string partType, string partFamilyId, bool isAddReducer)
        {
            UpdateCachedSymbolFamily(symbolName, symbolName, partType, partFamilyId, isAddReducer);
        }

        /// <summary>Sets a symbol's family, under its new name when it was renamed (the old name is dropped).</summary>
        public static void UpdateCachedSymbolFamily(string oldSymbolName, string symbolName, string partType, string partFamilyId, bool isAddReducer)
        {
            lock (s_lock)
            {
                if (s_symbolFamilies == null)
                    s_symbolFamilies = new Dictionary<string, BranchSymbolPartTypeFamilyIDRelation>();
                if (!string.IsNullOrEmpty(oldSymbolName))
                    s_symbolFamilies.Remove(oldSymbolName);
                s_symbolFamilies[symbolName] = new BranchSymbolPartTypeFamilyIDRelation(symbolName, partType, partFamilyId) { IsAddReducer = isAddReducer };
            }
        }

        /// <summary>Sets the reducer family of a symbol that adds a reducer.</summary>
        public static void UpdateCachedSymbolFamilyAddPart(string symbolName, string partType, string partFamilyId)
        {
            lock (s_lock)
            {
                if (s_symbolFamilies != null && s_symbolFamilies.TryGetValue(symbolName, out BranchSymbolPartTypeFamilyIDRelation relation))
                {
                    relation.ReducerPartType = partType;
                    relation.ReducerPartFamilyID = partFamilyId;
                }
            }
        }

        public static void DeleteCachedSymbols(StringCollection symbols)
        {
            lock (s_lock)
            {
                if (s_symbolFamilies == null || symbols == null)
                    return;
                foreach (string symbol in symbols)
                    s_symbolFamilies.Remove(symbol);
            }
        }

        /// <summary>Forgets the symbols, the parts and the unavailable cells (another spec is shown).</summary>
        public static void ReleaseCachedSymbolFamily()
        {
            lock (s_lock)
            {
                s_symbolFamilies = null;
                s_partsByFamily.Clear();
                s_unavailableCells.Clear();
            }
        }

        /// <summary>Forgets the parts read by family, so the next check reads the spec again.</summary>
        public static void UpdateCachedPartsByFamilyID()
        {
            lock (s_lock)
                s_partsByFamily.Clear();
        }

        /// <summary>The spec's parts of the type and family (read once, then kept until UpdateCachedPartsByFamilyID).</summary>
        public static List<Part> GetPartsByPartFamilyID(PipePartSpecification spec, string partType, string partFamilyId)
        {
            if (spec == null || string.IsNullOrEmpty(partType) || string.IsNullOrEmpty(partFamilyId))
                return new List<Part>();
            string key = partType + "|" + partFamilyId;
            lock (s_lock)
            {
                if (!s_partsByFamily.TryGetValue(key, out List<Part> parts))
                {
                    parts = spec.PartTypeExists(partType) ? spec.SelectPartsByFamilyGuid(partType, partFamilyId).Cast<Part>().ToList() : new List<Part>();
                    s_partsByFamily[key] = parts;
                }
                return parts;
            }
        }

        /// <summary>
        /// Whether the symbol's family (or, with bCheckReducer, the family with its reducer) has a part for the cell's
        /// sizes. bIsDeleted tells that the symbol's family has no part left in the spec.
        /// </summary>
        public static bool IsSymbolFitForBranchCell(PipePartSpecification spec, string symbol, string header, string branch, bool bCheckReducer, out bool bIsDeleted)
        {
            bIsDeleted = false;
            BranchSymbolPartTypeFamilyIDRelation relation;
            if (!GetCachedSymbolFamilyDict(spec, false).TryGetValue(symbol ?? string.Empty, out relation))
                return false;
            return IsPartFamilyFitForBranchCell(spec, relation, header, branch, bCheckReducer, out bIsDeleted);
        }

        public static bool IsPartFamilyFitForBranchCell(PipePartSpecification spec, BranchSymbolPartTypeFamilyIDRelation relation, string header, string branch, bool bCheckReducer, out bool bIsDeleted)
        {
            List<Part> parts = GetPartsByPartFamilyID(spec, relation.PartType, relation.PartFamilyID);
            bIsDeleted = parts.Count == 0;
            if (bIsDeleted)
                return false;
            NominalDiameter headerSize = Helper.FromString(header);
            NominalDiameter branchSize = Helper.FromString(branch);
            bool isPipe = string.Equals(relation.PartType, "Pipe", StringComparison.OrdinalIgnoreCase);
            if (parts.Any(part => isPipe ? HasSize(part, branchSize) : HasSize(part, headerSize) && HasSize(part, branchSize)))
                return true;
            if (!bCheckReducer || !relation.IsAddReducer || headerSize.CompareTo(branchSize) == 0)
                return false;
            return parts.Any(part => PortSizes(part).All(size => size.CompareTo(headerSize) == 0))
                && GetPartsByPartFamilyID(spec, relation.ReducerPartType, relation.ReducerPartFamilyID)
                       .Any(part => HasSize(part, headerSize) && HasSize(part, branchSize));
        }

        private static IEnumerable<NominalDiameter> PortSizes(Part part)
        {
            return part.Ports.Cast<Port>().Select(port => port.NominalDiameter).Where(size => !size.IsNull);
        }

        private static bool HasSize(Part part, NominalDiameter size)
        {
            return !size.IsNull && PortSizes(part).Any(portSize => portSize.CompareTo(size) == 0);
        }

        /// <summary>Whether the last check found the cell unavailable (no symbol of its text fits it).</summary>
        public static bool IsBranchSizeUnavailableForCell(int rowIndex, int colIndex)
        {
            lock (s_lock)
                return s_unavailableCells.TryGetValue(new ControlIndex(rowIndex, colIndex), out bool unavailable) && unavailable;
        }

        /// <summary>Records what a check found for a cell and paints it accordingly (on the cell's own thread).</summary>
        public static void UpdateUnavailableCellDict(TextBox cell, ControlTag tag, bool bUnavailable, bool bNeedShaded)
        {
            lock (s_lock)
                s_unavailableCells[new ControlIndex(tag.RowIndex, tag.ColIndex)] = bUnavailable;
            if (cell == null)
                return;
            cell.Dispatcher.Invoke(new Action(() =>
                cell.Background = BranchTableControls.GetCellBackgroundBrush(cell, !bUnavailable, SelectedBranches.IsAlreadySelected(tag.RowIndex, tag.ColIndex), bNeedShaded)));
        }
    }
}
