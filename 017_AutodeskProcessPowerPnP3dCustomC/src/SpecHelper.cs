/*
 * Builds the rows that a spec sheet editor or viewer shows for a pipe part specification, and a
 * data view of engineering items for export. FetchSpecRows is the hub: it adds optional
 * file-details, conversion-log and header rows, then runs one grouped, aggregated query per part
 * type (GenerateSpecQueryDef) and turns each result row into a normal row filed under a category
 * grouping and a class grouping. The first row of each class also creates that class's separator
 * and notes rows. Normal rows are inserted into each class list in long-description order.
 * Categories and classes are then sorted, the resulting order is written back into the spec's
 * ClassOrder setting, and the lists are flattened and de-duplicated.
 */
using System;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Collections;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dCompMgds;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.Common;

using System.Collections.Specialized;
using System.Collections.Generic;
using Lineup = Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties.Resources;
using Autodesk.ProcessPower.PartsRepository.Operations.Xml;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using PartsRepository = Autodesk.ProcessPower.PartsRepository.PartsRepository;
	/// <summary>
	/// Stateless static helpers. Working state lives in local collections passed between methods,
	/// often by ref, and in the spec's SpecSettings, which CreateClassOrder rewrites.
	/// </summary>
	public class SpecHelper
	{
		/// <summary>
		/// Names of the derived aggregate columns defined in GenerateSpecQueryDef.
		/// GenerateSpecNormalRow reads the same names back from each PnPRowView, so both places
		/// must use identical strings.
		/// </summary>
		private const String MaxLongDescription = "MaxLongDescription";
		/// <summary>
		/// Read from each row view by the normal-row builders. Unlike the other constants here, it
		/// is not one of the derived aggregates.
		/// </summary>
		private const String ShortDescription = "ShortDescription";
		private const String MinNDValue = "MinNDValue";
		private const String MinNDUnits = "MinNDUnits";
		private const String MaxNDValue = "MaxNDValue";
		private const String MaxNDUnits = "MaxMDUnits";

		/// <summary>
		/// Fills the title and the multi-line details of the file-details row. Both outputs are
		/// reset first, so a spec that is not a PartsRepository yields empty strings rather than
		/// stale values.
		/// </summary>
		static private void GetSpecInfo(ref string SpecName, ref string SpecDetails, string FullFileName, PipePartSpecification PipePartSpec)
		{
			SpecName = string.Empty;
			SpecDetails = string.Empty;

			PartsRepository pr = PipePartSpec as PartsRepository;
			if (pr == null)
			{
				return;
			}
			// The title comes from a resource format string applied to the repository name.
			String Name = string.Format(Lineup.IDS_FRMT_SPEC_NAME, pr.Name);

			String Description = pr.Description;
			// File.GetLastWriteTime does not throw for a missing file; it returns a fixed default
			// time, which would then be shown.
			DateTime LastSaved = File.GetLastWriteTime(FullFileName);
			String lastSavedTime = string.Format(Lineup.IDS_FRMT_SPEC_LASTSAVED, LastSaved);

			String path = string.Format(Lineup.IDS_FRMT_SPEC_FILELOCATION, FullFileName);

			SpecName = Name;
			// Order is description, file location, last-saved time, one per line.
			SpecDetails = Description + '\n' + path + '\n' + lastSavedTime;
		}

		/// <summary>
		/// Looks for a log beside the spec file, named after it with the extension replaced by
		/// "-log.txt", e.g. Specs\CS300.pspx gives Specs\CS300-log.txt. Returns that path if the
		/// file exists, else an empty string, which GenerateConversionErrRow treats as "no error
		/// row".
		/// </summary>
		static public string GetErrorFileDetails(string FullFileName)
		{
			String errorFilePath = Path.Combine(Path.GetDirectoryName(FullFileName), Path.GetFileNameWithoutExtension(FullFileName) + "-log.txt");
			if (!File.Exists(errorFilePath))
			{
				return string.Empty;
			}
			return errorFilePath;
		}

        /// <summary>
        /// Returns the note stored under the given group name (callers pass a class name), or an
        /// empty string when the spec is null or no such note exists.
        /// </summary>
        static public string GetRelatedNotes(string GroupName, PipePartSpecification PipePartSpec)
        {
            String Notes = string.Empty;

            if (PipePartSpec == null)
            {
                return Notes;
            }

            SpecNotes GroupNotes = PipePartSpec.Notes;
            // Contains is checked first so the indexer is only used for a key that is present.
            if (GroupNotes.Contains(GroupName))
            {
                Notes = GroupNotes[GroupName].Note;
            }
            return Notes;
        }

        /// <summary>
        /// Sorts categories with CategoryOrderComparer, then the class groupings inside each
        /// category with ClassOrderComparer. Only after both sorts does CreateClassOrder record the
        /// order, so it sees the final sequence.
        /// </summary>
        static private void SortCategoryRowOrder(ref ArrayList CategoryClassCollection, ref PipePartSpecification PipePartSpec)
        {
            CategoryOrderComparer cc = new CategoryOrderComparer(PipePartSpec);
            CategoryClassCollection.Sort(cc);

            foreach (CategoryGrouping c in CategoryClassCollection)
            {
                SortClassRowOrder(ref c.m_ALClassGrouping, ref PipePartSpec, c.m_sCategoryName);
            }
            CreateClassOrder(CategoryClassCollection, ref PipePartSpec);
        }

        static private void SortClassRowOrder(ref ArrayList ClassCollection, ref PipePartSpecification PipePartSpec, string CategoryName)
        {
            ClassOrderComparer cc = new ClassOrderComparer(PipePartSpec, CategoryName);
            ClassCollection.Sort(cc);
        }

        /// <summary>
        /// Replaces the spec's ClassOrder with one entry per class grouping, in the current sorted
        /// order. With grouping eNone each category is written as "Dummy"; with ePartCategory each
        /// class is "Dummy"; otherwise both real names are kept. E.g. under ePartCategory, category
        /// Valves with classes GateValve and BallValve yields (Valves, Dummy) twice.
        /// </summary>
        static private void CreateClassOrder(ArrayList CategoryClassCollection, ref PipePartSpecification PipePartSpec)
        {
            // Cleared first so entries from earlier calls do not accumulate.
            PipePartSpec.SpecSettings.ClassOrder.Clear();

            bool InCategoriesOrder = true;
            bool InClassesOrder = true;
            if (PipePartSpec != null && PipePartSpec.SpecSettings.SpecSheetGrouping == PartGrouping.eNone)
            {
                InCategoriesOrder = false;
            }
            else if (PipePartSpec != null && PipePartSpec.SpecSettings.SpecSheetGrouping == PartGrouping.ePartCategory)
            {
                InClassesOrder = false;
            }
            foreach (CategoryGrouping c in CategoryClassCollection)
            {
                foreach (ClassGrouping cl in c.m_ALClassGrouping)
                {
                    String Category = c.m_sCategoryName;
                    String Class = cl.m_sClassName;

                    if (!InCategoriesOrder)
                    {
                        Category = "Dummy";
                    }
                    if (!InClassesOrder)
                    {
                        Class = "Dummy";
                    }

                    SpecSheetClassOrderItem order = new SpecSheetClassOrderItem(Category, Class);
                    PipePartSpec.SpecSettings.ClassOrder.Add(order);
                }
            }
        }

        /// <summary>
        /// Flattens everything into one list. The non-null special rows already gathered (file
        /// details, conversion error, header) come first. Then, for each category, its separator
        /// row when present, followed by every row of each class grouping in stored order. A null
        /// category collection returns only the special rows.
        /// </summary>
        static private ArrayList GetRows(ArrayList OverallRows, ArrayList CategoryClassCollection)
        {
            ArrayList ReturnValue = new ArrayList();

            foreach (SpecSheetEditorRow ssr in OverallRows)
            {
                if (ssr != null)
                {
                    ReturnValue.Add(ssr);
                }
            }

            if (CategoryClassCollection == null)
            {
                return ReturnValue;
            }

            foreach (CategoryGrouping c in CategoryClassCollection)
            {
                if (c.m_SSERCategoryRow != null)
                {
                    ReturnValue.Add(c.m_SSERCategoryRow);
                }
                foreach (ClassGrouping cl in c.m_ALClassGrouping)
                {
                    foreach (SpecSheetEditorRow ssr in cl.m_ALSpecSheetRows)
                    {
                        ReturnValue.Add(ssr);
                    }
                }
            }
            return ReturnValue;
        }

        /// <summary>
        /// Builds a data view over the engineering items table with no sort, no distinct and no
        /// derived columns. It selects each visible part property, each port property and PnPID.
        /// Returns null when the spec or its database is null, or when any step throws, after
        /// printing the exception.
        /// </summary>
        public static PnPDataView FetchSpecDataForExport(PipePartSpecification PR)
        {
            PnPDataView dataView = null;
            try
            {
                if (PR == null)
                {
                    return null;
                }

                PnPDatabase db = PR.Database;
                if (db == null)
                {
                    return null;
                }

                PnPTableQuerySpecification pnpTableQuerySpec = new PnPTableQuerySpecification(HelperUtils.EngineeringItems);
                StringCollection selectPropertyCollection = new StringCollection();
                foreach (String PropertyName in PR.GetPartPropertyNames(HelperUtils.EngineeringItems, false))
                {
                    PartProperty pp = PR.GetPartProperty(HelperUtils.EngineeringItems, PropertyName);
                    // Hidden part properties are left out; the port properties below are added
                    // without any hidden check.
                    if (pp != null && !pp.IsHidden)
                    {
                        selectPropertyCollection.Add(PropertyName);
                    }
                }
                foreach (String PropertyName in PR.GetPortPropertyNames(HelperUtils.EngineeringItems))
                {
                    selectPropertyCollection.Add(PropertyName);
                }
                // PnPID is added so each exported row can be matched back to its record.
                selectPropertyCollection.Add(PnPDatabase.PnPID);

                List<PnPSortItem> sortItems = new List<PnPSortItem>();
                StringCollection distinctPropertyNames = new StringCollection();
                List<PnPDerivedProperty> derivedProperties = new List<PnPDerivedProperty>();

                PnPQueryDefinition queryDefinition = new PnPQueryDefinition(selectPropertyCollection,
                                                                            pnpTableQuerySpec,
                                                                            derivedProperties,
                                                                            null,
                                                                            distinctPropertyNames,
                                                                            sortItems);
                PnPQuery partIdQuery = new PnPQuery(db, queryDefinition);
                // The query is prepared before a data view wraps it, the same order FetchSpecRows
                // uses.
                partIdQuery.Prepare();

                dataView = new PnPDataView(partIdQuery);
            }
            catch (Exception ex)
            {
                HelperUtils.PrintException(ex, true);
                return null;
            }
            return dataView;
        }

        /// <summary>
        /// When bexcludeFileDetails is true (the default), eFileDetails goes into the exclude list,
        /// and the main overload then drops both the file-details row and the conversion-error row.
        /// This overload runs with no filter, bIsAcadapp false and native size off.
        /// </summary>
        public static ArrayList FetchSpecRows(string FullFileName, PipePartSpecification PipePartSpec, bool bexcludeFileDetails = true)
        {
            ArrayList ret = new ArrayList();

            if (bexcludeFileDetails)
                ret.Add(SpecialRowType.eFileDetails);

            return FetchSpecRows(FullFileName, PipePartSpec, null, ret, false, false);
        }

        /// <summary>
        /// No exclusions and no filter, with bIsAcadapp true. Class names therefore come from the
        /// row view, sizes use the spec sheet units and native-size flag, and no conversion row or
        /// conflict marking is produced.
        /// </summary>
        public static ArrayList FetchSpecRowsForSpecViewer(string FullFileName, PipePartSpecification PipePartSpec, bool bDisplayNativeSize)
        {
            return FetchSpecRows(FullFileName, PipePartSpec, null, null, true, bDisplayNativeSize);
        }

        /// <summary>
        /// Returns the flattened, de-duplicated row list. On any exception it prints it and returns
        /// only the special rows collected so far. Filter is handed to every per-type query as its
        /// filter expression.
        /// </summary>
        public static ArrayList FetchSpecRows(string FullFileName, PipePartSpecification PipePartSpec, string Filter,
                                               ArrayList ExcludeRowTypes, bool bIsAcadapp, bool bDisplayNativeSize)
        {
            ArrayList RowArray = new ArrayList();

            try
            {
                if (PipePartSpec == null)
                {
                    return RowArray;
                }

                SpecSheetSettings SSSettings = PipePartSpec.SpecSettings;

                //If Settings are not perserved then dont display header or group classes
                bool bGroup = true;
                bool bDisplayHeaders = SSSettings.DisplayHeaders;
                // With eNone, all categories share one class-grouping list and no category
                // separator rows are made.
                if (SSSettings.SpecSheetGrouping == PartGrouping.eNone)
                {
                    bGroup = false;
                }

                // The file-details row is always built, but it is inserted at index 0 only when
                // eFileDetails is not excluded.
                SpecSheetEditorRow ssr = GenerateFileDetailsRow(FullFileName, PipePartSpec, bIsAcadapp);
                if (ExcludeRowTypes == null || (!ExcludeRowTypes.Contains(SpecialRowType.eFileDetails)))
                {
                    RowArray.Insert(0, ssr);
                }

                if (!bIsAcadapp)
                {
                    SpecSheetEditorRow ssrConversionErr = GenerateConversionErrRow(FullFileName);
                    // The conversion-error row is governed by the same eFileDetails exclusion as
                    // the file-details row.
                    if (ExcludeRowTypes == null || (!ExcludeRowTypes.Contains(SpecialRowType.eFileDetails)))
                    {
                        if (ssrConversionErr != null)
                            RowArray.Add(ssrConversionErr);
                    }
                }

                if (bDisplayHeaders)
                {
                    // A header row with empty texts, added only when the settings ask for headers.
                    SpecSheetEditorRow ssrHeader = new SpecSheetEditorRow(SpecialRowType.eHeader, string.Empty, string.Empty, string.Empty);
                    RowArray.Add(ssrHeader);
                }

                // Part types are processed in string-sorted order, which sets the order in which
                // categories and classes are first met.
                var PartTypes = PipePartSpec.GetAvailablePartTypes().Cast<string>().OrderBy(type => type);
                PartsRepository pr = PipePartSpec as PartsRepository;
                if (pr == null)
                {
                    return RowArray;
                }
                PnPDatabase db = pr.Database;
                //If no engineering items then do not process further
                if (pr.SelectParts(HelperUtils.EngineeringItems, string.Empty).NextPart() == null)
                {
                    return RowArray;
                }

                // Refilled for each new class by ProcessConflictPartFamilyIds on the
                // non-bIsAcadapp path and read by GenerateSpecNormalRow.
                ArrayList UnresolvedConflitPartFamilyIds = new ArrayList();
                ArrayList AllConflitPartFamilyIds = new ArrayList();

                // Class-grouping list of the category currently being filled; it is swapped when
                // rows move between categories.
                ArrayList RowCollection = null;
                ArrayList CategoryCollection = new ArrayList();
                // Holds the class names that already have a ClassGrouping in the current
                // RowCollection.
                StringCollection DisplayedCategories = new StringCollection();
                // Every category name met so far, across all part types.
                StringCollection ExistingCategories = new StringCollection();
                // Row list of the class currently being filled; GetRowCollection may repoint it
                // before each insert.
                ArrayList tmpSSR = null;

                foreach (String type in PartTypes)
                {
                    // Types with no parts are skipped, so no query is run for them.
                    Part part = pr.SelectParts(type, string.Empty).NextPart();
                    if (part == null)
                    {
                        continue;
                    }

                    PnPQueryDefinition qdt = GenerateSpecQueryDef(db, type, Filter);
                    PnPQuery pnpQuery = new PnPQuery(db, qdt);
                    pnpQuery.Prepare();

                    PnPDataView dataView = new PnPDataView(pnpQuery);

                    // On the non-bIsAcadapp path this table is used to look up the full row by
                    // RowId and read its class name.
                    var dt = db.Tables[type];

                    foreach (PnPRowView k in dataView)
                    {
                        String ClassName = string.Empty;
                        if (bIsAcadapp)
                        {
                            ClassName = k.ClassName;
                        }
                        else
                        {
                            PnPRow pr1 = dt.Rows.Find(k.RowId);
                            if (pr1 != null)
                            {
                                ClassName = pr1.ClassName;
                            }
                        }

                        String CategoryName = string.Empty;
                        // A null category becomes the empty string, so all such rows form one
                        // category.
                        if (k[HelperUtils.PartCategory] != null)
                        {
                            CategoryName = k[HelperUtils.PartCategory].ToString();
                        }

                        // First sight of a category. With grouping, a separator row and a fresh
                        // class list are made. Without grouping, only the very first category
                        // creates the single shared CategoryGrouping, with a null separator, and
                        // later categories reuse it. Under eNone the class-name list is therefore
                        // not cleared, and a class already seen in another category gets no second
                        // grouping.
                        if (!ExistingCategories.Contains(CategoryName))
                        {
                            ExistingCategories.Add(CategoryName);

                            SpecSheetEditorRow RowValue = null;
                            if (bGroup)
                            {
                                RowValue = new SpecSheetEditorRow(SpecialRowType.eTypeSeperator, CategoryName, CategoryName, CategoryName);
                            }
                            if (bGroup || RowCollection == null)
                            {
                                RowCollection = new ArrayList();
                                CategoryGrouping cg = new CategoryGrouping(CategoryName, RowValue, RowCollection);
                                CategoryCollection.Add(cg);

                                DisplayedCategories.Clear();
                            }
                        }
                        else if (bGroup)
                        {
                            foreach (CategoryGrouping c in CategoryCollection)
                            {
                                if (c.m_sCategoryName == CategoryName && c.m_ALClassGrouping != RowCollection)
                                {
                                    RowCollection = c.m_ALClassGrouping;
                                    DisplayedCategories.Clear();
                                    foreach (ClassGrouping cl in c.m_ALClassGrouping)
                                    {
                                        DisplayedCategories.Add(cl.m_sClassName);
                                    }
                                    tmpSSR = new ArrayList();
                                    break;
                                }
                            }
                        }
                        // A class not yet grouped in this category gets its separator and notes
                        // rows as the start of its row list. On the non-bIsAcadapp path, the
                        // conflict id lists are rebuilt for it.
                        if (!DisplayedCategories.Contains(ClassName))
                        {
                            DisplayedCategories.Add(ClassName);

                            tmpSSR = GenerateClassHeaderRows(pr, PipePartSpec, ClassName, CategoryName);

                            ClassGrouping cg = new ClassGrouping(ClassName, tmpSSR);
                            RowCollection.Add(cg);

                            if (!bIsAcadapp)
                            {
                                UnresolvedConflitPartFamilyIds.Clear();
                                AllConflitPartFamilyIds.Clear();

                                ProcessConflictPartFamilyIds(ref UnresolvedConflitPartFamilyIds, ref AllConflitPartFamilyIds, PipePartSpec, ClassName);
                            }
                        }

                        SpecSheetEditorRow ssr1;
                        if (bIsAcadapp)
                        {
                            // This builder uses the spec sheet units and the native-size flag, and
                            // marks no conflicts or branches.
                            ssr1 = GenerateSpecNormalRow(SSSettings.SpecSheetUnits, k, CategoryName, ClassName, SSSettings.RangeDelimiter, bDisplayNativeSize);
                        }
                        else
                        {
                            // This builder converts sizes to the spec's unit system and flags size
                            // conflicts and branch parts.
                            ssr1 = GenerateSpecNormalRow(PipePartSpec, k, CategoryName, ClassName,
                                                       SSSettings.RangeDelimiter, UnresolvedConflitPartFamilyIds, AllConflitPartFamilyIds);
                        }
                        //Add extra columns as row

                        ssr1.AddAdditionalData(Helper_Column.SpecAdditionalColumns, k, false);
                        if (part != null)
                        {
                            // Adds this type's custom columns, with the flag true, on top of the
                            // standard additional columns added with false.
                            var CustomProps = GetTypeCustomProps(db, type);
                            ssr1.AddAdditionalData(CustomProps.ToArray(), k, true);
                        }

                        // tmpSSR is pointed at the row list of the row's own class, and the new
                        // row is inserted there in long-description order.
                        GetRowCollection(RowCollection, ssr1.ClassName, ref tmpSSR);
                        AddToRowCollection(ref tmpSSR, ssr1);
                    }
                }

                // Sorting and the ClassOrder rewrite happen once, after every type has been
                // processed.
                SortCategoryRowOrder(ref CategoryCollection, ref PipePartSpec);

				// Distinct keeps the first occurrence of rows that SpecSheetEditorRow's equality
				// treats as equal, so the earlier position in the flattened list wins.
				var allRows = new List<SpecSheetEditorRow>(GetRows(RowArray, CategoryCollection).Cast<SpecSheetEditorRow>());
                //Remove duplicate rows
                return new ArrayList(allRows.Distinct().ToArray());
            }
            catch (Exception ex)
            {
                HelperUtils.PrintException(ex, false);
            }
            return RowArray;
        }

        /// <summary>
        /// Only appends, so callers clear both lists first. The call passing true as the second
        /// argument fills the unresolved list, and the call passing false fills the all list.
        /// GenerateSpecNormalRow checks the unresolved list first, so an id found in both is shown
        /// as eConflict.
        /// </summary>
        private static void ProcessConflictPartFamilyIds(ref ArrayList UnresolvedConflitPartFamilyIds, ref ArrayList AllConflitPartFamilyIds,
                                                         PipePartSpecification spec, String ClassName)
        {
            PartUsePriorities partPriority = spec.PartPriorities;

            foreach (KeyValuePair<NominalDiameter, LinkedList<SpecPartReference>> sizeConflict in partPriority.FindSizeConflicts(ClassName, true, false))
            {
                foreach (SpecPartReference partRef in sizeConflict.Value)
                {
                    UnresolvedConflitPartFamilyIds.Add(partRef.PartFamilyId);
                }
            }

            foreach (KeyValuePair<NominalDiameter, LinkedList<SpecPartReference>> sizeConflict in partPriority.FindSizeConflicts(ClassName, false, false))
            {
                foreach (SpecPartReference partRef in sizeConflict.Value)
                {
                    AllConflitPartFamilyIds.Add(partRef.PartFamilyId);
                }
            }
        }

        /// <summary>
        /// Collects the custom columns for one part type: the engineering-items custom properties,
        /// plus this type's columns whose FamilyOrSize attribute is ePartFamily, plus the linear
        /// weight and its unit. The HashSet drops a name that appears in more than one source.
        /// </summary>
        private static HashSet<string> GetTypeCustomProps(PnPDatabase db, string type)
        {
            HashSet<string> ret = new HashSet<string>();
            foreach (var standardProp in Helper_Column.GetCustomPropsFromEnigeeringItemsTable(db, true))
            {
                ret.Add(standardProp);
            }

            PnPTable dt = db.Tables[type];
            foreach (PnPColumn k in dt.Columns)
            {
                if (dt.GetColumnAttribute(k.Name, "FamilyOrSize") == "ePartFamily"
                || k.Name == HelperUtils.LinearWeight
                || k.Name == HelperUtils.LinearWeightUnit)
                {
                    ret.Add(k.Name);
                }
            }
            return ret;
        }

        /// <summary>
        /// Queries one part-type table, leaving out rows whose class name is ValveActuator. The
        /// query is distinct on category, class and PartFamilyId, giving one result row per part
        /// family. Aggregates give the maximum long description and the min and max nominal
        /// diameter and unit across that family's sizes; e.g. sizes 2, 4 and 6 give MinNDValue 2
        /// and MaxNDValue 6. Results are sorted by category, then class.
        /// </summary>
        private static PnPQueryDefinition GenerateSpecQueryDef(PnPDatabase db, string type, string Filter)
        {
            PnPTableQuerySpecification qt =
              new PnPTableQuerySpecification(type, string.Format("{0} <> 'ValveActuator'", HelperUtils.PnPClassName));

            StringCollection ps1Columns = new StringCollection
      {
        PnPDatabase.PnPID,
        HelperUtils.PartCategory,
        HelperUtils.PnPClassName,
        HelperUtils.ShortDescription,
        "PartFamilyId",
        MaxLongDescription,
        MinNDValue,
        MinNDUnits,
        MaxNDValue,
        MaxNDUnits
      };

            // The additional and custom columns are selected so that AddAdditionalData can later
            // read them from each row view.
            ps1Columns.AddRange(Helper_Column.SpecAdditionalColumns);

            HashSet<String> customColumns = GetTypeCustomProps(db, type);
            ps1Columns.AddRange(customColumns.ToArray());

            List<PnPSortItem> sortItems1 = new List<PnPSortItem>();
            sortItems1.Add(new PnPSortItem(HelperUtils.PartCategory, ListSortDirection.Ascending));
            sortItems1.Add(new PnPSortItem(HelperUtils.PnPClassName, ListSortDirection.Ascending));

            StringCollection distinctPropertyNames = new StringCollection();
            distinctPropertyNames.Add(HelperUtils.PartCategory);
            distinctPropertyNames.Add(HelperUtils.PnPClassName);
            distinctPropertyNames.Add("PartFamilyId");

            List<PnPDerivedProperty> derivedProperties1 = new List<PnPDerivedProperty>();
            derivedProperties1.Add(new PnPDerivedProperty(MaxLongDescription,
                                                          new PnPAggregateFunction(AggregateType.eMax, HelperUtils.PartFamilyLongDesc)));
            derivedProperties1.Add(new PnPDerivedProperty(MinNDValue,
                                                          new PnPAggregateFunction(AggregateType.eMin, "NominalDiameter")));
            derivedProperties1.Add(new PnPDerivedProperty(MinNDUnits,
                                                          new PnPAggregateFunction(AggregateType.eMin, "NominalUnit")));
            derivedProperties1.Add(new PnPDerivedProperty(MaxNDValue,
                                                          new PnPAggregateFunction(AggregateType.eMax, "NominalDiameter")));
            derivedProperties1.Add(new PnPDerivedProperty(MaxNDUnits,
                                                          new PnPAggregateFunction(AggregateType.eMax, "NominalUnit")));

            PnPQueryDefinition qd1 = new PnPQueryDefinition(ps1Columns,
                                                            qt,
                                                            derivedProperties1,
                                                            Filter,
                                                            distinctPropertyNames,
                                                            sortItems1);
            return qd1;
        }

        /// <summary>
        /// A configured alias replaces the repository's display name for the class.
        /// </summary>
        private static string GetClassDisplayName(PartsRepository pr, SpecSheetSettings settings, string className)
        {
            string ClassName = pr.GetPartTypeDisplayName(className);

            if (settings.AliasNames.HasAlias(className))
            {
                ClassName = settings.AliasNames.GetAlias(className);
            }

            return ClassName;
        }

        private static SpecSheetEditorRow GenerateFileDetailsRow(string FullFileName, PipePartSpecification PipePartSpec, bool IsAcadApp)
        {
            string SpecDetails = string.Empty;
            string SpecName = string.Empty;

            GetSpecInfo(ref SpecName, ref SpecDetails, FullFileName, PipePartSpec);
            return new SpecSheetEditorRow(SpecName, SpecDetails, IsAcadApp);
        }

        /// <summary>
        /// Returns null when no log file exists, and FetchSpecRows then adds nothing.
        /// </summary>
        private static SpecSheetEditorRow GenerateConversionErrRow(string FullFileName)
        {
            SpecSheetEditorRow ssrConversionErr = null;

            string ErrrorLogFile = GetErrorFileDetails(FullFileName);

            if (!string.IsNullOrEmpty(ErrrorLogFile))
            {
                ssrConversionErr = new SpecSheetEditorRow(ErrrorLogFile, SpecialRowType.eConversionError);
            }

            return ssrConversionErr;
        }

        /// <summary>
        /// Starts a class's row list: its separator row unless grouping is ePartCategory, then its
        /// notes row if a note exists. Normal rows are later inserted only at normal-row positions
        /// or at the end, so these rows stay in front.
        /// </summary>
        private static ArrayList GenerateClassHeaderRows(PartsRepository pr, PipePartSpecification spec, string className, string categoryName)
        {
            ArrayList tmpSSR = new ArrayList();

            string classDisplayname = GetClassDisplayName(pr, spec.SpecSettings, className);
            //ClassSeperatorRow
            SpecSheetEditorRow ClassSeperatorssr = GenerateClassSeperatorRow(spec.SpecSettings, classDisplayname, className, categoryName);
            if (!(spec.SpecSettings.SpecSheetGrouping == PartGrouping.ePartCategory))
            {
                tmpSSR.Add(ClassSeperatorssr);
            }

            SpecSheetEditorRow ssrNotes = GenerateClassNotesRow(className, categoryName, spec);
            if (ssrNotes != null)
            {
                tmpSSR.Add(ssrNotes);
            }
            return tmpSSR;
        }

        private static SpecSheetEditorRow GenerateClassNotesRow(string className, string categoryName, PipePartSpecification spec)
        {
            SpecSheetEditorRow ssrNotes = null;


            string Notes = GetRelatedNotes(className, spec);
            if (!String.IsNullOrEmpty(Notes))
            {
                ssrNotes = new SpecSheetEditorRow(SpecialRowType.eNotes, Notes, className, categoryName);
            }

            return ssrNotes;
        }

        /// <summary>
        /// Classes listed in HiddenNames get an eEmptySeperator row instead of eClassSeperator,
        /// though it still carries the display name.
        /// </summary>
        private static SpecSheetEditorRow GenerateClassSeperatorRow(SpecSheetSettings specsetting, string classDisplayname,
                                                                    string className, string categoryName)
        {
            SpecSheetEditorRow ssr = null;
            if (specsetting.HiddenNames.Contains(className))
            {
                ssr = new SpecSheetEditorRow(SpecialRowType.eEmptySeperator, classDisplayname, className, categoryName);
            }
            else
            {
                ssr = new SpecSheetEditorRow(SpecialRowType.eClassSeperator, classDisplayname, className, categoryName);
            }
            return ssr;
        }

        /// <summary>
        /// Used when bIsAcadapp is true. Nominal sizes are formatted by
        /// NominalDiameter.ToDisplayString using the spec sheet units and the native-size flag. The
        /// row always has eNoConflict and no branch flag, and its last flag is true.
        /// </summary>
        private static SpecSheetEditorRow GenerateSpecNormalRow(Units SpecSheetUnits, PnPRowView k, string CategoryName, string ClassName,
                                                              string RangeDelimiter, bool bDisplayNativeSize)
        {
            string Id = string.Empty;
            string LongDesc = string.Empty;
            string ShortDesc = string.Empty;
            string NominalSize = string.Empty;
            string MaxNominalSize = string.Empty;

            // Absent values stay empty strings instead of being converted from a database null.
            if (!k.IsNull("PartFamilyId"))
            {
                Id = Convert.ToString(k["PartFamilyId"]);
            }
            if (!k.IsNull(MaxLongDescription))
            {
                LongDesc = k[MaxLongDescription].ToString();
            }
            if (!k.IsNull(ShortDescription))
            {
                ShortDesc = k[ShortDescription].ToString();
            }

            var saveCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // Numbers are formatted under the number display culture. The finally block
                // restores the caller's culture even if a cast or conversion throws.
                System.Threading.Thread.CurrentThread.CurrentCulture = GlobalizationService.NumberDisplayCultrulInfo;

                //normal string using absolute unit
                if (!k.IsNull(MinNDUnits) && !k.IsNull(MinNDValue))
                {
                    // The aggregate values must arrive as string and double; any other type
                    // throws, and FetchSpecRows catches the exception.
                    NominalDiameter nd = new NominalDiameter(((string)k[MinNDUnits]), (double)k[MinNDValue]);
                    NominalSize =
                        nd.ToDisplayString(null,
                                            SpecSheetUnits,
                                           bDisplayNativeSize);
                }
                if (!k.IsNull(MaxNDUnits) && !k.IsNull(MaxNDValue))
                {
                    NominalDiameter nd = new NominalDiameter(((string)k[MaxNDUnits]), (double)k[MaxNDValue]);
                    MaxNominalSize =
                        nd.ToDisplayString(null,
                                            SpecSheetUnits,
                                           bDisplayNativeSize);
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saveCulture;
            }

            return new SpecSheetEditorRow(Id, ClassName, CategoryName, NominalSize, RangeDelimiter,
                                        MaxNominalSize, LongDesc, ShortDesc,
                                        SpecSheetEditorRow.PartPriorityType.eNoConflict, false, true);
        }

        /// <summary>
        /// Used on the non-bIsAcadapp path. It reads the same columns as the other builder, but
        /// converts sizes to the spec's unit system and adds conflict and branch state; its last
        /// flag is false.
        /// </summary>
        private static SpecSheetEditorRow GenerateSpecNormalRow(PipePartSpecification PipePartSpec, PnPRowView k, string CategoryName, string ClassName,
                                                              string RangeDelimiter, ArrayList UnresolvedConflitPartFamilyIds, ArrayList AllConflitPartFamilyIds)
        {
            string Id = string.Empty;
            string LongDesc = string.Empty;
            string ShortDesc = string.Empty;
            string NominalSize = string.Empty;
            string MaxNominalSize = string.Empty;

            if (!k.IsNull("PartFamilyId"))
            {
                Id = Convert.ToString(k["PartFamilyId"]);
            }
            if (!k.IsNull(MaxLongDescription))
            {
                LongDesc = k[MaxLongDescription].ToString();
            }
            if (!k.IsNull(ShortDescription))
            {
                ShortDesc = k[ShortDescription].ToString();
            }

            //normal string using absolute unit
            string displayunit = string.Empty;
            // US units show imperial sizes and metric units show metric sizes; any other setting
            // leaves the display unit empty.
            if (PipePartSpec.SpecSettings.SpecSheetUnits == Units.eUnitsUS)
            {
                displayunit = NominalDiameter.Imperial;
            }
            else if (PipePartSpec.SpecSettings.SpecSheetUnits == Units.eUnitsMetric)
            {
                displayunit = NominalDiameter.Metric;
            }

            var saveCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = GlobalizationService.NumberDisplayCultrulInfo;

                if (!k.IsNull(MinNDUnits) && !k.IsNull(MinNDValue))
                {
                    NominalSize = HelperUtils.ValueToDisplayString(new NominalDiameter(((string)k[MinNDUnits]), ((double)k[MinNDValue])), displayunit);
                }
                if (!k.IsNull(MaxNDUnits) && !k.IsNull(MaxNDValue))
                {
                    MaxNominalSize = HelperUtils.ValueToDisplayString(new NominalDiameter(((string)k[MaxNDUnits]), (double)k[MaxNDValue]), displayunit);
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saveCulture;
            }

			// Example: an id in the unresolved list gives eConflict; one only in the all list
			// gives eConflictResolved; any other id gives eNoConflict.
			var PriorityType = SpecSheetEditorRow.PartPriorityType.eNoConflict;
			if (UnresolvedConflitPartFamilyIds.Contains(Id))
			{
				PriorityType = SpecSheetEditorRow.PartPriorityType.eConflict;
			}
			else if (AllConflitPartFamilyIds.Contains(Id))
			{
				PriorityType = SpecSheetEditorRow.PartPriorityType.eConflictResolved;
			}

			bool bBranch = false;
            //Get all branch part family ids
            foreach (BranchSymbol branchSymbol in PipePartSpec.BranchTable.BranchSymbols)
            {
                // The row counts as a branch part if any reference in any branch symbol has its
                // family id. The break leaves only the inner loop, but once set, bBranch stays
                // true.
                foreach (BranchPartReference branchPartRef in branchSymbol.BranchPartReferences)
                {
                    if (branchPartRef.PartReference.PartFamilyId != Id)
                    {
                        continue;
                    }
                    else
                    {
                        bBranch = true;
                        break;
                    }
                }
            }

            return new SpecSheetEditorRow(Id, ClassName, CategoryName, NominalSize, RangeDelimiter,
                                        MaxNominalSize, LongDesc, ShortDesc,
											PriorityType, bBranch, false);
		}

		/// <summary>
		/// Inserts Row before the first normal row whose LongDesc compares greater than or equal to
		/// it, ordinal and ignoring case; special rows are skipped. Example: [separator, "Elbow",
		/// "Tee"] plus "Flange" gives [separator, "Elbow", "Flange", "Tee"]. An equal description
		/// goes before the existing one; a null list is ignored.
		/// </summary>
		private static void AddToRowCollection(ref ArrayList RowCollection, SpecSheetEditorRow Row)
        {
            if (RowCollection == null)
            {
                return;
            }

            if (RowCollection.Count >= 0)
            {
                int NewRowPosition = -1;
                for (int i = 0; i < RowCollection.Count; i++)
                {
                    SpecSheetEditorRow tmpSSR = RowCollection[i] as SpecSheetEditorRow;
                    if (tmpSSR.SpecialRow != SpecialRowType.eNormalRow)
                    {
                        continue;
                    }
                    int isGreater = String.Compare(tmpSSR.LongDesc, Row.LongDesc, StringComparison.OrdinalIgnoreCase);
                    if (isGreater >= 0)
                    {
                        NewRowPosition = i;
                        break;
                    }
                }
                // No normal row sorted at or after the new one, so it is appended.
                if (NewRowPosition < 0 || NewRowPosition >= RowCollection.Count)
                {
                    RowCollection.Add(Row);
                }
                else
                {
                    RowCollection.Insert(NewRowPosition, Row);
                }
            }
        }

        /// <summary>
        /// Keeps RowCollection when its first row already belongs to className. Otherwise it
        /// repoints it to the row list of the class grouping with that name. If no grouping
        /// matches, RowCollection is left as it was.
        /// </summary>
        private static void GetRowCollection(ArrayList ClassCollection, string className, ref ArrayList RowCollection)
        {
            if (ClassCollection == null)
            {
                return;
            }

            // An empty list, such as the fresh one FetchSpecRows makes on switching category,
            // always falls through to the search.
            if (RowCollection.Count > 0)
            {
                SpecSheetEditorRow tmpSSR = RowCollection[0] as SpecSheetEditorRow;
                if (tmpSSR != null)
                {
                    if (className == tmpSSR.ClassName)
                    {
                        return;
                    }
                }
            }

            foreach (object o in ClassCollection)
            {
                ClassGrouping cg = o as ClassGrouping;
                if (cg != null && className == cg.m_sClassName)
                {
                    RowCollection = cg.m_ALSpecSheetRows;
                    return;
                }
            }
        }
    }
}
