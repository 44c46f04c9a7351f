/*
 * Lets the user choose a valve body family from a catalog and map actuator parts onto ranges of
 * that family's nominal sizes, previewing each mapping and writing the result back to the catalog.
 * Selecting a family runs InitializeGridView, which clears the size lists and calls PrepairValues.
 * PrepairValues walks the family's valve bodies, asks the repository for the actuators that match
 * each size, and groups consecutive matches into ValveFamilyItem rows with a Min and Max size. The
 * same items are held in valveItems, for Save, and wrapped as ValveOperatorMapRow objects in
 * m_MappingDataContext, the grid's data context. minSizeRange and maxSizeRange hold the distinct
 * sizes and feed both the grid's size choices and the gap check behind the error marker. Add,
 * Remove and cell edits change the rows in place and rerun that check, while Apply saves and then
 * rebuilds the rows from the catalog.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Markup;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using System.IO;
using System.Collections.Generic;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using System.Windows.Controls;
using System.ComponentModel;
using Autodesk.ProcessPower.PnP3dContentMgd;
using System.Collections;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public partial class ValveOperatorMappingWindow : Window, IComponentConnector
    {
        /// <summary>
        /// Entry in PartFamilyList that pairs a family id from GetPartFamilies with its
        /// description, which is both the displayed text and the sort key.
        /// </summary>
        public class FamilyItem
        {
            private string familyId;

            public string FamilyId
            {
                get { return familyId; }
                set { familyId = value; }
            }
            private string familyDesc;

            public string FamilyDesc
            {
                get { return familyDesc; }
                set { familyDesc = value; }
            }
        }
        /// <summary>
        /// Supplies the parts repository and the file name, and GetPartsRepository dereferences it,
        /// so nearly every method needs it non-null even though the constructor checks it only for
        /// the spec name.
        /// </summary>
        private CatalogFileObject catalogFileObject = null;
        /// <summary>
        /// Distinct nominal diameters of the selected family's valve bodies, sorted ascending once
        /// PrepairValues finishes; MissedActuatorSizes treats each index as one size slot.
        /// </summary>
        private List<double> minSizeRange = new List<double>();
        /// <summary>
        /// Receives the same values in the same order as minSizeRange, so after a build both lists
        /// are equal; they are handed to each row separately as MinSource and MaxSource.
        /// </summary>
        private List<double> maxSizeRange = new List<double>();
        private Part selectedPart = null;
        /// <summary>
        /// Actuator parts, looked up by the size record id read from each matched actuator (see
        /// GetActuatorFromCache).
        /// </summary>
        private Dictionary<string, Part> allActuators = null;
        /// <summary>
        /// Sorted, de-duplicated actuator descriptions offered to every row as its choice list.
        /// </summary>
        private List<string> m_allActuatorDescs = new List<string>();
        /// <summary>
        /// "guid_size" keys gathered by GetActuator; cleared at each rebuild.
        /// </summary>
        List<string> actId = new List<string>();
        private Dictionary<string, string> allValves = null;
        /// <summary>
        /// Valve-to-actuator map entries for the current valve body family, loaded once per build
        /// and passed to every GetActuator call.
        /// </summary>
        private List<ValveActuatorMapEntry> actRes = null;
        /// <summary>
        /// Holds the same objects as the rows' VFItem; Add and Remove change both lists so that
        /// Save writes what the grid shows.
        /// </summary>
        private List<ValveFamilyItem> valveItems = null;
        /// <summary>
        /// Must be set before GetAllActuatorDescs runs, because it filters actuators by this value.
        /// </summary>
        private FamilyType domain = FamilyType.eNone;
        private Bitmap m_PreviewImage;
        /// <summary>
        /// One instance for the window's whole life; InitMappingData clears and refills it instead
        /// of replacing it, so the grid binding stays valid.
        /// </summary>
        private BindingList<ValveOperatorMapRow> m_MappingDataContext = new BindingList<ValveOperatorMapRow>();
        public enum ColumnType { eMin, eMax, eSize };

        /// <summary>
        /// The order matters: controls must exist before InitializeComponentEx fills and preselects
        /// the family list, and the grid can only be built once a family is selected.
        /// </summary>
        public ValveOperatorMappingWindow(CatalogFileObject catalogFileObject, string longDesc, Part selectedPart)
        {
            InitializeComponent();
            InitializeComponentEx(catalogFileObject, longDesc, selectedPart);
            InitializeGridView();

            InitWindowTracker();
        }

        private void InitWindowTracker()
        {
            Services.Tracker.Track(this);
        }

        /// <summary>
        /// Fills the family list, preselects the family of selectedPart when one is given, wires
        /// the selection handler, and shows the spec name.
        /// </summary>
        private void InitializeComponentEx(CatalogFileObject catalogFileObject, string longDesc, Part selectedPart)
        {
            this.Icon = HelperUtils.loadIcon(PnPAcExeBrandRes.Resourses.SEAppIco);
            this.selectedPart = selectedPart;
            SaveToCatalog.Visibility = System.Windows.Visibility.Hidden;

            this.catalogFileObject = catalogFileObject;
            allValves = GetPartFamilies();
            foreach (KeyValuePair<string, string> item in allValves)
            {
                FamilyItem curItem = new FamilyItem() { FamilyId = item.Key, FamilyDesc = item.Value };
                PartFamilyList.Items.Add(curItem);
                if (selectedPart != null)
                {
                    // Family ids are compared ignoring case.
                    if (string.Compare(item.Key, selectedPart.PartFamilyID, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The selection is set while the window is still being built, before the
                        // handler is attached below, so the grid is built only once, by the
                        // constructor.
                        PartFamilyList.SelectedItem = curItem;
                    }
                }
            }
            PartFamilyList.SelectionChanged += new SelectionChangedEventHandler(PartFamilyList_SelectionChanged);

            PartFamilyList.DisplayMemberPath = "FamilyDesc";
            // Sorting is applied to the view, so the preselected item stays selected whatever
            // order the families were added in.
            PartFamilyList.Items.SortDescriptions.Add(
                new SortDescription("FamilyDesc", ListSortDirection.Ascending));

            if (catalogFileObject != null)
            {
                // The catalog name is the second-to-last piece: "C:\Specs\Steel.cat" splits into
                // "C:", "Specs", "Steel", "cat", giving "Steel".
                char[] seperators = { '\\', '.' };
                string[] catalog = catalogFileObject.FileName.Split(seperators);
                SpecName.Text = string.Format(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_VM_SPEC_NAME, catalog[catalog.Length - 2]);
            }

            SaveToCatalog.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns the actuators the repository matches for one valve size string and records each
        /// guid/size pair once in actId.
        /// </summary>
        private Part[] GetActuator(string nd, List<ValveActuatorMapEntry> actRes)
        {
            Part[] res = Helper.GetMatchActuatorsForVavle(GetPartsRepository(),nd,actRes);
            foreach (Part item in res)
            {
                string curId = string.Format("{0}_{1}", item.PartGuid, nd);
                if (!(actId.Contains(curId)))
                {
                    actId.Add(curId);
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// The size lists must be cleared first: PrepairValues only adds sizes not yet present, so
        /// a rebuild after a family change or Apply would otherwise keep the previous family's
        /// sizes.
        /// </summary>
        private void InitializeGridView()
        {
            minSizeRange.Clear();
            maxSizeRange.Clear();
            actId.Clear();

            if (!PrepairValues())
            {
                return;
            }
            // Selecting index 0 raises the grid's selection change when a row exists, which loads
            // the preview and refreshes the error marker.
            OperatorGridView.DataContext = m_MappingDataContext;
            if (OperatorGridView.DataContext != null)
            {
                OperatorGridView.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reports read-only if the catalog file, or its companion file with
        /// PipePartSpecification.DataFileExtension, exists and carries the read-only attribute;
        /// missing files count as writable.
        /// </summary>
        private bool IsFileReadOnly(string FileName)
        {
            if (File.Exists(FileName) &&
                (File.GetAttributes(FileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                return true;
            }

            string metaDataName = Path.ChangeExtension(FileName, PipePartSpecification.DataFileExtension);
            if (File.Exists(metaDataName) &&
                (File.GetAttributes(metaDataName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rows are built in query order, with curItem tracking the last row created. Example:
        /// sizes 2 and 3 match actuator A and size 4 matches B. At size 2, A is new, giving row A
        /// [2,2]. At size 3, A is already known and its row has no neighbours, so SetValue widens
        /// it to [2,3]. At size 4, B is new, giving row B [4,4].
        /// </summary>
        private bool PrepairValues()
        {
            Part part = null;
            ValveFamilyItem curItem = null;
            FamilyItem curFamily = PartFamilyList.SelectedItem as FamilyItem;
            List<string> actuators = new List<string>();
            valveItems = new List<ValveFamilyItem>();

            if (curFamily != null)
            {
                // Loaded first because GetAllActuatorDescs and AddNewItem's cache lookup both read
                // it.
                allActuators = GetAllActuatorDesc();
                //step 1: get all valvebody familyid records in eValveBody table
                PartQueryResults pqr = GetValveQueryResults(curFamily.FamilyId);
                //step 2: get valveacuatormap in same property with valve body
                string fileName = string.Empty;
                // The out value is the first valve body's geometry domain string, which is turned
                // into the family type below; a family without valve bodies aborts the build with
                // an exception.
                string valveBodyId = GetValveBodyFamilyId(curFamily.FamilyId, out fileName);
                if (string.IsNullOrEmpty(valveBodyId))
                {
                    throw new Exception("ValveBodyFamilyId is empty.");
                }
                domain = Helper.GetPartFamilyType(fileName);
                m_allActuatorDescs = GetAllActuatorDescs();
                // new Guid throws a FormatException if the family id is not in guid form.
                actRes = GetPartsRepository().SelectValveActuatorMapEntries(new Guid(valveBodyId)).ToList();
                
                while ((part = pqr.NextPart()) != null)
                {
                    // The numeric size drives the ranges, while the NominalDiameter property's
                    // string form is what actuators are matched against.
                    double nd = part.NominalDiameter.Value;
                    Part[] actTmps = GetActuator(part[HelperUtils.NominalDiameter].ToString(), actRes);
                    foreach (Part actTmp in actTmps)
                    {
                        string actuatorId = actTmp[HelperUtils.SizeRecordId].ToString();
                        //<background>(va-op) for current valve, different op sizes may match same actuatorid; 
                        //if current actuatorId exist. new item not to create, but change the min/max of last item / or add new keeping current valve
                        if (!actuators.Contains(actuatorId))
                        {
                            // AddNewItem replaces curItem through ref, so later sizes extend the
                            // row just created.
                            AddNewItem(part, ref curItem, actuators, part.NominalDiameter.Value, actTmp, actuatorId);
                        }
                        else
                        {
                            if (curItem != null)
                            {
                                int index = valveItems.IndexOf(curItem);
                                List<ValveFamilyItem> lastItems = valveItems.Where(s
                                    => s.Actuator[HelperUtils.PartSizeLongDesc].ToString() ==
                                    curItem.ActuatorDesc).ToList();
                                ValveFamilyItem preItem, postItem;
                                // An out-of-range index throws, and the catch turns that into "no
                                // neighbour", so the first and last rows get null here.
                                try
                                {
                                    preItem = valveItems[index - 1];
                                }
                                catch
                                {
                                    preItem = null;
                                }
                                try
                                {
                                    postItem = valveItems[index + 1];
                                }
                                catch
                                {
                                    postItem = null;
                                }
                                // With no neighbour on either side, the current row is the only
                                // one, so it simply widens.
                                if (preItem == null && postItem == null)
                                {
                                    SetValue(part, curItem, nd);
                                }
                                else
                                {
                                    // The row is widened when any check ties it to this actuator's
                                    // description; only when none applies does a new row start for
                                    // this size, so an earlier row is not stretched over sizes
                                    // mapped elsewhere.
                                    bool isProc = false;
                                    if (preItem != null && preItem.ActuatorDesc == curItem.ActuatorDesc)
                                    {
                                        isProc = true;
                                        SetValue(part, curItem, nd);
                                    }
                                    if (postItem != null && preItem.ActuatorDesc == curItem.ActuatorDesc)
                                    {
                                        isProc = true;
                                        SetValue(part, curItem, nd);
                                    }
                                    if (actTmp[HelperUtils.PartSizeLongDesc].ToString() == curItem.ActuatorDesc)
                                    {
                                        isProc = true;
                                        SetValue(part, curItem, nd);
                                    }
                                    if (isProc == false)
                                    {
                                        AddNewItem(part, ref curItem,actuators, nd, actTmp, actuatorId);
                                    }
                                }
                            }
                        }
                    }

                    // Each size enters both lists once; their order here is query order until the
                    // sort below.
                    if (!minSizeRange.Contains(nd))
                    {
                        minSizeRange.Add(nd);
                        maxSizeRange.Add(nd);
                    }
                }

                // Rows are made before the sort, but they hold references to the same list
                // objects, so they see the sorted sizes.
                InitMappingData(valveItems);
                minSizeRange.Sort();
                maxSizeRange.Sort();
                actuators.Sort();
            }

            // Always returns true; failures surface as exceptions instead.
            return true;
        }

        private PartQueryResults GetValveQueryResults(string partFamilyId)
        {
            return GetPartQueryResults(HelperUtils.ValveBody, partFamilyId);
        }

        /// <summary>
        /// Returns the family id stored on the first valve body found and passes out its geometry
        /// domain; both are empty strings when the family has no part.
        /// </summary>
        private string GetValveBodyFamilyId(string inputFamilyId, out string str_domain)
        {
            str_domain = string.Empty;
            Part part = GetPartsRepository().SelectPartsByFamilyGuid(HelperUtils.ValveBody, inputFamilyId).NextPart();
            if (part == null)
            {
                return string.Empty;
            }
            string valueBodyFamilyId = part[HelperUtils.PartFamilyId].ToString();
            str_domain = part.Geometry.Domain;
            return valueBodyFamilyId;
            
        }

        /// <summary>
        /// Rebuilds the bound rows from valveItems in order.
        /// </summary>
        private BindingList<ValveOperatorMapRow> InitMappingData(List<ValveFamilyItem> valveItems)
        {
            m_MappingDataContext?.Clear();
            foreach (ValveFamilyItem row in valveItems)
            {
                m_MappingDataContext.Add(Convert2VOMR(row));
            }
            return m_MappingDataContext;
        }

        /// <summary>
        /// Every row shares the same size lists and description list, and UpdateAction sends
        /// actuator edits in the grid to UpdateActuator.
        /// </summary>
        private ValveOperatorMapRow Convert2VOMR(ValveFamilyItem vi)
        {
            if(vi == null)
            {
                return null;
            }
            return new ValveOperatorMapRow
            {
                VFItem = vi,
                MinSource = minSizeRange,
                MaxSource = maxSizeRange,
                CurrentActuator = GetActuatorDesc(vi),
                AllActuators = m_allActuatorDescs,
                UpdateAction = (item, newValue) => UpdateActuator(item, newValue)
            };
        }

        /// <summary>
        /// Reloads the valve bodies inside the item's current Min..Max range, switches the item to
        /// the actuator whose description matches the chosen text, and previews the first body with
        /// it.
        /// </summary>
        private void UpdateActuator(object VFIitem, object newValue)
        {
            var item = VFIitem as ValveFamilyItem;
            item.ValveBodies = GetAllValveBodies(item.ValveFamilyId, item.Min, item.Max);
            var kvp = allActuators.First((p) => GetActuatorFullDesc(p.Value) == newValue.ToString());
            item.Actuator = kvp.Value;
            if (item.ValveBodies.Count > 0)
            {
                // Update the preview image
                string bodyTmp = item.ValveBodies[0][HelperUtils.ContentGeometryTemplate].ToString();
                string actuatorTmp = item.Actuator[HelperUtils.ContentGeometryTemplate].ToString();
                UpdatePreviewImage(bodyTmp, actuatorTmp);
            }
        }

        /// <summary>
        /// The fallback description is computed before the null check, so allActuators must be
        /// non-empty even when vi is given.
        /// </summary>
        private string GetActuatorDesc(ValveFamilyItem vi)
        {
            string actOutput = GetActuatorFullDesc(allActuators.First().Value);
            if (vi == null)
            {
                return actOutput;
            }
            return vi.ActuatorDesc;
        }

        /// <summary>
        /// Keeps one entry per description. When the valve domain is eNone, only actuators whose
        /// own domain also maps to eNone are kept. An empty result throws, and the list is sorted
        /// ignoring case.
        /// </summary>
        private List<string> GetAllActuatorDescs()
        {
            List<string> AllActuatorDescs = new List<string>();
            foreach (var acutator in allActuators)
            {
                string desc = GetActuatorFullDesc(acutator.Value);
                if (!AllActuatorDescs.Contains(desc))
                {
                    if ((domain != FamilyType.eNone) ||
                        (Helper.GetPartFamilyType(acutator.Value.Geometry.Domain) == FamilyType.eNone))
                    {
                        AllActuatorDescs.Add(desc);
                    }
                }
            }
            if (AllActuatorDescs.Count == 0)
            {
                throw new Exception(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_VOMH_NO_ACTUATORS);
            }
            AllActuatorDescs.Sort(StringComparer.CurrentCultureIgnoreCase);
            return AllActuatorDescs;
        }

        //adjust min,max size in valveItems, append valve body list
        private void SetValue(Part part, ValveFamilyItem vItem, double size)
        {
            // size may be 0.0
            if (vItem.Max < size)
            {
                // Example: a row of [2,3] given size 4 becomes [2,4], and given size 1 becomes
                // [1,3].
                vItem.Max = size;
            }
            // A negative Min is treated as unset, so the first size offered replaces it.
            if (vItem.Min > size || vItem.Min < 0)
            {
                vItem.Min = size;
            }
            vItem.ValveBodies.Add(part);
        }

        //add a new item in valveItems,and update actuator sizerecid list
        private void AddNewItem(Part part, ref ValveFamilyItem vItem, List<string> actuators, double size, Part actTmp, string actuatorId)
        {
            // Records the actuator id as seen, then starts a row with Min = Max = size and this
            // valve body. Actuator stays null if the id is not among allActuators.
            string actOpDesc = actTmp[HelperUtils.PartSizeLongDesc].ToString();
            if (!actuators.Contains(actuatorId))
            {
                actuators.Add(actuatorId);
            }
            vItem = new ValveFamilyItem();
            vItem.ValveFamilyLongDesc = part[HelperUtils.PartFamilyLongDesc].ToString();
            vItem.ValveFamilyId = part[HelperUtils.PartFamilyId].ToString();
            vItem.ActuatorDesc = actOpDesc;
            vItem.Max = size;
            vItem.Min = size;
            vItem.ValveBodies = new List<Part>();
            vItem.ValveBodies.Add(part);
            vItem.Actuator = GetActuatorFromCache(actuatorId);
            valveItems.Add(vItem);
        }

        private PartQueryResults GetPartQueryResults(string tableName, string guid)
        {            
            return GetPartsRepository().SelectPartsByFamilyGuid(tableName, guid);
        }

        private Dictionary<string, string> GetPartFamilies()
        {
            return Helper.FetchAllValveFamilyNames(GetPartsRepository(), HelperUtils.ValveBody, false);
        }

        private Dictionary<string, Part> GetAllActuatorDesc()
        {
           return Helper.FetchAllActuatorDesc(GetPartsRepository());
        }

        /// <summary>
        /// Returns null for an unknown id; the grid selection handler checks Actuator before
        /// building a preview.
        /// </summary>
        private Part GetActuatorFromCache(string actuatorId)
        {
            if (allActuators.ContainsKey(actuatorId))
            {
                return allActuators[actuatorId];
            }
            return null;
        }

        private PartsRepository.PartsRepository GetPartsRepository()
        {
            return catalogFileObject.PartsRepository;
        }

        private string GetActuatorFullDesc(Part part)
        {
            return part[HelperUtils.PartSizeLongDesc].ToString();
        }

        private void UpdateErrorMsgTooltip()
        {
            // Pending cell edits are committed first, so the check sees the row's latest Min and
            // Max.
            this.OperatorGridView.CommitEdit();
            if (MissedActuatorSizes(out string missedActuatorSizes))
            {
                string msg = string.Format(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_VM_MISS_OPERATOR,
                    missedActuatorSizes);
                ErrorMsgContainer.Visibility = Visibility.Visible;
                ErrorMsgContainer.ToolTip = msg;
            }
            else
            {
                ErrorMsgContainer.Visibility = Visibility.Hidden;
                ErrorMsgContainer.ToolTip = null;
            }
        }

        private void UpdatePreviewImage(string bodyTmp, string actuatorTmp)
        {
            string filePath = PnP3dACPAdapter.getValveImage(bodyTmp, actuatorTmp);
            
            SetPreviewImage(filePath);
        }

        /// <summary>
        /// Marks every size index covered by some row's Min..Max range, then joins runs of
        /// uncovered indexes into ranges. Example: sizes [2,3,4,6,8] with rows [2,3] and [6,6]
        /// leave indexes 2 and 4, giving "4,\n8". A single row [2,2] leaves 1..4, giving "3 - 8".
        /// </summary>
        private bool MissedActuatorSizes(out string output)
        {
            output = string.Empty;
            List<List<string>> unmatchedActSizes = new List<List<string>>();
            List<string> segment = null;
            // Holds boxed ints; Contains and Remove compare them by value.
            ArrayList tempLeftValueBinary = new ArrayList();
            for (int i = 0; i < minSizeRange.Count; i++)
            {
                tempLeftValueBinary.Add(i);
            }
            foreach (var vfItem in m_MappingDataContext)
            {
                double min = vfItem.VFItem.Min;
                double max = vfItem.VFItem.Max;
                int minIndex = minSizeRange.IndexOf(min);
                int maxIndex = minSizeRange.IndexOf(max);
                for (int j = minIndex; j <= maxIndex; j++)
                {
                    if (tempLeftValueBinary.Contains(j))
                    {
                        tempLeftValueBinary.Remove(j);
                    }
                }
            }
            // Consecutive uncovered indexes build one segment, and a covered index closes it.
            for (int i = 0; i < maxSizeRange.Count; ++i)
            {
                if (tempLeftValueBinary.Contains(i))
                {
                    segment ??= new List<string>();
                    segment.Add(minSizeRange[i].ToString());
                }
                else
                {
                    if (segment != null)
                    {
                        unmatchedActSizes.Add(segment);
                        segment = null;
                    }
                }
            }
            // Closes a run that reaches the largest size.
            if (segment != null)
            {
                unmatchedActSizes.Add(segment);
            }

            // Each run prints as "min - max", or as a single value when it covers one size, with
            // runs joined by a comma and a newline.
            foreach (List<string> item in unmatchedActSizes)
            {
                var min = item.First();
                var max = item.Last();
                if (!string.IsNullOrEmpty(output))
                {
                    output += ",\n";
                }
                if (min != max)
                {
                    output += string.Format("{0} - {1}", min, max);
                }
                else
                {
                    output += string.Format("{0}", min);
                }
            }
            
            return unmatchedActSizes.Count > 0;
        }

        /// <summary>
        /// Returns the family's valve bodies whose size lies within [min, max] inclusive, keeping
        /// only the first body found for each distinct size.
        /// </summary>
        private List<Part> GetAllValveBodies(string partFamilyId, double min, double max)
        {
            PartQueryResults pqr = GetPartsRepository().SelectPartsByFamilyGuid(HelperUtils.ValveBody, partFamilyId);
            Part part;
            List<Part> res = new List<Part>();
            while ((part = pqr.NextPart()) != null)
            {
                if (part.NominalDiameter.Value >= min)
                {
                    if (part.NominalDiameter.Value <= max)
                    {
                        if (res.Where(s => s.NominalDiameter.CompareTo(part.NominalDiameter) ==0).Count()==0)
                        {
                            res.Add(part);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Needs a selected family with an id. Writes valveItems and the size list only when
        /// neither catalog file is read-only; otherwise it shows a message and returns false, so
        /// callers keep the window and its edits.
        /// </summary>
        private bool Save()
        {
            bool canBeSaved = true;
            string guid = string.Empty;
            FamilyItem curFamily = PartFamilyList.SelectedItem as FamilyItem;
            if (curFamily != null && !string.IsNullOrEmpty(curFamily.FamilyId))
            {
                guid = curFamily.FamilyId;
            }
            else
            {
                return false;
            }
            if (!IsFileReadOnly(catalogFileObject.FileName))
            {
                new ValveOperatorMappingMgd(GetPartsRepository(), valveItems, minSizeRange, guid, SnCManager).SaveToCatalog();
            }
            else
            {
                canBeSaved = false;
                System.Windows.MessageBox.Show(
                    string.Format(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_FILE_READ_ONLY_CANNOT_SAVE,
                    catalogFileObject.FileName));
            }

            return canBeSaved;
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("ValveOperatorMappingDialog");
        }

        /// <summary>
        /// Clears the image source before disposing the previous bitmap, and keeps the new bitmap
        /// so the next call can dispose it. A missing or empty path leaves the preview blank.
        /// </summary>
        private void SetPreviewImage(string filePath)
        {
            this.PreviewImg.Source = null;
            
            if (m_PreviewImage != null)
            {
                m_PreviewImage.Dispose();
                m_PreviewImage = null;
            }
            
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                m_PreviewImage = new Bitmap(filePath);
                PreviewImg.Source = HelperUtils.loadBitmap(m_PreviewImage);
            }
            else
            {
                PreviewImg.Source = null;
            }
        }

        #region events handlers
        /// <summary>
        /// Supplied by the caller and passed on to ValveOperatorMappingMgd when saving.
        /// </summary>
        public SnCManager SnCManager { get; set; }

        private void OperatorGridView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Events that only remove a selection carry no added row and are ignored.
            if (e.AddedItems == null || e.AddedItems.Count == 0) { return; }
            var row = e.AddedItems[0] as ValveOperatorMapRow;
            if (row == null) { return; }
            var curVOMRItem = row.VFItem;
            if (curVOMRItem != null)
            {
                if (curVOMRItem.ValveBodies.Count > 0 && curVOMRItem.Actuator != null)
                {
                    // Update the preview image
                    string bodyTmp = curVOMRItem.ValveBodies[0][HelperUtils.ContentGeometryTemplate].ToString();
                    string actuatorTmp = curVOMRItem.Actuator[HelperUtils.ContentGeometryTemplate].ToString();
                    UpdatePreviewImage(bodyTmp, actuatorTmp);
                }
                // Lists the sizes inside the row's range: with sizes [2,3,4,6] and a row of [3,4],
                // it shows 3 and 4.
                PreviewSizes.ItemsSource = minSizeRange.Where(p => p >= curVOMRItem.Min && p <= curVOMRItem.Max);
                PreviewSizes.SelectedIndex = 0;
            }
            UpdateErrorMsgTooltip();
        }

        private void PartFamilyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes are ignored while the window is not the active one.
            if (this.IsActive)
            {
                InitializeGridView();
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (Save())
            {
                this.Close();
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // After a successful save, the rows are rebuilt from the catalog so the grid shows
            // what was stored; a failed save leaves the edits in place.
            if (Save())
            {
                InitializeGridView();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                InvokeHelp();
            }
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }


        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // No actuator can be assigned, so no row is added.
            if (allActuators.Count == 0)
            {
                System.Windows.MessageBox.Show(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_VOMH_NO_ACTUATORS);
                return;
            }

            FamilyItem curFamily = PartFamilyList.SelectedItem as FamilyItem;
            if (curFamily != null)
            {
                ValveFamilyItem curItem = new ValveFamilyItem();
                // The new row takes the first entries of the sorted size lists, so it covers the
                // smallest size, and it uses the first actuator.
                curItem.Max = maxSizeRange[0];
                curItem.Min = minSizeRange[0];
                curItem.ValveFamilyLongDesc = curFamily.FamilyDesc;
                curItem.ValveFamilyId = curFamily.FamilyId;
                curItem.Actuator = allActuators.First().Value;
                curItem.ActuatorDesc = curItem.Actuator[HelperUtils.PartSizeLongDesc].ToString();
                curItem.ValveBodies = GetAllValveBodies(curItem.ValveFamilyId, curItem.Max, curItem.Min);

                // Added to both lists so that Save and the grid stay in step.
                valveItems.Add(curItem);
                m_MappingDataContext.Add(Convert2VOMR(curItem));
            }
            UpdateErrorMsgTooltip();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            ValveOperatorMapRow curItem = OperatorGridView.SelectedItem as ValveOperatorMapRow;
            if (curItem != null)
            {
                // Removed from both lists, and the gap check reruns so the marker reflects the
                // lost range.
                valveItems.Remove(curItem.VFItem);
                m_MappingDataContext.Remove(curItem);
                UpdateErrorMsgTooltip();
            }
        }

        private void OperatorGridView_CurrentCellChanged(object sender, EventArgs e)
        {
            // Reruns the gap check on every cell move, so the error marker follows edits as they
            // are made.
            UpdateErrorMsgTooltip();
        }
        #endregion
    }
}
