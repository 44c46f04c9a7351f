/*
 * Builds and stores the rows of a spec's branch table editor, translating between the model's
 * BranchSymbol entries and the BranchSymbolRow objects a grid edits. Loading turns each symbol's
 * first part reference into a normal row, and each later reference into a special reducer row
 * after it. Saving folds a row whose add-reducer box is checked, together with the special row
 * after it, back into one symbol. Part type and spec part lists come from static caches that keep
 * what the spec first filled them with until ReleaseBranchTableSetupCache runs. Shared legend
 * symbol and name lists supply defaults for new rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Class for renamed symbols
    /// </summary>
    internal class BranchSymbolRenameItem
    {
        /// <summary>
        /// Original name
        /// </summary>
        public string OriginalName { get; set; }

        /// <summary>
        /// New Name
        /// </summary>
        public string NewName { get; set; }
    }

    /// <summary>
    /// All state is static, so every editor instance and spec in the process shares the same caches
    /// and legend lists.
    /// </summary>
    public static class BranchTableSetupHelper
    {
        /// <summary>
        /// Legend symbols already in use. GetDefaultLegendSymbol checks this list to pick an unused
        /// one, and load and save refill it.
        /// </summary>
        private static StringCollection m_LegendSymbols = new StringCollection();
        /// <summary>
        /// Part types offered for normal rows when the spec makes them available. Other types
        /// qualify only through the base kinds below.
        /// </summary>
        private static StringCollection m_DefaultPartsFilter = new StringCollection() { "Pipe", "Nipple", "Tee", "Olet", "Cross", "Coupling", "Lateral", "Wye" };
        /// <summary>
        /// Base kinds checked with IsKindOf for available types that are not in the default list,
        /// so a type whose table is a kind of Tee or Olet is also offered.
        /// </summary>
        private static StringCollection m_DefaultBasePartsFilter = new StringCollection() { "Tee", "Olet" };

        /// <summary>
        /// Returns the shared instance, so changing it changes what FilterAllPartWithDefaultList
        /// accepts on every later call.
        /// </summary>
        static public StringCollection DefaultBranchPartsFilter
        {
            get { return m_DefaultPartsFilter; }
        }

        static public StringCollection DefaultPartsFilterGroup
        {
            get { return m_DefaultBasePartsFilter; }
        }

        /// <summary>
        /// Release cache memory
        /// called when the spec editor Ok/Cancel/x button of the specEditor window.
        /// </summary>
        static public void ReleaseBranchTableSetupCache( )
        {
            ReleaseBranchTableSetupCacheWhenSavingSymbol();
            if (cache_AvailablePartTypes != null)
            {
                cache_AvailablePartTypes.Clear();
                cache_AvailablePartTypes = null;
            }
            if (cached_GetPartTypesNormalType != null)
            {
                cached_GetPartTypesNormalType.Clear();
                cached_GetPartTypesNormalType = null;
            }
            // The reducing-family cache is emptied but not set to null, because
            // IsReducingPartFamily calls Contains on it without a null check.
            if (cached_ReducingPartFamily != null)
            {
                cached_ReducingPartFamily.Clear();
            }

            if (cached_2PortsReducingParts != null)
            {
                cached_2PortsReducingParts.Clear();
                cached_2PortsReducingParts = null;
            }
        }

        static public void ReleaseBranchTableSetupCacheWhenSavingSymbol()
        {
            if (cache_BranchTablePartTypes != null)
            {
                cache_BranchTablePartTypes.Clear();
                cache_BranchTablePartTypes = null;
            }
        }

        /// <summary>
        /// The caches here share one pattern: null means not yet created, a non-empty collection is
        /// returned as is, and an empty one is recomputed on the next call, so an empty result is
        /// never kept.
        /// </summary>
        static private StringCollection cache_AvailablePartTypes = null;

        static private StringCollection cached_GetPartTypesNormalType = null;

        /// <summary>
        /// Family ids already found to be reducing. Only positive answers are stored, so
        /// non-reducing families are queried again each time.
        /// </summary>
        static private StringCollection cached_ReducingPartFamily = new StringCollection();

        static private StringCollection cached_2PortsReducingParts = null;

        static private StringCollection cache_BranchTablePartTypes = null;

        /// <summary>
        /// Shared list where callers record symbols removed in the editor. Neither release method
        /// clears it.
        /// </summary>
        static private StringCollection m_removedBranchSymbols = new StringCollection();

        static public StringCollection BranchTalbeSetupRemovedSymbols
        {
            get { return m_removedBranchSymbols; }
        }

        /// <summary>
        /// record the api user renamed after the original symbol name
        /// </summary>
        /// <returns></returns>
        static private List<BranchSymbolRenameItem> m_BranchTalbeSetupRenamedList = new List<BranchSymbolRenameItem>();

        /// <summary>
        /// Shared like the removed-symbol list and also not cleared by either release method.
        /// </summary>
        static internal List<BranchSymbolRenameItem> BranchTalbeSetupRenamedList
        {
            get { return m_BranchTalbeSetupRenamedList; }
        }

        static private StringCollection m_LegendNames = new StringCollection();

        static public StringCollection LegendSymbols
        {
            get { return m_LegendSymbols; }
            set { m_LegendSymbols = value; }
        }

        static public StringCollection LegendNames
        {
            get { return m_LegendNames; }
            set { m_LegendNames = value; }
        }

        /// <summary>
        /// Copies the part types for the row's kind and appends the row's own PartType when it is
        /// missing, so a type outside the computed list can still be selected. For normal rows the
        /// result depends on what the branch type cache currently holds.
        /// </summary>
        static public List<string> getBSRPartTypes(BranchSymbolRow symbolRow, SpecFileObject currentSpec)
        {
            List<string> resultList = new List<string>();
            foreach (string name in GetBranchTablePartTypesByRowType(symbolRow.IsSpecialSymbolRow, currentSpec))
            {
                resultList.Add(name);
            }
            if (!resultList.Contains(symbolRow.PartType))
            {
                resultList.Add(symbolRow.PartType);
            }
            return resultList;
        }

        /// <summary>
        /// Searches the row's SpecParts for the entry whose PartFamilyId equals that of the current
        /// SpecPart, so the returned item is the instance the row's list offers. If nothing
        /// matches, it returns the preferred item. Each entry is cast to SpecPartItem, so SpecParts
        /// must hold only that type.
        /// </summary>
        static public SpecPartItem getBSRSpecPart(BranchSymbolRow symbolRow, SpecFileObject currentSpec)
        {
            foreach (Object spm in symbolRow.SpecParts)
            {
                if (((SpecPartItem)spm).PartFamilyId == symbolRow.SpecPart.PartFamilyId)
                {
                    return spm as SpecPartItem;
                }
            }
            return SpecPartItem.GetPreferredItem();
        }

        /// <summary>
        /// Wraps GetSpectParts for the row's type and kind, dropping items that List.Contains,
        /// using SpecPartItem's Equals, already finds in the result.
        /// </summary>
        static public List<SpecPartItem> getBSRSpecParts(BranchSymbolRow symbolRow, SpecFileObject currentSpec)
        {
            List<SpecPartItem> resultList = new List<SpecPartItem>();
            foreach (SpecPartItem spm in
                        GetSpectParts(symbolRow.PartType, currentSpec.PipePartSpecification, symbolRow.IsSpecialSymbolRow))
            {
                if (!resultList.Contains(spm))
                {
                    resultList.Add(spm);
                }
            }
            return resultList;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="currentSpec"></param>
        /// <param name="isSpecialSymbolRow"></param>
        /// <returns></returns>
        static public BranchSymbolRow MakeTemplateBranchRow(SpecFileObject currentSpec, bool isSpecialSymbolRow)
        {
            // Returns null without a spec, because the helpers below dereference
            // currentSpec.PipePartSpecification.
            if (currentSpec == null)
            {
                return null;
            }
            string strDefPartType = string.Empty;
            // The first offered type becomes the default. An empty list gives the row an empty
            // type, legend symbol and legend name. A special row always gets at least Reducer.
            StringCollection branchParts = GetBranchTablePartTypesByRowType(isSpecialSymbolRow, currentSpec);
            if (branchParts.Count > 0)
            {
                strDefPartType = branchParts[0];
            }
            BranchSymbolRow bsr = new BranchSymbolRow(strDefPartType,
                                                      SpecPartItem.GetPreferredItem(),
                                                      false,
                                                      GetDefaultLegendSymbol(strDefPartType),
                                                      GetDefaultLegendName(strDefPartType),
                                                      string.Empty);
            // IsSpecialSymbolRow must be set before the lists are filled, because both helpers
            // read it. SpecParts must be filled before SpecPart, because getBSRSpecPart searches
            // it. For example, a special row gets reducer types and only reducing families.
            bsr.IsSpecialSymbolRow = isSpecialSymbolRow;
            bsr.PartTypes = getBSRPartTypes(bsr,currentSpec);
            bsr.SpecParts = getBSRSpecParts(bsr,currentSpec);
            bsr.SpecPart = getBSRSpecPart(bsr,currentSpec);

            return bsr;
        }

        static public StringCollection GetBranchTablePartTypes(SpecFileObject currentSpec)
        {
            // Once the cache has entries it is returned as is, even when currentSpec is not the
            // spec that filled it.
            if (cache_BranchTablePartTypes == null)
            {
                cache_BranchTablePartTypes = new StringCollection();
            }
            else if(cache_BranchTablePartTypes.Count > 0)
            {
                return cache_BranchTablePartTypes;
            }

            if (currentSpec == null)
            {
                return cache_BranchTablePartTypes;
            }

            PipePartSpecification pipePartSpec = currentSpec.PipePartSpecification;

            // Only the first part reference of each symbol contributes its type, because
            // LoadBranchSymbolRows reads later references as reducer rows. Each type is added
            // once.
            foreach (BranchSymbol bs in pipePartSpec.BranchTable.BranchSymbols)
            {
                if (bs.BranchPartReferences.Count > 0)
                {
                    SpecPartReference spmReference =
                         (bs.BranchPartReferences[0] as BranchPartReference).PartReference;
                    if (!cache_BranchTablePartTypes.Contains(spmReference.PartType))
                    {
                        cache_BranchTablePartTypes.Add(spmReference.PartType);
                    }
                }
            }
            return cache_BranchTablePartTypes;
        }

        static public StringCollection GetCachedAvailablePartTypes(PipePartSpecification currentSpec)
        {
            if (cache_AvailablePartTypes == null)
            {
                cache_AvailablePartTypes = new StringCollection();
            }
            else if (cache_AvailablePartTypes.Count > 0)
            {
                return cache_AvailablePartTypes;
            }

            if (currentSpec == null)
            {
                return cache_AvailablePartTypes;
            }

            // The cache is replaced by the collection the spec returns rather than filled, so
            // later calls hand out that same collection.
            cache_AvailablePartTypes = currentSpec.GetAvailablePartTypes();
            return cache_AvailablePartTypes;
        }

        static public void FilterAllPartWithDefaultList(StringCollection outPartTypes,
                                                        StringCollection availabelPartTypes,
                                                        SpecFileObject currentSpec)
        {
            if (outPartTypes == null || availabelPartTypes == null || currentSpec == null)
            {
                return;
            }
            PnPDatabase pnpDB = currentSpec.PipePartSpecification.Database;
            foreach (string avaPartType in availabelPartTypes)
            {
                if (m_DefaultPartsFilter.Contains(avaPartType))
                {
                    if (!outPartTypes.Contains(avaPartType))
                    {
                        outPartTypes.Add(avaPartType);
                    }
                }
                else
                {
                    // Types outside the default list are looked up as database tables. A type with
                    // no table is skipped, and one whose table is a kind of Tee or Olet is added
                    // once.
                    PnPTable pnpTable = pnpDB.Tables[avaPartType];
                    if (pnpTable != null)
                    {
                        foreach (string defaultBase in m_DefaultBasePartsFilter)
                        {
                            // here if using the pnpTable type not part type
                            if (pnpTable.IsKindOf(defaultBase))
                            {
                                if (!outPartTypes.Contains(avaPartType))
                                {
                                    outPartTypes.Add(avaPartType);
                                }
                            }
                        }
                    }
                }
            }
        }

        static public StringCollection GetBranchTablePartTypesByRowType(bool isSpecialRow, SpecFileObject currentSpec)
        {
            StringCollection outPartLists = null;
            bool isNormalRows = !isSpecialRow;

            if (isNormalRows)
            {
                // outPartLists is the cached branch collection itself, so the filter below appends
                // the available default types into that cache, and later calls return the merged
                // list. For example, a spec whose symbols use only Tee ends up with Tee followed
                // by Pipe, Nipple and the other default types it has available.
                outPartLists = GetBranchTablePartTypes(currentSpec);

                StringCollection availablePartTypes = GetCachedAvailablePartTypes(currentSpec.PipePartSpecification);
                FilterAllPartWithDefaultList(outPartLists, availablePartTypes, currentSpec);
            }
            else
                {
                    outPartLists = new StringCollection();
                    // get the reducer part type from existing reducer part family
                    if (isSpecialRow)
                    {
                        // Special rows are offered only two-port part types that have at least one
                        // reducing family.
                        StringCollection availableReducingPartType = FetchExistingReducing2PortsParts(currentSpec.PipePartSpecification);
                        // set default part type "Reducer"
                        if (availableReducingPartType.Count == 0)
                        {
                            // When no reducing type is found, Reducer is still offered so a new
                            // reducer row has a type.
                            outPartLists.Add("Reducer");
                        }
                        else
                        {
                            foreach (string partType in availableReducingPartType)
                            {
                                outPartLists.Add(partType);
                            }
                            // put Reducer on top of listbox
                            if (outPartLists.Contains("Reducer"))
                            {
                                outPartLists.Remove("Reducer");
                                outPartLists.Insert(0, "Reducer");
                            }
                        }
                    }
                }
            return outPartLists;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="strClassName"></param>
        /// <param name="partsSpec"></param>
        /// <param name="isSpecialRow"></param>
        /// <returns></returns>
        static public ArrayList GetSpectParts(
            string strClassName,
            PipePartSpecification partsSpec,
            bool isSpecialRow)
        {
            ArrayList listPartItems = new ArrayList();

            // A missing spec or type gives an empty list without the preferred item.
            if (partsSpec == null || string.IsNullOrEmpty(strClassName))
            {
                return listPartItems;
            }

            // make the fetched items all to be "SpecPartItem"
            listPartItems = Helper.FetchSpectSheetRowStrings(
                partsSpec, strClassName);

            // filter if reducer branch 
            if (isSpecialRow)
            {
                // Special rows keep only reducing families. The foreach casts each fetched item to
                // SpecPartItem.
                ArrayList listSearchedPartItems = new ArrayList();
                foreach (SpecPartItem specpartItem in listPartItems)
                {
                    if (IsReducingPartFamily(partsSpec, strClassName, specpartItem.PartFamilyId))
                    {
                        listSearchedPartItems.Add(specpartItem);
                    }
                }
                listPartItems = listSearchedPartItems;
            }

            // The preferred item goes first after filtering, so even an empty reducer list still
            // offers it.
            listPartItems.Insert(0, SpecPartItem.GetPreferredItem());

            return listPartItems;
        }

        static public StringCollection FetchExistingReducing2PortsParts(PipePartSpecification Spec)
        {
            if (cached_2PortsReducingParts == null)
            {
                cached_2PortsReducingParts = new StringCollection();
            }
            else if (cached_2PortsReducingParts.Count > 0)
            {
                return cached_2PortsReducingParts;
            }

            if (Spec == null)
            {
                return cached_2PortsReducingParts;
            }

            StringCollection partTypes = GetCachedAvailablePartTypes(Spec);
            PnPDatabase pnpDB = Spec.Database;
            foreach (string strPartType in partTypes)
            {
                PnPTable pnptable = pnpDB.Tables[strPartType];
                // retrieve all partfamilyids by the properties
                StringCollection distinctColumns = new StringCollection();
                distinctColumns.Add("PartFamilyId");

                // Only families with exactly two connection ports are candidates. The first
                // distinct family id that is reducing adds the type, and the break makes sure each
                // type is added once.
                string strWhere = "ConnectionPortCount=2";
                System.Data.DataTable dtSpects =
                    pnptable.SelectDistinct(distinctColumns, strWhere, null);

                foreach(System.Data.DataRow dr in dtSpects.Rows)
                {
                    // Rows without a family id are skipped.
                    if (dr.IsNull("PartFamilyId"))
                    {
                        continue;
                    }

                    string strPartFamilyId = dr["PartFamilyId"].ToString();
                    if (IsReducingPartFamily(Spec, strPartType, strPartFamilyId))
                    {
                        cached_2PortsReducingParts.Add(strPartType);
                        break;
                    }
                }
            }

            return cached_2PortsReducingParts;
        }

        static public bool IsReducingPartFamily(PartsRepository.PartsRepository partsSpec, string partType, string partFamilyId)
        {
            bool isReducer = false;
            // Only ids not yet cached go to the repository, and a positive answer is cached. The
            // cache key is the family id alone, not paired with partType.
            if (partFamilyId != null && !cached_ReducingPartFamily.Contains(partFamilyId))
            {
                isReducer = partsSpec.IsReducingPartFamily(partType, partFamilyId);
                if (isReducer)
                {
                    cached_ReducingPartFamily.Add(partFamilyId);
                }
            }
            else // cached
            {
                isReducer = true;
            }
            return isReducer;
        }

        static public string GetDefaultLegendSymbol(string partType)
        {
            if (string.IsNullOrEmpty(partType))
            {
                return string.Empty;
            }
            // Starts from the type's first letter and appends 1, 2 and so on until the symbol is
            // not in LegendSymbols. For Tee with T and T1 taken: T fails, T1 fails, and T2 is
            // returned. The result is not added to the list, so two calls in a row return the same
            // symbol.
            string symbol = partType.Substring(0, 1);
            int i = 1;
            while(true)
            {
                if (!m_LegendSymbols.Contains(symbol))
                {
                    return symbol;
                }
                else
                {
                    symbol = partType.Substring(0, 1) + i.ToString();
                    i = i + 1;
                }
            }
        }

        static public string GetDefaultLegendName(string partType)
        {
            if (string.IsNullOrEmpty(partType))
            {
                return string.Empty;
            }
            return partType;
        }

        /// <summary>
        /// based to "SpecPartData"
        /// </summary>
        /// <param name="strSpecPartData"></param>
        /// <param name="arrList"></param>
        /// <returns></returns>
        static public SpecPartItem FindSpecPartItemBySpecPartString(String strSpecPartData, List<SpecPartItem> arrList)
        {
            // Matches on exact, case-sensitive SpecPartData. A null list, an empty key or no match
            // returns null.
            if (arrList == null || string.IsNullOrEmpty(strSpecPartData))
            {
                return null;
            }

            foreach (Object obj in arrList)
            {
                SpecPartItem spm = obj as SpecPartItem;
                if (spm != null && spm.SpecPartData == strSpecPartData)
                {
                    return spm;
                }
            }
            return null;
        }

        /// <summary>
        /// Load rows from modle to UI list
        /// </summary>
        /// <param name="currentSpec"></param>
        /// <returns></returns>
        static public ArrayList LoadBranchSymbolRows(SpecFileObject currentSpec)
        {
            ArrayList resultList = new ArrayList();

            if (currentSpec == null)
            {
                return resultList;
            }

            // The shared legend lists are emptied and refilled from the model's symbols.
            LegendNames.Clear();
            LegendSymbols.Clear();

            foreach (BranchSymbol bs in currentSpec.PipePartSpecification.BranchTable.BranchSymbols)
            {
                // i counts only non-Reinforcement references of one symbol, so reinforcement
                // references produce no row and do not change which reference counts as first.
                int i = 0;
                foreach (BranchPartReference bp in bs.BranchPartReferences)
                {
                    SpecPartReference specPartRef = bp.PartReference;
                    string strPartType = specPartRef.PartType;
                    if (string.Compare(strPartType, "Reinforcement",
                            StringComparison.OrdinalIgnoreCase) != 0)

                    {
                        SpecPartItem partItem = new SpecPartItem(specPartRef);
                        // This constructor flag is true only for the first reference of a symbol
                        // that has more than one. IsSpecialSymbolRow below is set for every later
                        // reference. For example, a symbol with a Tee and a Reducer yields a Tee
                        // row with the flag true and a Reducer row marked special.
                        bool isSpecialRow = bs.BranchPartReferences.Count > 1 && i == 0;
                        string strNotes = bp.Notes;
                        string strLegendName = string.Empty;
                        // The symbol's Description maps to the legend name and its Name to the
                        // legend symbol, with type-based defaults when they are empty.
                        if (string.IsNullOrEmpty(bs.Description))
                        {
                            strLegendName = GetDefaultLegendName(strPartType);
                        }
                        else
                        {
                            strLegendName = bs.Description;
                        }
                        string strLegendSymbol = string.Empty;
                        if (string.IsNullOrEmpty(bs.Name))
                        {
                            strLegendSymbol = GetDefaultLegendSymbol(strPartType);
                        }
                        else
                        {
                            strLegendSymbol = bs.Name;
                        }
                        // Symbols and names are added in pairs, and only when the symbol is new,
                        // so a symbol shared by several rows appears once.
                        if (!LegendSymbols.Contains(strLegendSymbol))
                        {
                            LegendSymbols.Add(strLegendSymbol);
                            LegendNames.Add(strLegendName);
                        }
                        BranchSymbolRow bsr = new BranchSymbolRow(
                                                    strPartType,
                                                    partItem,
                                                    isSpecialRow,
                                                    strLegendSymbol,
                                                    strLegendName,
                                                    strNotes);
                        if (i == 0)
                        {
                            bsr.IsSpecialSymbolRow = false;
                        }
                        else
                        {
                            bsr.IsSpecialSymbolRow = true;
                        }

                        resultList.Add(bsr);
                        i = i + 1;
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Remove the named branch symbols from the model
        /// </summary>
        /// <param name="currentSpec"></param>
        /// <param name="symbols"></param>
        static public bool RemoveBranchSymbols(SpecFileObject currentSpec, StringCollection symbols)
        {
            // Returns whether any symbol was removed. Names not present are ignored, and null or
            // empty input returns false.
            if (currentSpec == null || symbols == null || symbols.Count == 0)
            {
                return false;
            }
            BranchSymbols bss = currentSpec.PipePartSpecification.BranchTable.BranchSymbols;
            bool hasChanged = false;
            foreach (string strName in symbols)
            {
                if (bss.Contains(strName))
                {
                    bss.Remove(strName);
                    hasChanged = true;
                }
            }
            return hasChanged;
        }

        /// <summary>
        /// Save UI rows to the model
        /// </summary>
        /// <param name="currentSpec"></param>
        /// <param name="branchSymbolRows"></param>
        static public void SaveNewBranchSymbolRows(SpecFileObject currentSpec, ArrayList branchSymbolRows)
        {

            if (currentSpec == null || branchSymbolRows == null)
            {
                return;
            }

            BranchSymbols bss = currentSpec.PipePartSpecification.BranchTable.BranchSymbols;

            // write the changes to the spec.
            // The BranchSymbolRow items saved into object
            for (int i = 0; i < branchSymbolRows.Count; i++)
            {
                BranchSymbolRow bsr = branchSymbolRows[i] as BranchSymbolRow;
                BranchSymbol bs = null;

                // A row set to the preferred item is saved with an empty family id and name. This
                // edits the row's own SpecPart object.
                if (bsr.SpecPart.Equals(SpecPartItem.GetPreferredItem()))
                {
                    bsr.SpecPart.PartFamilyId = string.Empty;
                    bsr.SpecPart.PartFamilyName = string.Empty;
                }
                // create new BranchSymbol item and save in the build branch table
                if (bs == null)
                {
                    bs = new BranchSymbol(
                        bsr.BranchLegendSymbol,
                        bsr.BranchLegendName,
                        new BranchPartReference(
                                new SpecPartReference(
                                        bsr.PartType,
                                        bsr.SpecPart.PartFamilyName,
                                        bsr.SpecPart.PartFamilyId))
                        );
                }
                // A checked row followed by a special row is merged with it: the special row
                // becomes the symbol's second part reference, and i skips past it so it makes no
                // symbol of its own. A checked last row, or one followed by a normal row, is saved
                // with a single reference.
                if (bsr.IsAddReducerChecked && i < branchSymbolRows.Count - 1)
                {
                    // get the next reducer row
                    BranchSymbolRow bsrReducer = branchSymbolRows[i + 1] as BranchSymbolRow;
                    if (bsrReducer != null && bsrReducer.IsSpecialSymbolRow)
                    {
                        if (bsrReducer.SpecPart.Equals(SpecPartItem.GetPreferredItem()))
                        {
                            bsrReducer.SpecPart.PartFamilyId = string.Empty;
                            bsrReducer.SpecPart.PartFamilyName = string.Empty;
                        }
                        BranchPartReference bsrReducerPartRef = new BranchPartReference(
                                                new SpecPartReference(
                                                     bsrReducer.PartType,
                                                     bsrReducer.SpecPart.PartFamilyName,
                                                     bsrReducer.SpecPart.PartFamilyId));
                        bs.BranchPartReferences.Add(bsrReducerPartRef);
                        i = i + 1;
                    }
                }
                // An existing symbol with the same name is replaced, so among rows sharing a
                // legend symbol the last one saved wins.
                if (bss.Contains(bs.Name))
                {
                    bss.Remove(bs.Name);
                }

                // Legend symbols and names are deduplicated separately here, not in pairs as
                // during loading.
                if (!m_LegendSymbols.Contains(bsr.BranchLegendSymbol))
                {
                    m_LegendSymbols.Add(bsr.BranchLegendSymbol);
                }
                if (!m_LegendNames.Contains(bsr.BranchLegendName))
                {
                    m_LegendNames.Add(bsr.BranchLegendName);
                }
                bss.Add(bs);
            }
        }

        /// <summary>
        /// Replace the model's branch symbols with the UI rows
        /// </summary>
        /// <param name="currentSpec"></param>
        /// <param name="branchSymbolRows"></param>
        static public void SaveBranchSymbolRows(SpecFileObject currentSpec, ArrayList branchSymbolRows)
        {
            if (currentSpec == null || branchSymbolRows == null)
            {
                return;
            }
            // clear data from model for new creating
            BranchSymbols bss = currentSpec.PipePartSpecification.BranchTable.BranchSymbols;
            // Clearing the model and the legend lists first turns the adding save into a full
            // replacement, leaving only what the rows describe.
            bss.Clear();
            m_LegendNames.Clear();
            m_LegendSymbols.Clear();
            SaveNewBranchSymbolRows(currentSpec, branchSymbolRows);
        }
    }
}
