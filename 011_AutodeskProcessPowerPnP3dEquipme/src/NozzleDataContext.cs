/*
 * Backs the editing view of one nozzle on an equipment by reading its NozzleInfo from the parent
 * EquipmentDataContext by index and exposing subtype, unit, size, end type and pressure class as
 * bindable selections. Each selection setter raises change notices for the lists that depend on
 * it. The EndTypes, PartSizes and PressureClasses getters query the Nozzle part table and may
 * correct the current selection as they do so, and PartsCollection combines all selections into
 * catalog rows. Setting Part writes the chosen size record into the nozzle and drops the cached
 * location parameters, which LocationParameters rebuilds on its next read. InitializeCurrent must
 * run before these selections are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.AcPp3dObjectsUtils;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PnP3dEquipmentUI.Properties;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnPCommonDbx;

/** \addtogroup PnP3dEquipmentUIManaged
 *  \{
 */
namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
	/// <summary>
	/// Data context for a single nozzle of an equipment.
	/// </summary>
	public class NozzleDataContext: DataContext, IComparable
	{
		/// <summary>
		/// Owning equipment context; it supplies the equipment type, the sibling nozzle list,
		/// subtype lookup and the equipment object id.
		/// </summary>
		protected EquipmentDataContext m_equipment;

		protected NozzleInfo m_nozzleInfo;
		/// <summary>
		/// Zero-based position of this nozzle in the equipment type's Nozzles list, fixed at
		/// construction.
		/// </summary>
		protected int m_subindex;

		protected FormattedParameterInfo m_focusedParameter;
		protected FormattedParameterInfo m_lineParameter;
		/// <summary>
		/// Lazily built cache behind LocationParameters; setting it to null forces a rebuild on the
		/// next read.
		/// </summary>
		protected List<FormattedParameterInfo> m_parameters;
		/// <summary>
		/// Filled only when TagProperties is read; buildTag does nothing while it is still null.
		/// </summary>
		protected FormatField[] m_tagFormatFields;

		protected NozzleTypeHelper m_nozzleType;

		protected string m_partSize;
		protected string m_endType;
		protected string m_pressureClass;
		protected string m_selectedUnit;
		protected ResultRow m_selectedRow;
		/// <summary>
		/// Guards InitializeCurrent so the catalog retrieval for this nozzle runs once per context.
		/// </summary>
		protected bool m_bRetrievedFromCatalog;

		public const string NozzleTableName = "Nozzle";
		public const string PressureClassName = "PressureClass";

		/// <summary>
		/// Only the parent, the index and the NozzleInfo are set here; the selection fields and
		/// m_nozzleType stay unset until InitializeCurrent or the NozzleType setter fills them.
		/// </summary>
		public NozzleDataContext(EquipmentDataContext parent, int index)
		{
			m_equipment = parent;
			m_subindex = index;

            m_nozzleInfo = m_equipment.EquipmentType.Nozzles[m_subindex];
            m_bRetrievedFromCatalog = false;
		}

		public NozzleTypeHelper NozzleType
		{
			get  { return m_nozzleType; }
			set
			{
				if (m_nozzleType != value)
				{
					m_nozzleType = value;

					// reset EndType to PL when user changes nozzle type to straight from bend/ferrule
					// reset EndType to original value when user changes nozzle type to bend/ferrule from straight
					if (string.Compare(m_nozzleType.GlobalName, "StraightNozzle", StringComparison.OrdinalIgnoreCase) == 0
						&& string.Compare(m_endType, "BV", StringComparison.OrdinalIgnoreCase) == 0)
					{
						m_endType = "PL";
						NotifyPropertyChanged("EndType");
					}
					else if (!string.IsNullOrEmpty(m_nozzleInfo.NozzleEndType)
						&& string.Compare(m_endType, "PL", StringComparison.OrdinalIgnoreCase) == 0)
					{
						m_endType = m_nozzleInfo.NozzleEndType;
						NotifyPropertyChanged("EndType");
					}

					// A new subtype changes the filter of every catalog query, so all dependent
					// lists are re-announced and their getters may re-pick the size, end type and
					// pressure class.
					NotifyPropertyChanged("PartSizes");
					NotifyPropertyChanged("EndTypes");
					NotifyPropertyChanged("PressureClasses");
					NotifyPropertyChanged("PartsCollection");
				}
			}
		}

		public string PartSubType
		{
			// This is the subtype currently chosen in the editor, used to filter catalog queries;
			// it can differ from NozzleInfo.PartSubType until a Part is chosen.
			get  { return m_nozzleType.GlobalName; }
		}

        /// <summary>
        /// Tests the subtype of the applied nozzle part (NozzleInfo), not the pending NozzleType
        /// choice, by a case-insensitive search for "straight"; a null subtype gives false.
        /// </summary>
        public bool IsStraightNozzle
        {
            get
            {
                bool iret = false;
                if (NozzleInfo != null)
                {
                    string strST = NozzleInfo.PartSubType;
                    if (strST != null && strST.ToLower().Contains("straight"))
                    {
                        iret = true;
                    }
                }

                return iret;
            }
        }

        /// <summary>
        /// Same test as IsStraightNozzle with "bent"; a subtype naming neither gives false from
        /// both.
        /// </summary>
        public bool IsBentNozzle
        {
            get
            {
                bool iret = false;
                if (NozzleInfo != null)
                {
                    string strST = NozzleInfo.PartSubType;
                    if (strST != null && strST.ToLower().Contains("bent"))
                    {
                        iret = true;
                    }
                }

                return iret;
            }
        }

        public string EndType
		{
			get { return m_endType; }
			set
			{
				if (m_endType != value)
				{
					m_endType = value;

					// The pressure class query filters by end type, and the parts query by both,
					// so only those two lists are re-announced.
					NotifyPropertyChanged("PressureClasses");
					NotifyPropertyChanged("PartsCollection");
				}
			}
		}

		public string PartSize
		{
			get  { return m_partSize; }
			set
			{
				if (m_partSize != value)
				{
					m_partSize = value;

					// Only the parts query uses the size, so no other list needs refreshing.
					NotifyPropertyChanged("PartsCollection");
				}
			}
		}

		public string PartUnit
		{
			get  { return m_selectedUnit; }
			set
			{
				if (m_selectedUnit != value)
				{
					m_selectedUnit = value;

					// Every catalog query filters by NominalUnit, so all four dependent lists are
					// re-announced.
					NotifyPropertyChanged("PartSizes");
					NotifyPropertyChanged("EndTypes");
					NotifyPropertyChanged("PressureClasses");
					NotifyPropertyChanged("PartsCollection");
				}
			}
		}

		public string PressureClass
		{
			get  { return m_pressureClass; }
			set
			{
				if (m_pressureClass != value)
				{
					m_pressureClass = value;

					NotifyPropertyChanged("PartsCollection");
				}
			}
		}

		public int ParentNozzleIndex
		{
			// Reads and writes NozzleInfo directly; no value is cached in this context.
			get { return m_nozzleInfo.ParentPortIndex; }
			set
			{
			    if(m_nozzleInfo.ParentPortIndex != value)
                {
                    m_nozzleInfo.ParentPortIndex = value;

                    NotifyPropertyChanged("Location");
                    NotifyPropertyChanged("PreviewImage");
                }
			}
		}

		public int StraightNozzleCaseIndex
		{
			// Reports 1 only when the stored case index is exactly 1, so a stored -1 or 2 reads as
			// 0; the setter stores whatever it is given.
			get  { return (m_nozzleInfo.AlignCaseIndex == 1) ? 1 : 0; }
			set
			{
				if (m_nozzleInfo.AlignCaseIndex != value)
				{
					m_nozzleInfo.AlignCaseIndex = value;

					NotifyPropertyChanged("Location");
					NotifyPropertyChanged("PreviewImage");
				}
			}
		}

		public ResultRow Part
		{
			get { return m_selectedRow; }
			set
			{
				if (m_selectedRow != value)
				{
					m_selectedRow = value;

					// A null Part or a row without a SizeRecordId leaves the nozzle's part
					// unchanged while the selection itself is still cleared or replaced.
					object srid = (m_selectedRow != null) ? m_selectedRow.Row["SizeRecordId"] : null;
					if (srid != null)
					{
                        UIWrapper.m_EquipmentHelper.SetNozzlePart(m_equipment.EquipmentType, m_nozzleInfo,
							srid.ToString());
					}
					// reset parent nozzle index if a non-straight nozzle still refers to a parent nozzle
                    if (m_equipment.Nozzles.Exists(
                        delegate(NozzleDataContext p) { return (p.NozzleInfo.PortIndex == m_nozzleInfo.ParentPortIndex &&  p.NozzleInfo.PortIndex > 0); })
                        && !m_nozzleInfo.PartSubType.ToLower().Contains("straight"))
					{
						m_nozzleInfo.ParentPortIndex = -1;
						m_equipment.CurrentNozzleLocation = (int)NozzleLocation.Coaxial;
					}
					// reset parameter list
					if (m_parameters != null)
					{
						// The new part can bring a different parameter set, so the cache is
						// discarded and LocationParameters rebuilds it on the next read.
						m_parameters.Clear();
						m_parameters = null;
					}

					NotifyPropertyChanged("IsStraightNozzle");
					NotifyPropertyChanged("Part");
					NotifyPropertyChanged("LongDescription");
					NotifyPropertyChanged("LocationParameters");
					NotifyPropertyChanged("PreviewImage");
				}
			}
		}

		/// <summary>
		/// Returns a new list on each read, so bindings that compare by reference see a change
		/// every time.
		/// </summary>
		public List<NozzleTypeHelper> NozzleTypes
		{
			get
			{
				List<NozzleTypeHelper> nozzleTypes = new List<NozzleTypeHelper>();

				// if the nozzle tag rule doesn't specify the subtypes, initialize it to straight and bend
				List<NozzleType> subTypeRule = m_nozzleInfo.NozzleTypes;
				if (subTypeRule == null || subTypeRule.Count == 0)
				{
					string[] allSubTypes = {
						"StraightNozzle",
						"BentNozzle",
						"VentNozzle",
						"ManHandWay"
					};

					foreach (string subtype in allSubTypes)
					{
						nozzleTypes.Add(new NozzleTypeHelper(m_equipment, subtype));
                    }
				}
				else
				{
					foreach (NozzleType subtype in subTypeRule)
					{
						NozzleTypeHelper helper = new NozzleTypeHelper(m_equipment, subtype.PartSubType);
						// Duplicate rule entries are dropped through List.Contains, so the
						// de-duplication depends on how NozzleTypeHelper defines equality.
						if (!nozzleTypes.Contains(helper))
						{
							nozzleTypes.Add(helper);
						}
					}
				}

				return nozzleTypes;
			}
		}

		public List<string> EndTypes
		{
			get
			{
				List<string> endTypes = new List<string>();

				List<NozzleType> subTypeRule = m_nozzleInfo.NozzleTypes;
				if (subTypeRule == null || subTypeRule.Count == 0)
				{
					// Without a subtype rule, the choices come from the distinct non-null EndType
					// values in the Nozzle table for the current subtype and unit.
					PartsRepository.PartsRepository repository = UIWrapper.GetRepository();

					// search for "available" EndTypes from the table, if the rule doesn't specify them
					const string END_TYPE_COLUMN = "EndType";

					PnPTable partTable = repository.GetPartTable(NozzleTableName);
					StringCollection selectColumns = new StringCollection(); selectColumns.Add(END_TYPE_COLUMN);
					string where = String.Format("{0}={1} AND {2}={3}", "PartSubType", PnPDatabase.ToSQLLiteral(PartSubType), "NominalUnit", PnPDatabase.ToSQLLiteral(m_selectedUnit));
					DataTable validEndTypes = partTable.SelectDistinct(selectColumns, where, null);

					foreach (DataRow row in validEndTypes.Rows)
					{
						if (!row.IsNull(END_TYPE_COLUMN))
						{
							endTypes.Add(row[END_TYPE_COLUMN].ToString());
						}
					}
				}
				else
				{
					foreach (NozzleType subtype in subTypeRule)
					{
                        // With a rule, its end types are used as listed, without any catalog
                        // lookup, keeping only the first copy of each value.
                        if (!endTypes.Contains(subtype.EndType))
                        {
							endTypes.Add(subtype.EndType);
						}
					}
				}

				endTypes.Sort();

				// Reading this list also repairs the selection: an end type missing from the list
				// is replaced by the nozzle's own end type if listed, else by the first sorted
				// entry, else by an empty string. For example, with ["FL","PL"], a current "BV"
				// and a nozzle default "WN", the selection becomes "FL".
				if (!endTypes.Contains(m_endType))
				{
					string defaultET = m_nozzleInfo.NozzleEndType ?? String.Empty;
					if (!endTypes.Contains(defaultET))
					{
						defaultET = (endTypes.Count == 0) ? String.Empty : endTypes[0];
					}

					if (defaultET != m_endType)
					{
						m_endType = defaultET;

						NotifyPropertyChanged("EndType");
					}
				}

				return endTypes;
			}
		}

		public List<string> PartSizes
		{
			get
			{
				// Sizes are displayed in the project's current nominal-diameter unit regardless of
				// the unit they are stored in.
				Units ndUnit = (Units)ProjectUnits.CurrentNDUnit;

				PartsRepository.PartsRepository repository = UIWrapper.GetRepository();

				const string ND_COLUMN = "NominalDiameter";
				const string ND_UNIT_COLUMN = "NominalUnit";

				PnPTable partTable = repository.GetPartTable(NozzleTableName);
				StringCollection selectColumns = new StringCollection(); selectColumns.Add(ND_COLUMN); selectColumns.Add(ND_UNIT_COLUMN);
				string where = String.Format("{0}={1} AND {2}={3}", "PartSubType", PnPDatabase.ToSQLLiteral(PartSubType), "NominalUnit", PnPDatabase.ToSQLLiteral(m_selectedUnit));
				DataTable allSizes = partTable.SelectDistinct(selectColumns, where, null);

				// find available (size, unit) pairs
				ArrayList allND = new ArrayList();
				foreach (DataRow row in allSizes.Rows)
				{
					if (!row.IsNull(ND_COLUMN) && !row.IsNull(ND_UNIT_COLUMN))
					{
						// Rows missing either the diameter or its unit are skipped; the diameter
						// column is cast straight to double.
						allND.Add(new NominalDiameter(row[ND_UNIT_COLUMN].ToString(), (double)row[ND_COLUMN]));
					}
				}
				allND.Sort();

				// convert them to nominal diameter and display strings
				// add the strings that doesn't already exist in the list
				List<string> availableSizes = new List<string>();
				UISettings uiSettings = new UISettings();
				string currentPartSizeStr = m_partSize ?? String.Empty;

				NominalDiameter currentSize;
				if (!String.IsNullOrEmpty(m_partSize))
				{
					// The stored display string is parsed back so it can be matched by value, not
					// by text, against the catalog sizes.
					currentSize = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString(null, currentPartSizeStr);
				}
				else
				{
					currentSize = new NominalDiameter();
				}

				foreach (NominalDiameter nd in allND)
				{
					// convert each available size to equipment working unit scale when calculating gizmo data
					string partSizeStr = nd.ToDisplayString(null, ndUnit, uiSettings.DisplayNativeSize);
					// When a catalog size equals the current one by value, its freshly formatted
					// string replaces the stored text, so a size saved in another display format
					// still lines up with a list entry.
					if (currentSize.CompareTo(nd) == 0)
                    {
						currentPartSizeStr = partSizeStr;
					}
					if (!availableSizes.Contains(partSizeStr))
					{
						availableSizes.Add(partSizeStr);
					}
				}

				// A size with no catalog match is taken from the nozzle itself and appended after
				// the sorted entries, so the current size always appears in the list.
				if (!availableSizes.Contains(currentPartSizeStr))
				{
					// the original nozzle's size is not listed in the catalog
					currentPartSizeStr = m_nozzleInfo.NozzleSize.ToDisplayString(null, ndUnit, uiSettings.DisplayNativeSize);
					if (!availableSizes.Contains(currentPartSizeStr))
						availableSizes.Add(currentPartSizeStr);
				}

				// Like EndTypes, reading this list may rewrite the selected size and announce the
				// change.
				if (m_partSize != currentPartSizeStr)
				{
					m_partSize = currentPartSizeStr;

					NotifyPropertyChanged("PartSize");
				}

				return availableSizes;
			}
		}

		public StringCollection PartUnits
		{
			// Builds a fresh two-entry collection on each read, imperial first, then metric.
			get { return new StringCollection() { NominalDiameter.Imperial, NominalDiameter.Metric };}
		}

		public List<string> PressureClasses
		{
			get
			{
				PartsRepository.PartsRepository repository = UIWrapper.GetRepository();

				// search for "available" pressure classes from the part table
				string pressureClass = NozzleDataContext.PressureClassName;

				PnPTable partTable = repository.GetPartTable(NozzleTableName);
				StringCollection selectColumns = new StringCollection(); selectColumns.Add(pressureClass);
				// Pressure classes are narrowed by subtype, unit and the current end type, which
				// is why EndType and PartUnit changes re-announce this list.
				string where = String.Format("{0}={1} AND {2}={3} AND {4}={5}",
                    "PartSubType", PnPDatabase.ToSQLLiteral(PartSubType),
                    "NominalUnit", PnPDatabase.ToSQLLiteral(m_selectedUnit),
                    "EndType", PnPDatabase.ToSQLLiteral(m_endType));
				DataTable validPressureClasses = partTable.SelectDistinct(selectColumns, where, null);

				List<string> pressureClasses = new List<string>();
				bool bHasNullEntry = false;
				foreach (DataRow row in validPressureClasses.Rows)
				{
					if (!row.IsNull(pressureClass))
					{
						pressureClasses.Add(row[pressureClass].ToString());
					}
					else
						bHasNullEntry = true;
				}
				// Any number of null pressure-class rows collapses into a single empty-string
				// entry so a part with no class can still be selected.
				if (bHasNullEntry)
					pressureClasses.Add(String.Empty);

				// if the original pressure class is not available, stick to the default
				if (!pressureClasses.Contains(m_pressureClass))
				{
					// get original pressure class instead of default one
					string originalPressure = m_nozzleInfo.PressureClass;
					// An empty original class does not overwrite the selection, so the fallback
					// below then tests the old value again.
					if (!String.IsNullOrEmpty(originalPressure))
					{
						m_pressureClass = originalPressure;
					}

					// if still not available, reset to first of list
					if (!pressureClasses.Contains(m_pressureClass))
					{
						// This fallback takes the first entry before the sort below, so it follows
						// the row order returned by SelectDistinct rather than the displayed
						// order.
						m_pressureClass = (pressureClasses.Count == 0) ? String.Empty : pressureClasses[0].ToString();
                    }

					// The constant is used as the property name here; it matches the PressureClass
					// property, so bindings re-read the repaired value.
					NotifyPropertyChanged(NozzleDataContext.PressureClassName);
				}

				pressureClasses.Sort(PressureClassComparison);
				return pressureClasses;
			}
		}

		static Comparison<string> PressureClassComparison = new Comparison<string>(
			delegate(string x, string y)
			{
				try
				{
					// Numeric strings are compared by value with the invariant culture, so "600"
					// sorts before "1500", which an ordinal compare would reverse.
					return Math.Sign(Convert.ToDouble(x, CultureInfo.InvariantCulture) - Convert.ToDouble(y, CultureInfo.InvariantCulture));
				}
				catch
				{
				}

				// not complete, but converts straight -> numeric and ignores everything else
				return String.Compare(x, y, StringComparison.Ordinal);
			}
		);

		/// <summary>
		/// Combines subtype, size, end type and pressure class into a catalog query and wraps each
		/// matching row as a ResultRow; the list is rebuilt on each read.
		/// </summary>
		public List<ResultRow> PartsCollection
		{
			get
			{
				NominalDiameter ndSelected = NominalDiameter.FromDisplayString(null, PartSize);
				// A size parsed from the display string in one unit system is swapped for its
				// alternative diameter when the user selected the other unit.
				if (ndSelected.Units != m_selectedUnit)
				{
					ndSelected = ndSelected.GetAlternativeND(null);
                }

                PnPRow[] rows = NozzleInfo.SelectFromNozzleCatalog(UIWrapper.GetRepository(), PartSubType, ndSelected,
                    EndType, PressureClass, null);

				List<ResultRow> filteredRows = new List<ResultRow>(rows.Length);
				foreach (PnPRow row in rows)
					filteredRows.Add(new ResultRow(row));

				return filteredRows;
			}
		}

		public string NozzleTag_
		{
			get  { return m_nozzleInfo.NozzleTag; }
			set
			{
				if (m_nozzleInfo.NozzleTag != value)
				{
					m_nozzleInfo.NozzleTag = value;
                    // Equipment will sort collection so it is also in tag number order
                    m_equipment.SortNozzles();

					NotifyPropertyChanged("NozzleTag_");
				}
			}
		}

		public List<TagPropertyInfo> TagProperties
		{
			get
			{
                // Reading this property stores the format fields that buildTag needs, so the tag
                // editor must read it before buildTag can build anything.
                m_tagFormatFields = NozzleInfo.RetrieveNozzleTagFields(UIWrapper.GetDataLinksManager(), NozzlePpObjectId, m_nozzleInfo.NozzleTag);

				List<TagPropertyInfo> properties = new List<TagPropertyInfo>();
				foreach (FormatField fieldInfo in m_tagFormatFields)
				{
                    properties.Add(new TagPropertyInfo(fieldInfo));
                }

				return properties;
			}
		}

		public void buildTag()
		{
			if (m_tagFormatFields != null)
			{
                // Assigning through NozzleTag_ rather than the field makes the new tag re-sort the
                // equipment's nozzles and raise its change notice.
                NozzleTag_ = m_nozzleInfo.MakeNozzleTag(UIWrapper.GetDataLinksManager(), NozzlePpObjectId, m_tagFormatFields, true);
            }
		}

		public int PortIndex
		{
			// This is the zero-based list position, not NozzleInfo.PortIndex.
			get { return m_subindex; }
		}

		public PpObjectId NozzlePpObjectId
		{
			get
			{
                // Sub-ids are one-based, so the nozzle at list position 0 gets sub-id 1 on the
                // equipment's object id.
                return UIWrapper.GetDataLinksManager().MakeAcPpObjectId(m_equipment.EquipmentObjectId, m_subindex + 1);
			}
		}

		public string LongDescription
		{
			get
			{
				// A stored description wins; only an empty one (after trimming) is composed from
				// the nozzle's size and port properties.
				string longDesc = m_nozzleInfo.LongDescription.Trim();

				if (string.IsNullOrEmpty(longDesc))
				{
					string facing = string.Empty;
					string pressureClass = string.Empty;
					string nozzleClass = string.Empty;

					{
						PropertyInfo propInfo = m_nozzleInfo.PortProperties["PressureClass"];
						if (propInfo != null)
							pressureClass = propInfo.Value;
					}
					{
						PropertyInfo propInfo = m_nozzleInfo.PortProperties["Facing"];
						if (propInfo != null)
							facing = propInfo.Value;
					}
					{
						// An unknown subtype falls back to the StraightNozzle subtype's local
						// name; if that is also missing the class part stays empty.
						P3dSubType subtype = m_equipment.FindSubType(m_nozzleInfo.PartSubType);
						if (subtype == null)
							subtype = m_equipment.FindSubType("StraightNozzle");

						if (subtype != null)
							nozzleClass = subtype.LocalName;
					}

					// For example, size text "4", end type "FL", facing "RF", class "150" and
					// subtype name "Nozzle" give "4 ND FL RF 150# Nozzle"; missing properties
					// leave blank gaps between the separators.
					longDesc = String.Format("{0} ND {1} {2} {3}# {4}",
						m_nozzleInfo.NozzleSize.ToDisplayString( null, (Units)ProjectUnits.CurrentNDUnit, false),
						m_nozzleInfo.NozzleEndType,
						facing,
						pressureClass,
						nozzleClass);
				}

				return longDesc;
			}
		}

		public NozzleInfo NozzleInfo { get { return m_nozzleInfo; } }

        /// <summary>
        /// Preview image of the nozzle location.
        /// </summary>
        public System.Windows.Media.ImageSource PreviewImage
        {
            get
            {
				EquipmentType equipmentType = m_equipment.EquipmentType;
                FormattedParameterInfo focusedParameter = this.FocusedParameter;
                string paramName = (focusedParameter != null) ? focusedParameter.Name : null;
                string type = m_nozzleInfo.Name;

                // Fabricated equipment looks up generic images keyed by location; location 4
                // borrows the image of location 2, so LocationIndex 4 gives "NOZZLE-2" and 3 gives
                // "NOZZLE-3".
                if (equipmentType.IsFabricatedEquipment())
                {
					const int nozzleLocationEquip2Equip = 4, nozzleUravnenka = 2;
                    int location = (m_nozzleInfo.LocationIndex == nozzleLocationEquip2Equip) ? nozzleUravnenka : m_nozzleInfo.LocationIndex;
					type = string.Format("NOZZLE-{0}", location);
                }

				int bentNozzleCaseIndex = -1;
				// The case index is passed on only when the nozzle at ParentNozzleLocation in the
				// align-to list is bent; otherwise -1 makes GetPreview pick the plain H/L image.
				if (m_equipment.AlignToNozzles.Count > m_equipment.ParentNozzleLocation &&
					m_equipment.AlignToNozzles[m_equipment.ParentNozzleLocation].NozzleInfo.PartSubType.ToLower().Contains("bent"))
				{
					bentNozzleCaseIndex = m_nozzleInfo.AlignCaseIndex;
				}

				#region -1-
				// If no focused parameter, then display first parameter pic
				// Some equipments (e.g. Heat Exchanger) do not follow the same naming conventions as other parameters
                if (paramName == null)
                {
					// Custom location is the only case treated as having a parent nozzle; with
					// nothing focused the H image is used for it.
					if (Location == (int)NozzleLocation.Custom)
					{
						return GetPreview(true, m_nozzleInfo.PartSubType, bentNozzleCaseIndex, "H", Location);
					}

					if (m_nozzleInfo.PartSubType == "BentNozzle")
					{
						return GetPreview(false, m_nozzleInfo.PartSubType, bentNozzleCaseIndex, String.Empty, Location);
					}

					return equipmentType.GetWPFPreviewImage(type);
				}
				#endregion -1-
				#region -2-
				// work around to fix incorrectly named parameters (DCI2022-0012196)
				if (m_nozzleInfo.PartSubType == "BentNozzle")
				{
					if (paramName.Equals("L1")
						|| paramName.Equals("L2"))
					{
						paramName = paramName + "-Bent";
                    }
				}

				ImageSource imgSource = null;
				// Custom and bent nozzles use the built-in resources keyed by the focused
				// parameter's own name; all others ask the equipment type for "type-param",
				// passing the type name as a second key.
				if (Location == (int)NozzleLocation.Custom)
				{
					imgSource = GetPreview(true, m_nozzleInfo.PartSubType, bentNozzleCaseIndex, FocusedParameter.Name, Location);
				}
				else if (m_nozzleInfo.PartSubType == "BentNozzle")
				{
					imgSource = GetPreview(false, m_nozzleInfo.PartSubType, bentNozzleCaseIndex, FocusedParameter.Name, Location);
				}
				else
				{
					imgSource = equipmentType.GetWPFPreviewImage(type + "-" + paramName, type);
				}

				return imgSource;
                #endregion -2-
            }
		}

		public int Location
		{
			get { return m_nozzleInfo.LocationIndex; }
			set
			{
				if (m_nozzleInfo.LocationIndex != value)
				{
                    // The location index is changed through SetNozzleLocation rather than assigned
                    // here, so the getter reflects whatever that call stores.
                    UIWrapper.m_EquipmentHelper.SetNozzleLocation(m_equipment.EquipmentType, m_nozzleInfo, value);

					// reset parameter list
					if (m_parameters != null)
					{
						// Which parameters exist depends on the location, so the cache is
						// discarded and rebuilt on the next LocationParameters read.
						m_parameters.Clear();
						m_parameters = null;
					}

					NotifyPropertyChanged("Location");
					NotifyPropertyChanged("LocationParameters");
					NotifyPropertyChanged("PreviewImage");
				}
			}
		}

		public FormattedParameterInfo FocusedParameter
		{
			get { return m_focusedParameter; }
			set
			{
				if (m_focusedParameter != value)
				{
					// Notifying PreviewImage lets the picture follow whichever parameter field has
					// focus.
					m_focusedParameter = value;
					NotifyPropertyChanged("FocusedParameter");
					NotifyPropertyChanged("PreviewImage");
				}
			}
		}

		/// <summary>
		/// Set only while LocationParameters builds its list; it stays null until that list has
		/// been read at least once.
		/// </summary>
		public FormattedParameterInfo LineParameter { get { return m_lineParameter; } }

		public List<FormattedParameterInfo> LocationParameters
		{
			get
			{
				if (m_parameters == null)
				{
					// expose the LOC parameter only for imported equipments (DCI: 2019-0013706)
					bool bIsImportedEquipment = m_equipment.EquipmentType.IsImportedEquipment();

					m_parameters = new List<FormattedParameterInfo>();
					m_lineParameter = null;

					foreach (ParameterInfo paramInfo in m_nozzleInfo.Parameters)
					{
                        bool bFoundLocParam = (paramInfo.Name == "LOC");
						// The filter is exclusive: ordinary equipment gets every visible parameter
						// except LOC, while imported equipment gets LOC alone.
						if ((!bIsImportedEquipment && !bFoundLocParam && !paramInfo.IsHidden())
							|| ((bIsImportedEquipment && bFoundLocParam)))
						{
							FormattedParameterInfo intWrapper = new FormattedParameterInfo(paramInfo);
							m_parameters.Add(intWrapper);

							if (paramInfo.Name == "LIN")
								m_lineParameter = intWrapper;

                            #region H=0
                            // Check H and if it is 0 and it is a coaxetial nozzle, need to set it
                            // to it's pipe diameter with units. DCI:2022-0012188
                            if (paramInfo.Name == "H" && (m_nozzleInfo.LocationIndex == (int)NozzleLocation.Coaxial))
                            {
                                // An empty or "0" H on a coaxial nozzle becomes four nominal
                                // diameters plus the equipment elevation; for a size of 2 at scale
                                // 1 and elevation 0 it becomes "8". The value is written back into
                                // the nozzle's parameter using the invariant culture.
                                if (String.IsNullOrEmpty(paramInfo.Value) || (paramInfo.Value == "0"))
                                {
                                    NominalDiameter pipeDim = m_nozzleInfo.NozzleSize;
                                    double value = 4.0 * pipeDim.Value * NominalDiameter.GetScale(pipeDim.EUnits, (Units)ProjectUnits.CurrentNDUnit);
                                    paramInfo.Value = (value + m_equipment.EquipmentType.Elevation).ToString(CultureInfo.InvariantCulture);
                                }
                            }
                            #endregion H=0
                        }
                    }
                }

				return m_parameters;
			}
		}

		// Obsolete: this property is only ued to disable the OK button when there is error
		public bool LocationValid
		{
			get
			{
				bool valid = true;

				// Reading this builds the parameter cache if needed; the first parameter with a
				// non-null Error makes it false.
				List<FormattedParameterInfo> paramList = this.LocationParameters;
				foreach (FormattedParameterInfo info in paramList)
				{
					if (info.Error != null)
					{
						valid = false;
						break;
					}
				}

				return valid;
			}
		}

		public void InitializeCurrent()
		{
			// load additional parameters from the catalog
			if (!m_bRetrievedFromCatalog)
			{
                // Catalog data is merged into the nozzle only once, so later calls keep any edits
                // made since.
                m_nozzleInfo.RetrieveFromCatalog(UIWrapper.GetRepository(), m_equipment.EquipmentType);
				if (m_equipment.EquipmentType.IsFabricatedEquipment())
				{
					m_nozzleInfo.InitSubTypeSpecificParameters();
                }

				m_bRetrievedFromCatalog = true;
			}

			// Unlike the catalog step, the selection fields below are reloaded from the nozzle on
			// every call, discarding unapplied choices.
			NominalDiameter nd = m_nozzleInfo.NozzleSize;
			UISettings uiSettings = new UISettings();
			m_partSize = nd.ToDisplayString(null, (Units)ProjectUnits.CurrentNDUnit, uiSettings.DisplayNativeSize);
			{
				// A missing PressureClass port property leaves any previous selection in place.
				PropertyInfo propInfo = m_nozzleInfo.PortProperties[NozzleDataContext.PressureClassName];
				if (propInfo != null)
					m_pressureClass = propInfo.Value;
			}
			m_endType = m_nozzleInfo.NozzleEndType;
			m_nozzleType = new NozzleTypeHelper(m_equipment, m_nozzleInfo.PartSubType);

			// Applies the same straight-plus-BV rule as the NozzleType setter, but without change
			// notices, since this runs before binding.
			if (string.Compare(m_nozzleType.GlobalName, "StraightNozzle", StringComparison.OrdinalIgnoreCase) == 0
				&& string.Compare(m_endType, "BV", StringComparison.OrdinalIgnoreCase) == 0)
			{
				m_endType = "PL";
			}

			// The selected unit starts as the unit of the nozzle's stored size, which filters
			// every later catalog query.
			m_selectedUnit = nd.Units;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			string strNozTag2comp = string.Empty;
			NozzleDataContext nozz = obj as NozzleDataContext;
			if (nozz != null)
			{
				// Nozzles order by tag with an ordinal compare, so "N10" sorts before "N2"; any
				// other object is compared through its ToString text.
				strNozTag2comp = nozz.NozzleTag_;
			}
			else
                strNozTag2comp = obj.ToString();

			return string.Compare(NozzleTag_, strNozTag2comp, StringComparison.Ordinal);
		}

		#endregion

		private ImageSource GetPreview(bool hasParent, string nozzleType, int alignIndex, string nozzleParam, int location)
        {
			ImageSource iret = null;
			// Only straight nozzles have pictures for the parented case and only bent nozzles for
			// the other case, so every other combination returns null.
			if (hasParent)
			{
				if (nozzleType.ToLower().Contains("straight"))
				{
					Bitmap nozzPic = null;
					switch (nozzleParam)
					{
						case "A": //as little angled piping
							nozzPic = Resources.NozzleOn_A_200;
							break;
						case "H":
						case "L":
							// A negative align index, which PreviewImage passes when the aligned
							// nozzle isn't bent, selects the plain H/L picture; only 0 and 1 have
							// bent variants, and any other value gives null.
							if (alignIndex >= 0)
							{
								switch (alignIndex)
								{
									case 0:
										nozzPic = Resources.NozzleOn_HL_BENT_A__near_piping__200;
										break;
									case 1:
										nozzPic = Resources.NozzleOn_HL_BENT_B__near_equip__200;
										break;
								}
							}
							else
							{
								nozzPic = Resources.NozzleOn_HL_200;
							}
							break;
						case "I": //aligned axially
						case "T":
							nozzPic = Resources.NozzleOn_IT_200;
							break;
                        case "O":
                            nozzPic = Resources.NozzleOn_O_200;
                            break;
                    }
					if (nozzPic != null)
					{
						// The bitmap is written as PNG into a stream that is rewound to the start
						// so the WPF converter reads the whole image.
						MemoryStream ms = new MemoryStream();
						nozzPic.Save(ms, ImageFormat.Png);
						ms.Position = 0;
						iret = (ImageSource)new ImageSourceConverter().ConvertFrom(ms);
					}
				}
			}
			else
			{
				// coaxial or standalone nozzle
				if (nozzleType.ToLower().Contains("bent"))
				{
					Bitmap nozzPic = null;
					if (location == (int)NozzleLocation.Coaxial)
					{
						if (nozzleParam != null)
						{
							// Single-letter parameters are matched by character and two-letter
							// ones by name; anything else, or a null name, falls through to the
							// H/L1/L2 picture below.
							switch (nozzleParam.Length)
							{
								case 1:
									switch (nozzleParam[0])
									{
										case 'A':
										case 'T':
											nozzPic = Resources.Bent_Nozzle_rad_TA_200;
											break;
										case 'H':
											nozzPic = Resources.Bent_Nozzle_rad_HL1L2_200;
											break;
										case 'I':
										case 'N':
											nozzPic = Resources.Bent_Nozzle_rad_IN_200;
											break;
										case 'O':
											nozzPic = Resources.Bent_Nozzle_rad_O_200;
											break;
									}
									break;
								case 2:
									switch (nozzleParam)
									{
										case "L1":
										case "L2":
											nozzPic = Resources.Bent_Nozzle_rad_HL1L2_200;
											break;
									}
									break;
							}
						}

						if (nozzPic == null)
						{
							nozzPic = Resources.Bent_Nozzle_rad_HL1L2_200;
						}
					}
					else if (location == (int)NozzleLocation.Top || location == (int)NozzleLocation.Bottom)
					{
						switch (nozzleParam)
						{
							case "L1":
							case "L2":
							case "T":
								nozzPic = Resources.Bent_Nozzle_TL1L2_200;
								break;
							case "A":
							case "R":
								nozzPic = Resources.Bent_Nozzle_AR_200;
								break;
							case "I":
							case "N":
								nozzPic = Resources.Bent_Nozzle_IN_200;
								break;
							case "O":
								nozzPic = Resources.Bent_Nozzle_rad_O_200;
								break;
						}

						if (nozzPic == null)
						{
							nozzPic = Resources.Bent_Nozzle_TL1L2_200;
						}
					}

					if (nozzPic != null)
					{
						MemoryStream ms = new MemoryStream();
						nozzPic.Save(ms, ImageFormat.Png);
						ms.Position = 0;
						iret = (ImageSource)new ImageSourceConverter().ConvertFrom(ms);
					}
				}
			}

			return iret;
        }
	}
}
/** \} */
