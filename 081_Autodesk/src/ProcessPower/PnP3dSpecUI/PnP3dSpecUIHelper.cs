/*
 * Static helpers that the spec UI uses to reach the current plant project's piping part, its spec
 * files and the AutoCAD editor. FetchPartRows reads a part family from a spec into PartRow objects
 * ordered by nominal diameter and marks which rows are the spec default. GetAveragePartSizeRow
 * then picks a representative row from that list, using ConvertStringSizeToDouble to turn
 * fractional inch sizes into numbers. FetchSpectSheetRowString summarises a family's size range
 * from the spec database, and ShowParts selects parts in the drawing. The insert and palette
 * methods only pass their arguments on to PnP3dSpecCheckUpdateUtilMgd or to native exports in
 * PnP3dPartTool.dll. A process-wide environment variable switches dynamic tool palettes on or off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDSpecUI;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
   internal class PnP3dSpecUIHelper
   {
      private static CheckingUpdateProgressDlg m_progressDlg = null;
      /// <summary>
      /// Process-wide state shared by every caller of this static class; nothing here resets it.
      /// </summary>
      public static InsertCmdParameter ParameterForInsert = new InsertCmdParameter();
      public static bool IsInsertCmdInternal = false;
      // the PipingProject name in the current project file.
      public static string PipingProjectPartName = "Piping";

      public static string CurrentSpec
      {
         get { return PnP3dSpecCheckUpdateUtilMgd.CurrentSpec; }
      }

      public static PipingProject PlantProjectPart
      {
         get 
         {
            // Null when no project is open, or when the part under PipingProjectPartName is not a
            // PipingProject.
            if (Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject == null)
               return null;
            return Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts[PipingProjectPartName] as PipingProject;
         }
      }

      private static PartsRepository.PartsRepository ProjectPipingRepository
      {
         get
         {
            // Null when there is no 3D data links manager for the project.
            DataLinksManager3d linksManager = PnPSpecUIHelper.ProjectDataLinksManager3d;
            if (linksManager == null)
               return null;
            return linksManager.ProjectPartsRepository;
         }
      }

      /// <summary>
      /// True only while a progress dialog is held and reports itself canceled; with m_progressDlg
      /// null this always reads false.
      /// </summary>
      public static bool IsProgressDlgCanceled
      {
         set
         {
         }
         get
         {
            if (m_progressDlg != null && m_progressDlg.IsCanceled == true)
            {
               return true;
            }
            return false;
         }
      }
      /// <summary>
      /// Puts the first ShowPartCount parts of the row into the active editor's implied (pickfirst)
      /// selection and redraws the screen. Each PartIdArray entry must be a
      /// PnP3dSpecCheckValueItem. The method returns quietly with nothing selected when the count
      /// is zero or when the project, piping part, links manager or active document is missing.
      /// </summary>
      public static void ShowParts(DimensionUpdateRow dimensionUpdateRow)
      {
         if (dimensionUpdateRow.ShowPartCount == 0)
            return;

         Autodesk.ProcessPower.ProjectManager.PlantProject proj = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject;
         if (proj == null)
            return;
         Autodesk.ProcessPower.ProjectManager.Project pipingPart =
            (Autodesk.ProcessPower.ProjectManager.Project)proj.ProjectParts[PipingProjectPartName];
         if (pipingPart == null)
            return;

         Autodesk.ProcessPower.DataLinks.DataLinksManager linksMgr = pipingPart.DataLinksManager;
         if (linksMgr == null)
            return;

         DataLinks.PpObjectIdArray ppObjIdArr = new DataLinks.PpObjectIdArray();
         // Sized to ShowPartCount, so PartIdArray must hold at least that many items.
         ObjectId[] objIds = new ObjectId[dimensionUpdateRow.ShowPartCount];

         for (int i = 0; i < dimensionUpdateRow.ShowPartCount; i++)
         {
            ObjectId partObjectId = (dimensionUpdateRow.PartIdArray[i] as PnP3dSpecCheckValueItem).PartObjectId;
            DataLinks.PpObjectId ppObjId = linksMgr.MakeAcPpObjectId(partObjectId);
            ppObjIdArr.AddLast(ppObjId);

            objIds[i] = partObjectId;
         }

         // Use AutoCAD editor function to select the part
         Document doc = Application.DocumentManager.MdiActiveDocument;
         if (doc == null)
            return;
         Editor ed = doc.Editor;
         if (ed != null)
         {
            // Replaces the current pickfirst set with exactly these object ids.
            ed.SetImpliedSelection(objIds);
            ed.UpdateScreen();
         }
         return;
      }

      /// <summary>
      /// True when strDerivedTable is listed among the derived tables of strBaseTable in the piping
      /// project's database. Empty names, no open project or no piping part give false.
      /// </summary>
      public static bool IsPipeProjectPartType(string strDerivedTable, string strBaseTable)
      {
         if (string.IsNullOrEmpty(strDerivedTable) || string.IsNullOrEmpty(strBaseTable))
            return false;

         Autodesk.ProcessPower.ProjectManager.PlantProject proj = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject;
         if (proj == null)
            return false;
         Autodesk.ProcessPower.ProjectManager.Project pipingPart =
            (Autodesk.ProcessPower.ProjectManager.Project)proj.ProjectParts[PipingProjectPartName];
         if (pipingPart == null)
            return false;

         // Short-circuits when the base table exists but the derived one does not, before the
         // database's table list is read.
         if (pipingPart.DataLinksManager.HasTable(strBaseTable) &&
            !pipingPart.DataLinksManager.HasTable(strDerivedTable))
            return false; // valve table not defined for this project

         DataObjects.PnPDatabase projDataBase = pipingPart.DataLinksManager.GetPnPDatabase();
         if (projDataBase == null)
            return false;
         StringCollection strCollection = projDataBase.Tables[strBaseTable].DerivedTables;
         if (strCollection == null)
            return false;
         return strCollection.Contains(strDerivedTable);
      }

      /// <summary>
      /// Builds a one-line summary such as "min TO max  description" for one part family in the
      /// named spec. It queries the spec's PipeRunComponent table, grouped by class name and family
      /// id and filtered to that family, with count, min and max aggregates. It returns an empty
      /// string when the spec name is empty, the spec cannot be opened, the table is missing, or
      /// the grouping gives anything other than exactly one row.
      /// </summary>
      public static string FetchSpectSheetRowString(string partFamilyId, string specName)
      {
         string strRowStr = string.Empty;
         if (string.IsNullOrEmpty(specName))
            return strRowStr;

         string strSpecFileName = PlantProjectPart.GetSpecFileName(specName);
         PipePartSpecification PipePartSpec = null;
         try
         {
            // Open failures are swallowed here and show up as a null spec, which leads to an empty
            // result.
            PipePartSpec = PipePartSpecification.OpenSpecification(strSpecFileName, false);
         }
         catch (System.Exception)
         {
         }

         if (PipePartSpec == null)
            return strRowStr;

         PnPDatabase projDataBase = PipePartSpec.Database;
         if (projDataBase == null)
            return strRowStr;
         // Spec sheet rows are read from this table only.
         string strTable = "PipeRunComponent";
         if (projDataBase == null || projDataBase.Tables.Contains(strTable) == false)
            return strRowStr;

         PnPTableQuerySpecification tablequeryspec =
            new PnPTableQuerySpecification(strTable, (string)null);

         StringCollection Queryresult = new StringCollection();
         Queryresult.Add(HelperUtils.PnPClassName);
         Queryresult.Add(HelperUtils.PartSizeLongDesc);
         Queryresult.Add("PartFamilyId");
         Queryresult.Add("Minimum Nominal Diameter Size");
         Queryresult.Add("Minimum Nominal Diameter Units");
         Queryresult.Add("Maximum Nominal Diameter Size");
         Queryresult.Add("Maximum Nominal Diameter Units");

         List<PnPDerivedProperty> DerivedSelectPropertyList = new List<PnPDerivedProperty>();
         // Aggregates added on top of the plain columns. Because of the group-by, each
         // class/family pair collapses into one row carrying its part count and the smallest and
         // largest nominal diameter and unit.
         DerivedSelectPropertyList.Add(new PnPDerivedProperty("Quantity",
            new PnPAggregateFunction(AggregateType.Count, string.Empty)));
         DerivedSelectPropertyList.Add(new PnPDerivedProperty("Minimum Nominal Diameter Size",
            new PnPAggregateFunction(AggregateType.Min, "NominalDiameter")));
         DerivedSelectPropertyList.Add(new PnPDerivedProperty("Minimum Nominal Diameter Units",
            new PnPAggregateFunction(AggregateType.Min, "NominalUnit")));
         DerivedSelectPropertyList.Add(new PnPDerivedProperty("Maximum Nominal Diameter Size",
            new PnPAggregateFunction(AggregateType.Max, "NominalDiameter")));
         DerivedSelectPropertyList.Add(new PnPDerivedProperty("Maximum Nominal Diameter Units",
            new PnPAggregateFunction(AggregateType.Max, "NominalUnit")));

         StringCollection groupeby = new StringCollection();
         groupeby.Add(HelperUtils.PnPClassName);
         groupeby.Add("PartFamilyId");
         // partFamilyId must parse as a Guid: the Guid constructor throws on any other text, and
         // this method does not catch that.
         string strWhole = string.Format("PartFamilyId={0}",
            PnPDatabase.ToSQLLiteral(new Guid(partFamilyId)));

         PnPQueryDefinition qr = new PnPQueryDefinition(Queryresult,
            tablequeryspec, DerivedSelectPropertyList, strWhole, groupeby, null);

         PnPQuery queryobj = new PnPQuery(projDataBase, qr);

         // Prepare must run before the data view is built over the query.
         queryobj.Prepare();
         PnPDataView dataview = new PnPDataView(queryobj);

         // Two or more rows mean the family spans more than one class name, so no single summary
         // is produced.
         if (dataview.Count > 1 || dataview.Count == 0)
            return strRowStr;

         PnPRowView rowView = dataview[0] as PnPRowView;
         string strDescr = rowView[HelperUtils.PartSizeLongDesc].ToString();
         string strMinNomDgr = string.Empty, strMaxNomDgr = string.Empty;
         // Each end of the range is formatted only when both its unit and size are non-null;
         // otherwise that end stays empty but the separator is still written.
         if (!rowView.IsNull("Minimum Nominal Diameter Units") && !rowView.IsNull("Minimum Nominal Diameter Size"))
         {
            strMinNomDgr = (new NominalDiameter((string)rowView["Minimum Nominal Diameter Units"],
               (double)rowView["Minimum Nominal Diameter Size"])).ToDisplayString(null);
         }
         if (!rowView.IsNull("Maximum Nominal Diameter Units") && !rowView.IsNull("Maximum Nominal Diameter Size"))
         {
            strMaxNomDgr = (new NominalDiameter((string)rowView["Maximum Nominal Diameter Units"],
                  (double)rowView["Maximum Nominal Diameter Size"])).ToDisplayString(null);
         }
         // For a family running from 2 to 6 inches this gives the display form of 2, the localized
         // separator, the display form of 6, two spaces and the long description.
         strRowStr = strMinNomDgr + LocalResources.IDS_SPEC_UI_HELPER_TO + strMaxNomDgr + "  " + strDescr;
         return strRowStr;
      }

      /// <summary>
      /// Same summary, taken from the spec currently active in the check/update utility.
      /// </summary>
      public static string FetchSpectSheetRowString(string partFamilyId)
      {
         return FetchSpectSheetRowString(partFamilyId, CurrentSpec);
      }

      public static void UpdateGraphicData(PnP3dSpecCheckValueItem item)
      {
         PnP3dSpecCheckUpdateUtilMgd.UpdateParts(item);
      }

      /// <summary>
      /// Reads every part of one family from the spec's EngineeringItems and returns PartRow
      /// objects in ascending nominal-diameter order, each carrying a spec-default flag. Errors
      /// while iterating keep the rows collected so far. Errors before iteration starts are printed
      /// and give an empty list.
      /// </summary>
      public static ArrayList FetchPartRows(PipePartSpecification PipePartSpec, string PartFamilyId,
         bool bDisplayNativeSize)
      {
         ArrayList PartSizeFamliy = new ArrayList();
         PartQueryResults partquery = null;
         try
         {
            partquery = PipePartSpec.SelectPartsByFamilyGuid("EngineeringItems", PartFamilyId);

            Part specpart = null;
            Dictionary<NominalDiameter, LinkedList<SpecPartReference>> ConflictSizes = null;
            try
            {
               while ((specpart = partquery.NextPart()) != null)
               {
                  bool specdefault = false;
                  // Size conflicts are looked up once, using the first part's type, and reused for
                  // every later part.
                  if (ConflictSizes == null && PipePartSpec.PartPriorities != null)
                  {
                     ConflictSizes =
                        PipePartSpec.PartPriorities.FindSizeConflicts(specpart.PartType, false, false);
                  }

                  // With no priorities or no conflicts, every row in the family is marked as
                  // default.
                  if (ConflictSizes == null || ConflictSizes.Count < 1)
                  {
                     specdefault = true; // if no conflict, select the first one as spec default
                  }
                  else if (PipePartSpec.PartPriorities.PartUsePriorites.Contains(specpart.PartType,
                     specpart.NominalDiameter))
                  {
                     // When conflicts exist, a part is default only if the priority entry for its
                     // type and diameter lists this family first in its use order.
                     PartTypeUsePriority parttypepriority =
                        PipePartSpec.PartPriorities.PartUsePriorites[specpart.PartType, specpart.NominalDiameter];
                     // if a priority defined, the spec default should be defined as first one
                     if (parttypepriority.PartFamilyUseOrder.Count > 0 &&
                        (parttypepriority.PartFamilyUseOrder[0] as SpecPartReference).PartFamilyId.Equals(PartFamilyId))
                     {
                        specdefault = true;
                     }
                  }
                  // we need to sort the array according to NominalDiameter somehow... insert in place
                  int i = 0;
                  // Insertion into the sorted list: it stops at the first row with a larger
                  // diameter. Existing rows 1, 2, 4 and a new 3 give i = 2, so the list becomes 1,
                  // 2, 3, 4. An equal diameter lands after the rows already there, so parts of the
                  // same size keep their query order.
                  while (i < PartSizeFamliy.Count)
                  {
                     PartRow rref = PartSizeFamliy[i] as PartRow;
                     if (rref != null)
                     {
                        if (rref.Part.NominalDiameter.Value > specpart.NominalDiameter.Value)
                           break;

                        ++i;
                     }
                  }
                  PartSizeFamliy.Insert(i, new PartRow(specpart, specdefault, bDisplayNativeSize,
                     PipePartSpec.SpecSettings.SpecSheetUnits)); ;
               }
            }
            catch (System.Exception)
            {
            }
            finally
            {
               // The part query is disposed even when iteration throws.
               if (partquery != null)
                  partquery.Dispose();
            }
         }
         catch (System.Exception ex)
         {
            HelperUtils.PrintException(ex, true);
         }
         return PartSizeFamliy;
      }

      /// <summary>
      /// The insert methods below only forward to the managed check/update utility, which carries
      /// out the insertion.
      /// </summary>
      public static void InsertSpecPartIntoModel(string specName, string partType,
       string partFamilyId, string size, string guid)
      {
         PnP3dSpecCheckUpdateUtilMgd.InsertInModel(specName, partType, partFamilyId,
            size, guid);
      }

      public static void InsertSpecPartIntoModel(Part part)
      {
         PnP3dSpecCheckUpdateUtilMgd.InsertInModel(part);
      }

      public static void InsertSpecPipeIntoModel(string specName, string size)
      {
         PnP3dSpecCheckUpdateUtilMgd.InsertPipeInModel(specName, size);
      }

      public static void InsertSpecPipeIntoModelByFamilyId(string specName, string size, string FamilyId)
      {
         PnP3dSpecCheckUpdateUtilMgd.InsertPipeInModelByFamilyId(specName, size, FamilyId);
      }

      public static void InsertSpecPipeIntoModelByGuid(string specName, string guid)
      {
         PnP3dSpecCheckUpdateUtilMgd.InsertPipeInModel(specName, guid);
      }

       /// <summary>
       /// Native exports from PnP3dPartTool.dll take UTF-16 strings, use the cdecl convention and
       /// return a one-byte bool. The wrappers below discard that result.
       /// </summary>
       [System.Runtime.InteropServices.DllImport("PnP3dPartTool.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
       [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
       private static extern bool AddSpecPartByGuidToToolPalette(string strSpecName, string strGuid);

      public static void AddSpecPartToToolPalette(string strSpecName, string strGuid)
      {
         AddSpecPartByGuidToToolPalette(strSpecName, strGuid);
      }

       [System.Runtime.InteropServices.DllImport("PnP3dPartTool.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
       [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
       private static extern bool AddSpecPartByPartIdToToolPalette(string strSpecName, Int64 partId);

      /// <summary>
      /// The int part id is widened to the 64-bit parameter the native export expects.
      /// </summary>
      public static void AddSpecPartToToolPalette(string strSpecName, int partId)
      {
         AddSpecPartByPartIdToToolPalette(strSpecName, partId);
      }

       [System.Runtime.InteropServices.DllImport("PnP3dPartTool.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
       [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
       private static extern bool CreatePaletteFromSpec(string strSpecName);

      public static void Create3DToolPaletteSpec(string strSpecName)
      {
         CreatePaletteFromSpec(strSpecName);
      }

      /// <summary>
      /// Convert strings of the following formats to double number as approximated
      /// 2 1/2
      /// 1 3/4
      /// 3/8
      /// 1
      /// </summary>
      /// <param name="sz"></param>
      /// <returns></returns>
      public static double ConvertStringSizeToDouble(string sz)
      {
         // Null, empty or unparseable input returns 0, so callers cannot tell a bad size from a
         // zero size.
         if (string.IsNullOrEmpty(sz))
            return 0;

         // Whole numbers and decimals such as "1" or "1.5" are parsed directly with the current
         // culture.
         if (sz.Contains("/") == false)
         {
            double result = 0;
            try
            {
               result = Convert.ToDouble(sz);
            }
            catch (System.Exception)
            {
               return 0;
            }
            return result;
         }

         int idx = -1;
         string szWholeNumber = string.Empty;
         // Splits at the first space into a whole part and a fraction. For "2 1/2", szWholeNumber
         // is "2" and sz becomes "1/2".
         if (sz.Contains(" "))
         {
            idx = sz.IndexOf(' ');
            szWholeNumber = sz.Substring(0, idx);
            sz = sz.Substring(idx + 1, sz.Length - idx - 1); // string remainings
            idx = -1;
         }

         //szFraction = 1/2
         idx = sz.IndexOf('/');
         // For "1/2" the numerator is "1" and the denominator "2". "2 1/2" therefore yields 2 +
         // 0.5 = 2.5, and "3/8" yields 0.375. A zero denominator gives infinity, not an exception,
         // because the division is on doubles.
         string szNumerator = sz.Substring(0, idx);
         string szDenominator = sz.Substring(idx + 1, sz.Length - idx - 1);

         double dNumerator = 0, dDenominator = 0, dWholeNumber = 0, dResult = 0;
         try
         {
            if (!string.IsNullOrEmpty(szWholeNumber))
            {
               dWholeNumber = Convert.ToDouble(szWholeNumber);
            }
            dNumerator = Convert.ToDouble(szNumerator);
            dDenominator = Convert.ToDouble(szDenominator);

            dResult = dWholeNumber + dNumerator / dDenominator;
         }
         catch (System.Exception)
         {
            return 0;
         }

         return dResult;
      }

      /// <summary>
      /// Picks the row whose numeric nominal diameter is closest to the mean of the distinct
      /// diameters. Rows with sizes 1, 2, 2 and 6 give distinct values 1, 2 and 6, a mean of 3, and
      /// the first row of size 2. A null list returns null.
      /// </summary>
      public static PartRow GetAveragePartSizeRow(ArrayList PartSizeFamliy)
      {
         if (PartSizeFamliy == null)
            return null;
         PartRow averageSizeRow = null;
         double sum = 0;
         Dictionary<double, PartRow> dictPartSizeRows = new Dictionary<double, PartRow>();
         foreach (PartRow rw in PartSizeFamliy)
         {
            // Quote marks around the display string are trimmed so a value like 2 1/2" parses as
            // 2.5.
            double nominalDia = PnP3dSpecUIHelper.ConvertStringSizeToDouble((rw.NominalDiameter).Trim('"'));
            // Only the first row of each size counts, so repeated sizes neither skew the mean nor
            // replace the chosen row.
            if (dictPartSizeRows.ContainsKey(nominalDia) == false)
            {
               sum += nominalDia;
               dictPartSizeRows.Add(nominalDia, rw);
            }

         }

         double average = 0;
         // An empty list gives 0/0 = NaN. No distance then compares below minDist, so the result
         // is null.
         average = sum / dictPartSizeRows.Count;

         double minDist = 10000000;
         foreach (double nominalDia in dictPartSizeRows.Keys)
         {
            // A strict comparison keeps the earlier key when two sizes are equally far from the
            // mean.
            if (Math.Abs(nominalDia - average) < minDist)
            {
               minDist = Math.Abs(nominalDia - average);
               averageSizeRow = dictPartSizeRows[nominalDia];
            }
         }

         return averageSizeRow;
      }

      /// <summary>
      /// True only when a document is active, the current drawing belongs to the current project,
      /// and the project name reported for it equals PipingProjectPartName, ignoring case.
      /// </summary>
      public static bool DoesDocumentRunCheck()
      {
         if (Application.DocumentManager.MdiActiveDocument == null)
            return false;

         string sProjectName, sFileName;
         DwgProject projIndex =
            PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(out sProjectName, out sFileName);
         if (projIndex == DwgProject.Yes &&
            string.Compare(sProjectName, PnP3dSpecUIHelper.PipingProjectPartName, StringComparison.OrdinalIgnoreCase) == 0)
            return true;
         else
            return false;
      }
        private static string DynamicTPEnvVarName = "PlantDynamicToolPalette";
        /// <summary>
        /// Reads the dynamic tool palette setting from the environment. An unset variable is
        /// written as "1" and counts as on; "0" reads as off. Text that does not parse as a 16-bit
        /// integer leaves the default, on.
        /// </summary>
        public static bool IsDynamicTPEnvVarOn()
        {
            bool bIsDynamicOn = true; // default value;
            StringBuilder szVar = new StringBuilder();
            CommonUIUtils.acedGetEnv(DynamicTPEnvVarName, szVar);
            if (string.IsNullOrEmpty(szVar.ToString()))
            {
                CommonUIUtils.acedSetEnv(DynamicTPEnvVarName, "1"); // default to On
            }
            else
            {
                try
                {
                    bIsDynamicOn = (Convert.ToInt16(szVar.ToString()) > 0);
                }
                catch
                {

                }
            }
            return bIsDynamicOn;
        }

        /// <summary>
        /// Writes the value as given, with no check that IsDynamicTPEnvVarOn can parse it later.
        /// </summary>
        public static void SetDynamicEnvVar(string value)
        {
            CommonUIUtils.acedSetEnv(DynamicTPEnvVarName, value);
        }

        /// <summary>
        /// Native palette builders and removers. Unlike the string-taking imports, the
        /// parameterless ones declare neither a character set nor a calling convention.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("PnP3dPartTool.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool CreateDynamicPaletteFromSpec(string strSpecName);

        [System.Runtime.InteropServices.DllImport("PnP3dPartTool.dll")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool CreateDynamicPipeSupportsPalette();

        [System.Runtime.InteropServices.DllImport("PnP3dPartTool.dll")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool CreateDynamicInstrumentsPalette();

        [System.Runtime.InteropServices.DllImport("PnP3dPartTool.dll")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool RemoveDynamicPalette();

        [System.Runtime.InteropServices.DllImport("PnP3dPartTool.dll")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool RemoveDynamicPipeSupportsPalette();

        [System.Runtime.InteropServices.DllImport("PnP3dPartTool.dll")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool RemoveDynamicInstrumentsPalette();

        /// <summary>
        /// Win32 SetFocus; returns the handle of the window that previously had focus.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern System.IntPtr SetFocus(System.IntPtr hWnd);
   }
}
