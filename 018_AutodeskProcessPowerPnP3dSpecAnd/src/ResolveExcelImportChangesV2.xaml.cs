/*
 * A WPF window that compares the part-family sheets of a spreadsheet workbook with the families of
 * a spec or catalog parts repository, and lets the user accept or reject each differing cell. At
 * construction it scans the sheets to map family ids to sheet names and part types. It then loads
 * each family's rows from the repository and diffs them against the family's sheet, keeping
 * changed families and their changed cells keyed by part type and family id. The tree lists part
 * types and families, and selecting a family rebuilds the grid with changed cells marked. Accept
 * and Reject move cells from the pending map to the approved or rejected map. Save writes approved
 * cells into both the table row and the repository part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dPartsRepository;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using ClosedXML.Excel;
using Autodesk.ProcessPower.PnPAcExeBrandRes;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
	/// <summary>
	/// Interaction logic for ResolveExcelImportChangesV2.xaml
	/// </summary>
	public partial class ResolveExcelImportChangesV2 : Window
	{
		/// <summary>
		/// Only the object passed to InitializeData is stored here or in m_CFO; which one is set
		/// decides IsSpec, Repository and which modified flag Save raises.
		/// </summary>
		private SpecFileObject m_SFO;
		private CatalogFileObject m_CFO;
		private string m_excelFileName;
		/// <summary>
		/// Sheet names of the workbook, either taken from the constructor's list or read from the
		/// file on first use by ExcelSheetNames.
		/// </summary>
		private List<string> m_excelSheetNames = null;
		/// <summary>
		/// Workbook handed to every sheet import source. It may be null, because the constructor
		/// parameter defaults to null.
		/// </summary>
		XLWorkbook m_wb = null;

		/// <summary>
		/// Part type -&gt; family id -&gt; helper holding that family's rows as read from the
		/// repository. It is built in FetchPartFamilyData and is the source for both the tree and
		/// the grid.
		/// </summary>
		private Dictionary<string, Dictionary<string, PartFamilyInfoHelper>> m_partFamilyNames;
		/// <summary>
		/// Same shape as m_partFamilyNames, but holds only families whose diff found changes. It
		/// drives node highlighting and the changes-only tree.
		/// </summary>
		private Dictionary<string, Dictionary<string, PartFamilyInfoHelper>> m_partFamilyNamesDiff;
		/// <summary>
		/// Pending changes: part type -&gt; family id -&gt; hashtable from MapCellKey (row PnPID
		/// plus column name) to MapCellValue (old and new text). Accepting or rejecting removes
		/// entries from here.
		/// </summary>
		private Dictionary<string, Dictionary<string, Hashtable>> m_changeCellsDic;
		/// <summary>
		/// Cells the user rejected, in the same shape as the pending map; filled by
		/// AddToRejectedCellsDic.
		/// </summary>
		private Dictionary<string, Dictionary<string, Hashtable>> m_rejectedCellsDic = new Dictionary<string, Dictionary<string, Hashtable>>();
		/// <summary>
		/// Cells the user accepted, in the same shape. Save writes these to the repository, and
		/// LoadDataContext shows their new values.
		/// </summary>
		private Dictionary<string, Dictionary<string, Hashtable>> m_approvedCellsDic = new Dictionary<string, Dictionary<string, Hashtable>>();
		/// <summary>
		/// Sheet descriptions keyed by normalized short description. FetchPartFamilyData reuses or
		/// adds to it, and IsValid and ConvertGeoParmsValue read column types from it.
		/// </summary>
		private Dictionary<string, ISheetDescription> m_sheetsDes = new Dictionary<string, ISheetDescription>();
		/// <summary>
		/// Keys that Save leaves out when it writes approved cells.
		/// </summary>
		private List<MapCellKey> m_savedCells = new List<MapCellKey>();
		/// <summary>
		/// Family id -&gt; workbook sheet name. When two sheets carry the same id, the first one
		/// found wins.
		/// </summary>
		private Dictionary<string, string> m_ExcelSheetDic = new Dictionary<string, string>();
		/// <summary>
		/// Part type -&gt; family ids in sheet order. An id can appear twice; FetchPartFamilyData
		/// skips the repeat.
		/// </summary>
		private Dictionary<string, StringCollection> m_ExcelSheetAndIdDic = new Dictionary<string, StringCollection>();

		private ProgressDialog m_progressBar;

		/// <summary>
		/// Row objects bound to the grid. The list is cleared before every rebind.
		/// </summary>
		private ObservableCollection<GVRow> m_dataContext = new ObservableCollection<GVRow>();
		/// <summary>
		/// Root tree node. GetSelectedNode treats its selection as no family or part type selected.
		/// </summary>
		private TreeViewItem m_topItem;

		#region dependency property
		/// <summary>
		/// Defaults to true. It is set false when no family has differences, both while loading and
		/// when the tree is first built.
		/// </summary>
		public static readonly DependencyProperty ToolbarBtnEnabledProperty
			= DependencyProperty.Register("ToolbarBtnEnabled", typeof(bool), typeof(ResolveExcelImportChangesV2), new PropertyMetadata(true));
		#endregion

		public bool ToolbarBtnEnabled
		{
			set { SetValue(ToolbarBtnEnabledProperty, value); }
			get { return (bool)GetValue(ToolbarBtnEnabledProperty); }
		}

		private bool IsSpec
		{
			get
			{
				if (m_SFO != null)
					return true;
				return false; 
			}
		}

		/// <summary>
		/// Set when a workbook family id has no part in the repository, or when a diff reports
		/// extra data in the sheet.
		/// </summary>
		public bool MoreDateFromExcel { get; set; }

		/// <summary>
		/// On first access the sheet names are read from the file unless the constructor already
		/// supplied them.
		/// </summary>
		public List<string> ExcelSheetNames
		{
			get
			{
				if (m_excelSheetNames == null)
					m_excelSheetNames = ExcelUtils.GetSheets(m_excelFileName);
				return m_excelSheetNames;
			}
		}

		private PnPDatabase CurrentDatabase
		{
			get { return Repository.Database; }
		}

		/// <summary>
		/// The spec's repository is used first, then the catalog's; with neither set this returns
		/// null.
		/// </summary>
		private Autodesk.ProcessPower.PartsRepository.PartsRepository Repository
		{
			get
			{
				if (m_SFO != null)
					return m_SFO.PartsRepository;
				if (m_CFO != null)
					return m_CFO.PartsRepository;
				return null;
			}
		}

		#region ctor

		/// <summary>
		/// Order matters: ExtraInitializeComponent must store the progress dialog, sheet list and
		/// workbook before InitializeData uses them. Loading and diffing all happen here,
		/// synchronously, before the window is shown.
		/// </summary>
		public ResolveExcelImportChangesV2(ref SpecFileObject SFO, ref ProgressDialog progressBar,
			string exceFileName, List<string> sheets = null, XLWorkbook wb = null)
		{

			InitializeComponent();
			ExtraInitializeComponent(ref progressBar, sheets, wb);
			InitializeData(SFO, null, exceFileName);
		}

		public ResolveExcelImportChangesV2(ref CatalogFileObject CFO, ref ProgressDialog progressBar,
			string excelFileName, List<string> sheets = null, XLWorkbook wb = null)
		{
			InitializeComponent();
			ExtraInitializeComponent(ref progressBar, sheets, wb);
			InitializeData(null, CFO, excelFileName);
		}

		/// <summary>
		/// Additional actions to be done after generated codes
		/// </summary>
		private void ExtraInitializeComponent(ref ProgressDialog progressBar, List<string> sheets = null, XLWorkbook wb = null)
		{
			
			Icon = HelperUtils.loadIcon(Resourses.SEAppIco);
			m_progressBar = progressBar;
			m_progressBar.ProgressStep();
			this.m_wb = wb;
			if (sheets != null)
				this.m_excelSheetNames = sheets;
			
		}

		#endregion

		/// <summary>
		/// Stores whichever object is non-null, shows the file name and a spec or catalog label,
		/// then runs the whole fetch-and-diff pass.
		/// </summary>
		public void InitializeData(SpecFileObject SFO, CatalogFileObject CFO, string excelFileName)
		{
			m_excelFileName = excelFileName;
			ExcelFileName.Text = excelFileName;
			if (SFO != null)
				this.m_SFO = SFO;
			if (CFO != null)
				this.m_CFO = CFO;
			if (IsSpec)
				Label_TypeName.Content = string.Format(Properties.Resources.IDS_FRMT_SPEC, SFO.PartsRepository.Name);
			else
				Label_TypeName.Content = string.Format(Properties.Resources.IDS_FRMT_CATALOG, CFO.PartsRepository.Name);

			FetchPartFamilyData();
		}

		/// <summary>
		/// Returns true once FetchPartFamilyData has created the family map. That holds even if the
		/// map is empty or a later diff failed.
		/// </summary>
		public bool Prepare()
		{
			if (m_partFamilyNames == null)
				return false;

            return true;
        }

		#region general funcs
        /// <summary>
        /// The tree is built only after load, from the maps filled during construction.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			InitTreeNode();
		}

		/// <summary>
		/// Rebuilds the part-type nodes under the existing root, either from every family or only
		/// from changed ones, depending on the check box.
		/// </summary>
		private void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			m_topItem.Items.Clear();
			if (m_partFamilyNames == null)
				return;
			if (ShowChangesCheckBox.IsChecked.GetValueOrDefault())
			{
				if (m_partFamilyNamesDiff != null || m_partFamilyNamesDiff.Count > 0)
					InitTreeNode(true);
			}
			else
			{
				InitTreeNode(false);
			}

			m_topItem.IsSelected = true;
		}

		/// <summary>
		/// TreeView selected item changed
		/// </summary>
		private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// The grid is emptied first, so selecting the root or a part-type node leaves it
			// blank.
			m_dataContext?.Clear();
			GridView.Columns.Clear();
			var (parentNode, node) = GetSelectedNode();
			if (string.IsNullOrEmpty(node))
				return;

			// A part-type node's tag is a key of the family map, so nothing is shown for it. Only
			// family nodes, whose parent tag is a part type, reach the binding below.
			if (m_partFamilyNames.ContainsKey(node))
				return;
			else if (!m_partFamilyNames.ContainsKey(parentNode))
				return;
			  
			var pfHelperGroup = m_partFamilyNames[parentNode];

			if (!pfHelperGroup.ContainsKey(node))
				return;

			var pfHelper = pfHelperGroup[node];

			var dt = pfHelper.PartFamilyDataTable;

			SheetDescriptionData sheetDesData = null;
			if (m_sheetsDes.ContainsKey(pfHelper.PartFamilyShortDescription))
				sheetDesData = m_sheetsDes[pfHelper.PartFamilyShortDescription] as SheetDescriptionData;
			BindDataGrid(dt, parentNode, node, sheetDesData);
		}

		/// <summary>
		/// Tags are read through string interpolation, so the root's unset tag becomes "".
		/// Selecting part type "Valve" gives ("", "Valve"); selecting one of its families gives
		/// ("Valve", familyId).
		/// </summary>
		private (string parentNode, string node) GetSelectedNode()
		{
			string parentNode = string.Empty;
			string node = string.Empty;
			if (TreeView.SelectedItem == m_topItem)
				return (parentNode, node);

			var selecteItem = TreeView.SelectedItem as TreeViewItem;
			node = $"{selecteItem.Tag}";
			var parentItem = selecteItem.Parent as TreeViewItem;
			parentNode = $"{parentItem.Tag}";

			return (parentNode, node);
		}

		/// <summary>
		/// Columns must exist before rows are added, because the cell templates bind by column name
		/// into each GVRow.
		/// </summary>
		private void BindDataGrid(DataTable dt, string parentNode, string node, SheetDescriptionData sheetDesData)
		{
			CreateColumns(dt.Columns);
			LoadDataContext(dt, parentNode, node, sheetDesData);
			GridView.DataContext = m_dataContext;
		}

		private void CreateColumns(DataColumnCollection columnCollection)
		{
			// The fixed DG_Header column comes first, at display index 0.
			// GridView_SelectedCellsChanged and SelectedCellsToChangeMap rely on that position.
			GridView.Columns.Add(DG_Header);

			foreach (DataColumn column in columnCollection)
			{
				CreateColumn(column);
			}
		}

		/// <summary>
		/// Builds one template column per table column, each cell being a Grid holding a Border
		/// holding a TextBlock. Bindings index GVRow.Row by column name; for a column "Foo" the
		/// text path is Row[Foo].Value. The TextBlock's Tag carries IsChanged and the Border's Tag
		/// carries Validated, for the named cell styles to read.
		/// </summary>
		private void CreateColumn(DataColumn column)
		{
			DataGridTemplateColumn dgTemplateColumn = new DataGridTemplateColumn();
			var columnName = column.ColumnName;
			dgTemplateColumn.Header = columnName;

			FrameworkElementFactory gridComponent = new FrameworkElementFactory(typeof(Grid));
			gridComponent.SetValue(Grid.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Stretch);
			gridComponent.SetValue(Grid.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Stretch);
			gridComponent.SetValue(Grid.BackgroundProperty, new SolidColorBrush(Colors.Transparent));

			// textblock
			FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
			string text = "Row[" + columnName + "].Value";
			var bindingText = new Binding
			{
				Path = new PropertyPath(text),
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			};
			textBlockFactory.SetBinding(TextBlock.TextProperty, bindingText);

			// tooltip
			string tooltip = "Row[" + columnName + "].ToolTip";
			var bindingToolTip = new Binding
			{
				Path = new PropertyPath(tooltip),
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			};
			textBlockFactory.SetBinding(TextBlock.ToolTipProperty, bindingToolTip);


			// tag
			string tag = "Row[" + columnName + "].IsChanged";
			var bindingToTag = new Binding
			{
				Path = new PropertyPath(tag),
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			};
			textBlockFactory.SetBinding(TextBlock.TagProperty, bindingToTag);

			Style cellTextBlockStyle = (Style)FindResource("Cell_TextBlock_Style");
			textBlockFactory.SetValue(TextBlock.StyleProperty, cellTextBlockStyle);

			FrameworkElementFactory borderFactory = new FrameworkElementFactory(typeof(Border));
			Style borderStyle = (Style)FindResource("Cell_Border_Style");
			borderFactory.SetValue(Border.StyleProperty, borderStyle);
			string validated = "Row[" + columnName + "].Validated";
			var bindingValidated = new Binding
			{
				Path = new PropertyPath(validated),
				Mode = BindingMode.TwoWay
			};

			// TextBlock.TagProperty is the inherited FrameworkElement.TagProperty, so this binding
			// sets the Border's own Tag.
			borderFactory.SetBinding(TextBlock.TagProperty, bindingValidated);
			borderFactory.AppendChild(textBlockFactory);

			gridComponent.AppendChild(borderFactory);
			DataTemplate dataTemplate = new DataTemplate();
			dataTemplate.VisualTree = gridComponent;

			dgTemplateColumn.CellTemplate = dataTemplate;
			GridView.Columns.Add(dgTemplateColumn);
		}

		/// <summary>
		/// Builds one GVRow per table row, starting every cell from the table value. If the family
		/// has pending changes, matching cells show the new value, are flagged changed and
		/// validated, and get an old-value tooltip. Only when no pending changes remain are
		/// approved new values shown, unflagged. So while one cell is pending, an already-approved
		/// cell shows its table value.
		/// </summary>
		private void LoadDataContext(DataTable dt, string parentNode, string node, SheetDescriptionData sheetDesData)
		{
			Hashtable changeCellsHashTable = null;
			Hashtable approvedCellsHashTable = null;
			if (m_changeCellsDic.ContainsKey(parentNode) && m_changeCellsDic[parentNode].ContainsKey(node))
				changeCellsHashTable = m_changeCellsDic[parentNode][node];
			if (m_approvedCellsDic.ContainsKey(parentNode) && m_approvedCellsDic[parentNode].ContainsKey(node))
				approvedCellsHashTable = m_approvedCellsDic[parentNode][node];

			bool hasChangedData = (changeCellsHashTable != null && changeCellsHashTable.Count > 0);
			bool hasApprovedData = (approvedCellsHashTable != null && approvedCellsHashTable.Count > 0);

			foreach (DataRow row in dt.Rows)
			{
				Dictionary<string, GVCell> rowsDic = new Dictionary<string, GVCell>();
				foreach (DataColumn column in dt.Columns)
				{
					var columnName = column.ColumnName;
					if (!rowsDic.ContainsKey(columnName))
					{
						GVCell cell = new GVCell
						{
							ColumnName = columnName,
							Value = row[columnName],
							IsChanged = false,
							Validated = true,
							ToolTip = row[columnName]
						};
						if (hasChangedData | hasApprovedData)
						{
							// Keys are built exactly like the diff keys, from the row's PnPID and
							// the column name, so hashtable lookups match.
							MapCellKey key = new MapCellKey();
							try
							{
								key.id = Convert.ToInt32(row[PnPDatabase.PnPID]);
							}
							catch (Exception ex)
							{
								// When a row's PnPID cannot be converted, loading stops and only
								// the rows already added stay in the grid.
								return;
							}
							
							key.colName = columnName;
							if (hasChangedData)
							{
								if (changeCellsHashTable.ContainsKey(key))
								{
									MapCellValue cellMapValue = (MapCellValue)changeCellsHashTable[key];
									cell.Value = cellMapValue.cellNewValue;
									cell.IsChanged = true;
									cell.Validated = IsValid(sheetDesData, columnName, cellMapValue.cellNewValue);
									if (!string.IsNullOrEmpty(cellMapValue.cellOldValue))
										cell.ToolTip = Properties.Resources.IDS_IMPORT_TOOLTIP + cellMapValue.cellOldValue;
									else
										cell.ToolTip = Properties.Resources.IDS_IMPORT_TOOLTIP_UNASSIGNED;
								}
							}
							else if (hasApprovedData)
							{
								if (approvedCellsHashTable.ContainsKey(key))
								{
									MapCellValue cellMapValue = (MapCellValue)approvedCellsHashTable[key];
									cell.Value = cellMapValue.cellNewValue;
									cell.IsChanged = false;
									cell.ToolTip = cellMapValue.cellNewValue;
								}
							}
						}
						rowsDic.Add(columnName, cell);
					}
				}
				GVRow gvRow = new GVRow() { Row = rowsDic, DataRow = row };
				m_dataContext.Add(gvRow);
			}
		}

		/// <summary>
		/// Only columns that the sheet description types as Double are checked; otherwise, or with
		/// no description, the value passes. For Double columns a value with the other decimal
		/// separator fails: with a "," culture, "1.5" fails. Otherwise it must parse in the display
		/// culture. A null value fails through the catch.
		/// </summary>
		private bool IsValid(SheetDescriptionData sheetDesData, string propName, string value)
		{
			if (sheetDesData != null && sheetDesData.ColumnDescriptions.ContainsKey(propName) &&
				sheetDesData.ColumnDescriptions[propName].Type == typeof(Double).ToString())
			{
				try
				{
					var format = GlobalizationService.NumberDisplayCultrulInfo.NumberFormat;
					var wrongSeparator = format.NumberDecimalSeparator == "." ? "," : ".";
					if (value.Contains(wrongSeparator))
						return false;
					GlobalizationService.Parse(value, format);
				}
				catch (Exception ex)
				{
					return false;
				}
			}
			return true;
		}

		#endregion

		#region action methods

		/// <summary>
		/// OK writes approved cells and closes. Apply writes them and keeps the window open. Cancel
		/// closes without writing anything.
		/// </summary>
		private void OK_Click(object sender, RoutedEventArgs e)
		{
			Save();
			Close();
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Apply_Click(object sender, RoutedEventArgs e)
		{
			Save();
		}

		/// <summary>
		/// For each family with approved cells, gathers the keys not in m_savedCells and finds the
		/// family's table. Each approved cell is then applied to the row whose PnPID matches. The
		/// first exception from AcceptCellImport propagates out, leaving the remaining cells
		/// unwritten and the modified flag unset.
		/// </summary>
		private void Save()
		{
			foreach (var parentNode in m_approvedCellsDic.Keys)
			{
				foreach (var node in m_approvedCellsDic[parentNode].Keys)
				{
					var cells = m_approvedCellsDic[parentNode][node];
					var copySavedCells = cells.Keys.Cast<MapCellKey>().Where(p => !m_savedCells.Contains(p)).ToList();
					if (!copySavedCells.Any())
						continue;
					if (!m_partFamilyNames.ContainsKey(parentNode))
						continue;

					var pfHelperGroup = m_partFamilyNames[parentNode];
					if (!pfHelperGroup.ContainsKey(node))
						continue;

					var pfHelper = pfHelperGroup[node];
					var dt = pfHelper.PartFamilyDataTable;
					if (dt == null || !dt.Columns.Contains(PnPDatabase.PnPID))
						continue;

					SheetDescriptionData sheetDesData = null;
					if (m_sheetsDes.ContainsKey(pfHelper.PartFamilyShortDescription))
						sheetDesData = m_sheetsDes[pfHelper.PartFamilyShortDescription] as SheetDescriptionData;
					foreach (DataRow row in dt.Rows)
					{
						if (row[PnPDatabase.PnPID] != null)
						{
							var pnpid = Convert.ToInt32(row[PnPDatabase.PnPID]);
							var cellKeys = copySavedCells.Where(p => p.id == pnpid);
							if (!cellKeys.Any())
								continue;
							foreach (var cellKey in cellKeys)
							{
								AcceptCellImport(sheetDesData, row, cellKey.colName, (MapCellValue)cells[cellKey]);
							}
						}
					}
				}
			}

			// Reached only when no write threw; the flag is raised even if no cell was written.
			if (IsSpec)
				m_SFO.SpecModified = true;
			else
				m_CFO.CatalogModified = true;
		}

		/// <summary>
		/// Converts a Double geometry value typed in the display culture to invariant text, so the
		/// stored parameter string is culture-neutral. With a "," display separator, "2,5" becomes
		/// "2.5". Values without the separator, such as "25", are returned unchanged.
		/// </summary>
		private string ConvertGeoParmsValue(SheetDescriptionData sheetDesData, string propName, string value)
		{
			if (value != null && sheetDesData != null && sheetDesData.ColumnDescriptions.ContainsKey(propName) &&
				sheetDesData.ColumnDescriptions[propName].Type == typeof(Double).ToString())
			{
				if (value.Contains(GlobalizationService.NumberDisplayCultrulInfo.NumberFormat.NumberDecimalSeparator))
					return GlobalizationService.Format(GlobalizationService.Parse(value, GlobalizationService.NumberDisplayCultrulInfo.NumberFormat),
													   System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			}
			return value;
		}

		/// <summary>
		/// The Sizes column is ignored. The part is looked up by class name and PnPID, then the
		/// table row and the part are edited together. The target is chosen by column: ShapeName
		/// sets the geometry template, and a geometry parameter rebuilds the parameter string. Skey
		/// or Type rebuilds the iso symbol definition, and a name with "_S" after its first
		/// character is a port property. Anything else is set as the part property of the same
		/// name.
		/// </summary>
		private void AcceptCellImport(SheetDescriptionData sheetDesData, DataRow row, string colPropName, MapCellValue cellMapValue)
		{
			if (string.Compare(colPropName, HelperUtils.Sizes, StringComparison.OrdinalIgnoreCase) == 0)
				return;
			try
			{
				var partType = row[HelperUtils.PnPClassName].ToString();
				int rowId = 0;
				if (int.TryParse(row[PnPDatabase.PnPID].ToString(), out rowId))
				{
					var partRowIds = new PnPRowIdArray();
					partRowIds.AddLast(rowId);
					var results = Repository.SelectParts(partType, null, partRowIds, null);
					var part = results.NextPart();

					if (part != null)
					{
						try
						{
							// The row gets the new value before the part is edited, so the
							// geometry and iso rebuilds below read it back from the row.
							row.BeginEdit();
							row[colPropName] = cellMapValue.cellNewValue;
							part.BeginEdit();
							// Example: "Foo_S2" gives endIndex 3, partialName "Foo" and port 2,
							// that is index 1. "Foo_S-ALL" targets every port. Only one digit is
							// read, so "Foo_S12" targets port 1.
							var endIndex = colPropName.IndexOf("_S", StringComparison.Ordinal);
							if (string.Compare(colPropName, HelperUtils.ShapeName, StringComparison.OrdinalIgnoreCase) == 0)
							{
								part[HelperUtils.ContentGeometryTemplate] = cellMapValue.cellNewValue;
							}
							else if (row[HelperUtils.ContentGeometryParamDefinition].ToString().IndexOf(colPropName, StringComparison.Ordinal) >= 0)
							{
								var seperator = ',';
								var propNames = row[HelperUtils.ContentGeometryParamDefinition].ToString().Trim(seperator).Split(seperator);
								string newValue = string.Empty;
								foreach (var name in propNames)
								{
									var value = string.Compare(name, colPropName, StringComparison.OrdinalIgnoreCase) == 0 ?
												 cellMapValue.cellNewValue : row[name].ToString();
									newValue += name + "=" + ConvertGeoParmsValue(sheetDesData, name, value) + ",";
								}
								newValue = newValue.TrimEnd(',');
								part[HelperUtils.ContentGeometryParamDefinition] = newValue;
							}
							else if (string.Compare(colPropName, HelperUtils.Skey, StringComparison.OrdinalIgnoreCase) == 0 ||
								    (string.Compare(colPropName, HelperUtils.Type, StringComparison.OrdinalIgnoreCase) == 0))
							{
								// Both values are read from the already-updated row, so editing
								// either one rebuilds the whole definition. Skey "AB" with Type
								// "X" gives "SKEY=AB,TYPE=X"; with an empty Type it gives
								// "SKEY=AB".
								string isoSymbolDef = string.Empty;
								var skey = row[HelperUtils.Skey].ToString();
								var spType = row[HelperUtils.Type].ToString();
								if (!string.IsNullOrEmpty(skey))
									isoSymbolDef = "SKEY=" + skey;
								if (!string.IsNullOrEmpty(spType))
								{
									if (!string.IsNullOrEmpty(isoSymbolDef))
										isoSymbolDef += ",TYPE=" + spType;
									else
										isoSymbolDef = "TYPE=" + spType;
								}
								part[HelperUtils.ContentIsoSymbolDefinition] = isoSymbolDef;
							}
							else if (endIndex > 0)
							{
								if (part.Ports.Count > 0)
								{
									List<int> portIndex = new List<int>();
									var partialName = colPropName.Substring(0, endIndex);
									if (colPropName.IndexOf("_S-ALL", StringComparison.Ordinal) > 0)
									{
										for (int i = 0; i < part.Ports.Count; i++)
											portIndex.Add(i);
									}
									else
									{
										int index = 0;
										if (int.TryParse(colPropName.Substring(endIndex + 2, 1), out index))
										{
											portIndex.Add(index - 1);
										}
									}
									foreach (var pIndex in portIndex)
									{
										// Unit text other than the imperial or metric names,
										// compared without case, sets the port to Other.
										if (string.Compare(HelperUtils.NominalUnit, partialName, StringComparison.OrdinalIgnoreCase) == 0)
										{
											if (string.Compare(cellMapValue.cellNewValue, NominalDiameter.Imperial,
												               StringComparison.OrdinalIgnoreCase) == 0)
												part.Ports[pIndex].LinearUnit = Autodesk.ProcessPower.PartsRepository.Units.Imperial;
											else if (string.Compare(cellMapValue.cellNewValue, NominalDiameter.Metric,
												                     StringComparison.OrdinalIgnoreCase) == 0)
												part.Ports[pIndex].LinearUnit = Autodesk.ProcessPower.PartsRepository.Units.Metric;
											else
												part.Ports[pIndex].LinearUnit = Autodesk.ProcessPower.PartsRepository.Units.Other;
										}
										else if (string.Compare(HelperUtils.NominalDiameter, partialName, StringComparison.OrdinalIgnoreCase) == 0)
										{
											NominalDiameter nDiameter = part.Ports[pIndex].NominalDiameter;
											nDiameter.Value = Convert.ToDouble(cellMapValue.cellNewValue);
											part.Ports[pIndex].NominalDiameter = nDiameter;
										}
										else if (string.Compare(HelperUtils.EndType, partialName, StringComparison.OrdinalIgnoreCase) == 0)
										{
											part.Ports[pIndex].EndCondition = cellMapValue.cellNewValue;
										}
										else
											part.Ports[pIndex][partialName] = cellMapValue.cellNewValue;
									}
								}
							}
							else
							{
								part[colPropName] = cellMapValue.cellNewValue;
							}
							part.EndEdit();
							row.EndEdit();
						}
						catch (Exception ex)
						{
							part.CancelEdit();
							row.CancelEdit();
							throw;
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		private void Help_Click(object sender, RoutedEventArgs e)
		{
			InvokeHelp();
		}

		/// <summary>
		/// F1 and the help button open the same help topic.
		/// </summary>
		private void Window_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F1)
				InvokeHelp();
		}

		private void InvokeHelp()
		{
			HelpHookup.InvokeHelp("ResolveExcelImportChangesDialog");
		}

		#endregion

		#region methods handling data

		/// <summary>
		/// Creates the root labelled for spec or catalog parts and fills it with every family. The
		/// toolbar is enabled only when some family differs.
		/// </summary>
		private void InitTreeNode()
		{	
			if (IsSpec)
				m_topItem = new TreeViewItem() { Header = Properties.Resources.IDS_FRMT_SPEC_PARTS };
			else
				m_topItem = new TreeViewItem() { Header = Properties.Resources.IDS_FRMT_CATALOG_PARTS };

			TreeView.Items.Add(m_topItem);
			InitTreeNode(false);
			if (m_partFamilyNamesDiff == null || m_partFamilyNamesDiff.Count <= 0)
			{
				ToolbarBtnEnabled = false;
				return;
			}

			ToolbarBtnEnabled = true;
		}

		/// <summary>
		/// Adds one node per part type, showing the repository's display name, with one child per
		/// family. Tags hold the part type and family id that GetSelectedNode returns. Changed
		/// types and families get the changedColor brush; changed families also get a tooltip
		/// naming their sheet and the file. A family is labelled with its sheet name, or with its
		/// normalized short description when that name is empty.
		/// </summary>
		private void InitTreeNode(bool showDiff)
		{
			if (m_partFamilyNames == null)
				return;
			var pfDic = m_partFamilyNames;
			if (showDiff)
				pfDic = m_partFamilyNamesDiff;
			foreach (KeyValuePair<string, Dictionary<string, PartFamilyInfoHelper>> p in pfDic)
			{
				var isChange = false;
				string partType = p.Key;

				var displayName = partType;
				if (Repository != null)
					displayName = Repository.GetPartTypeDisplayName(partType);
				
		        TreeViewItem treeNode = new TreeViewItem();
				treeNode.Tag = partType;
				if (m_partFamilyNamesDiff != null && m_partFamilyNamesDiff.ContainsKey(partType))
				{
					treeNode.Background = (SolidColorBrush)FindResource("changedColor");
					isChange = true;
				}
		        treeNode.Header = displayName;
		        treeNode.ToolTip = null;

				var tvSubItemGroup = p.Value;
		        foreach (var subitem in tvSubItemGroup)
		        {
					var tvNodeSubItem = new TreeViewItem();
					tvNodeSubItem.Tag = subitem.Key;
					tvNodeSubItem.ToolTip = null;
					if (isChange && m_partFamilyNamesDiff[partType] != null && m_partFamilyNamesDiff[partType].ContainsKey(subitem.Key))
					{
						tvNodeSubItem.Background = (SolidColorBrush)FindResource("changedColor");
						if (m_ExcelSheetDic.ContainsKey(subitem.Key))
							tvNodeSubItem.ToolTip = string.Format(Properties.Resources.IDS_CB_TREENODE_TOOLTIP_DIFF, m_ExcelSheetDic[subitem.Key], System.IO.Path.GetFileName(m_excelFileName));
					}
					var sheetName = subitem.Value.PartFamilyShortDescription;
					// Ids in the family map come from m_ExcelSheetAndIdDic, and
					// FetchPartFamilyDataFromExcel adds each of those ids to m_ExcelSheetDic too.
					var tempName = m_ExcelSheetDic[subitem.Value.PartFamilyId];
					if (!string.IsNullOrEmpty(tempName))
						sheetName = tempName;
					
					tvNodeSubItem.Header = sheetName;
					treeNode.Items.Add(tvNodeSubItem);
		        }

				m_topItem.Items.Add(treeNode);
			}

			m_topItem.IsSelected = true;
			m_topItem.IsExpanded = true;
		}
       		
		/// <summary>
		/// First scans the workbook, then recreates the family, diff and pending maps. For each
		/// part type it loads every listed family and diffs those that have a sheet. A part type's
		/// groups are stored only after its inner loop. Returns false as soon as a diff fails,
		/// which leaves the current and later part types out of the maps.
		/// </summary>
		private bool FetchPartFamilyData()
		{
			var partsRepository = this.Repository;
            m_progressBar.SetMainOperationText(Properties.Resources.IDS_IMPORT_FROM_EXCEL_MAININFO);
            FetchPartFamilyDataFromExcel();
            m_progressBar.ProgressStep();
            m_partFamilyNames = new Dictionary<string, Dictionary<string, PartFamilyInfoHelper>>();
            m_partFamilyNamesDiff = new Dictionary<string, Dictionary<string, PartFamilyInfoHelper>>();
            m_changeCellsDic = new Dictionary<string, Dictionary<string, Hashtable>>();

            foreach (var item in m_ExcelSheetAndIdDic)
            {
                var partType = item.Key;
				var classProperties = partsRepository.GetPartPropertyNames(partType, false, false);
				var pfHelperGroup = new Dictionary<string, PartFamilyInfoHelper>();
				var pfHelperGroupDiff = new Dictionary<string, PartFamilyInfoHelper>();
				var cellsGroup = new Dictionary<string, Hashtable>();
                foreach (var partFamilyId in item.Value)
                {
                    if (!pfHelperGroup.ContainsKey(partFamilyId))
                    {
						var pfHelper = FetchPartFamilyData(partsRepository, partType, partFamilyId, classProperties);
						if (pfHelper == null)
						{
							// The family exists in the workbook but not in the repository, so it
							// is left out of the tree.
							MoreDateFromExcel = true;
							continue;
						}
						
						pfHelperGroup.Add(partFamilyId, pfHelper);

						if (m_ExcelSheetDic.ContainsKey(pfHelper.PartFamilyId))
						{
							DataTable dtFromExcelSheet = pfHelper.PartFamilyDataTable;

							var (findResult, cellChanges) = FindDifferenceByPartFamily(pfHelper.PartFamilyId, ref dtFromExcelSheet);
							if (findResult == DiffType.eFailed)
								return false;
							if (findResult == DiffType.eSucceedWithDiff)
							{
								if (!pfHelperGroupDiff.ContainsKey(partFamilyId))
									pfHelperGroupDiff.Add(partFamilyId, pfHelper);
								if (!cellsGroup.ContainsKey(partFamilyId))
									cellsGroup.Add(partFamilyId, cellChanges);
							}
						}
					}
                }
				// Stored even when empty, so a part type whose families are all missing still
				// appears as a node without children.
				if (!m_partFamilyNames.ContainsKey(partType))
					m_partFamilyNames.Add(partType, null);
				m_partFamilyNames[partType] = pfHelperGroup;

				if (pfHelperGroupDiff != null && pfHelperGroupDiff.Count > 0)
				{
					if (!m_partFamilyNamesDiff.ContainsKey(partType))
						m_partFamilyNamesDiff[partType] = pfHelperGroupDiff;
					if (!m_changeCellsDic.ContainsKey(partType))
						m_changeCellsDic[partType] = cellsGroup;
				}
				m_progressBar.ProgressStep();
            }

			if (m_partFamilyNamesDiff == null || m_partFamilyNamesDiff.Count <= 0)
			{
				ToolbarBtnEnabled = false;
				return true;
			}

			ToolbarBtnEnabled = true;
			return true;
		}

		/// <summary>
		/// Returns null without a database or when no part has the family guid. The first part
		/// supplies the short description, normalized as a sheet name against the descriptions
		/// already kept. An existing description is reused when part type, P3D graphic mode,
		/// all-ports-same flag, geometry script and parameters all match. Families with the same
		/// layout therefore share one description object.
		/// </summary>
		private PartFamilyInfoHelper FetchPartFamilyData(Autodesk.ProcessPower.PartsRepository.PartsRepository rp, string PartType, string FamilyID, StringCollection classProperties)
		{
			if (CurrentDatabase == null)
				return null;
			Autodesk.ProcessPower.PartsRepository.PartQueryResults results = rp.SelectPartsByFamilyGuid(PartType, FamilyID);
			Autodesk.ProcessPower.PartsRepository.Part part = results.NextPart();
			if (part == null)
				return null;
			
			string shortDescription = part[HelperUtils.ShortDescription].ToString();
			PartFamilyInfoHelper infoHelper = new PartFamilyInfoHelper(PartType, FamilyID, shortDescription);
			shortDescription = G2ExcelFileDecorator.NormalizeSheetName(shortDescription, m_sheetsDes.Keys, 0);
			infoHelper.PartFamilyShortDescription = shortDescription;
			SheetDescriptionData sheetDesData = G2FormatExcelExporter.GetSheetDescription(rp, null, PartType, part, FamilyID);
			
			foreach (SheetDescriptionData data in m_sheetsDes.Values)
			{
				if (data.PartType.Equals(PartType) && sheetDesData.GraphicMode.Equals("P3D")
					&& data.bAllPortSame.Equals(sheetDesData.bAllPortSame) && data.GeoScript.Equals(sheetDesData.GeoScript)
					&& data.GeoParms.Equals(sheetDesData.GeoParms))
				{
					sheetDesData = null;
					sheetDesData = data as SheetDescriptionData;
					break;
				}
			}
			DataTable dataTable = G2FormatExcelExporter.FechPartFamilyData(FamilyID, classProperties, sheetDesData, ref results, ref part);
			// The grid, the diff and Save work with the table from its second row onward.
			dataTable.Rows.RemoveAt(0);
			infoHelper.PartFamilyDataTable = dataTable;
			m_sheetsDes.Add(shortDescription, sheetDesData as ISheetDescription);
			return infoHelper;
		}

		/// <summary>
		/// Compares the family's sheet with its table, matching rows by PnPID on both sides while
		/// leaving PnPID values out of the comparison. Returns eFailed for an empty or unknown id
		/// or when the comparison throws; the exception text is shown in a message box. No diff, or
		/// an empty diff, gives eSucceedWithoutDiff. Otherwise the cell entries are copied into a
		/// new hashtable.
		/// </summary>
		private (DiffType diffType, Hashtable cellChanges) FindDifferenceByPartFamily(string partFamilyId, ref DataTable dt)
		{
			Hashtable hashTable = new Hashtable();
			if (string.IsNullOrEmpty(partFamilyId))
				return (DiffType.eFailed, hashTable);
			
			if (!m_ExcelSheetDic.ContainsKey(partFamilyId))
				return (DiffType.eFailed, hashTable);
			
			PnPExcelSheetImportSource sheetSource = new PnPExcelSheetImportSource(m_excelFileName, m_ExcelSheetDic[partFamilyId], m_wb);
			PnP3dCatalogFullRecordsImportTarget target = new PnP3dCatalogFullRecordsImportTarget(dt);
			PnPImportManager manager = new PnPImportManager(PnPDatabase.PnPID, PnPDatabase.PnPID, target, sheetSource);
			manager.IgnoringValues.Add(PnPDatabase.PnPID);
			PnPDifferances diff = null;
			try
			{
				diff = manager.FindDifferances();
				sheetSource.Dispose();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
				return (DiffType.eFailed, hashTable);
			}
			if (diff == null)
				return (DiffType.eSucceedWithoutDiff, hashTable);
			if (diff.MoreDateFromSource)
				MoreDateFromExcel = true;
			if (diff.HashTable.Count < 1)
				return (DiffType.eSucceedWithoutDiff, hashTable);
			foreach (DictionaryEntry h in diff.HashTable)
			{
				hashTable.Add(h.Key, h.Value);
			}
			return (DiffType.eSucceedWithDiff, hashTable);
		}

		/// <summary>
		/// Data-listing sheets, the spec sheet and the branch table are skipped. Each other sheet's
		/// header row is read; if the format-version column is present one row is skipped. The
		/// family id and class name are then taken from the next row. A sheet lacking either column
		/// or value is skipped.
		/// </summary>
		private void FetchPartFamilyDataFromExcel()
		{
			if (ExcelSheetNames == null)
				return;
			
			foreach (string name in ExcelSheetNames)
			{
				if (name.StartsWith(PnP3dExportManager.CatalogData, StringComparison.InvariantCultureIgnoreCase)
					|| name.StartsWith(PnP3dExportManager.SpecData, StringComparison.InvariantCultureIgnoreCase)
					|| string.Compare(name, Properties.Resources.IDS_EXPORT_SPECSHEET, StringComparison.OrdinalIgnoreCase) == 0 // the source file may be spec.
					|| string.Compare(name, Properties.Resources.IDS_EXPORT_BRANCHTABLE, StringComparison.OrdinalIgnoreCase) == 0) // the source file may be spec.
					continue;
				using (PnPExcelSheetImportSource source = new PnPExcelSheetImportSource(m_excelFileName, name, m_wb))
				{
					source.Prepare(null);
					StringCollection propNames = source.getPropertyNames();
					if (propNames.Contains(ExcelWrapper.CURRENT_G2_EXCEL_FORMAT_VERSION))
						source.Next();

					if (propNames.Contains(HelperUtils.PartFamilyId) && propNames.Contains(HelperUtils.PnPClassName) && source.Next())
					{
						string partFamilyId = source[HelperUtils.PartFamilyId];
						string partType = source[HelperUtils.PnPClassName];
						if (string.IsNullOrEmpty(partType) || string.IsNullOrEmpty(partFamilyId))
							continue;
						if (!m_ExcelSheetDic.ContainsKey(partFamilyId))
							m_ExcelSheetDic.Add(partFamilyId, name);
						if (!m_ExcelSheetAndIdDic.ContainsKey(partType))
							m_ExcelSheetAndIdDic.Add(partType, new StringCollection());
						m_ExcelSheetAndIdDic[partType].Add(partFamilyId);
					}
					m_progressBar.ProgressStep();
				}
			}
		}

		#endregion
		
		#region methods handling DataGrid

		/// <summary>
		/// Selecting the status column (display index 0) of a changed row selects every changed
		/// cell in that row, so Accept or Reject then act on them. The handler is detached while it
		/// sets IsSelected, which raises this event again, and reattached in finally.
		/// </summary>
		private void GridView_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
		{
			if (GridView.SelectedCells == null || GridView.SelectedCells.Count == 0)
				return;
			// change the column change status bulk to one by one cell. 
			var list = GridView.SelectedCells.Where(p => p.Column.DisplayIndex == 0).ToList();
			if (list.Any())
			{
				try
				{
					GridView.SelectedCellsChanged -= GridView_SelectedCellsChanged;
					foreach (var cellInfo in list)
					{
						GVRow obj = cellInfo.Item as GVRow;
						if (obj != null)
						{
							var index = m_dataContext.IndexOf(obj);
							if (obj.HasChange && index != -1)
							{
								var rowContainer = GetRow(GridView, index);
								if (rowContainer != null)
								{
									var selectedCols = obj.Row.Values.Where(p => p.IsChanged).Select(p => p.ColumnName).ToArray();
									// Columns are found by header text, which CreateColumn set to
									// the column name.
									var gvCols = GridView.Columns.Select(p => p.Header.ToString()).ToList();
									foreach (var col in selectedCols)
									{
										var colIndex = gvCols.IndexOf(col);
										var cell = GetCell(GridView, rowContainer, index, colIndex);
										if (cell != null)
											cell.IsSelected = true;
									}
								}
							}
						}
					}
				}
				finally
				{
					GridView.SelectedCellsChanged += GridView_SelectedCellsChanged;
				}
			}
		}

		/// <summary>
		/// A virtualized row has no container yet. The grid lays out, scrolls to the row and
		/// retries, and the result can still be null.
		/// </summary>
		public static DataGridRow GetRow(DataGrid dataGrid, int rowIndex)
		{
			DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
			if (row == null)
			{
				dataGrid.UpdateLayout();
				dataGrid.ScrollIntoView(dataGrid.Items[rowIndex]);
				row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
			}
			return row;
		}

		// used for rgrid.row not conatain the cell
		public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int rowIndex, int columnIndex)
		{
			if (rowContainer != null)
			{
				DataGridCellsPresenter presenter = DataGridHelper.GetVisualChild<DataGridCellsPresenter>(rowContainer);
				if (presenter == null)
					return null;
				// try to get the cell but it may possibly be virtualized
				DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
				if (cell == null)
				{
					// now try to bring into view and retreive the cell
					dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[columnIndex]);
					cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
				}
				return cell;
			}
			return null;
		}

		#endregion

		#region class method

		private void AcceptButton_Click(object sender, RoutedEventArgs e)
		{
			CellChange(true);
		}

		private void RejetButton_Click(object sender, RoutedEventArgs e)
		{
			CellChange(false);
		}

		private void AcceptAllButton_Click(object sender, RoutedEventArgs e)
		{
			AllCellChange(true);
		}

		private void RejetAllButton_Click(object sender, RoutedEventArgs e)
		{
			AllCellChange(false);
		}

		/// <summary>
		/// Works only with a family node selected. It turns the selected grid cells into pending
		/// keys and moves those, without validating them.
		/// </summary>
		private void CellChange(bool isAccept)
		{
			var (parentNode, node) = GetSelectedNode();
			if (string.IsNullOrEmpty(node))
				return;
			if (!m_partFamilyNames.ContainsKey(parentNode))
				return;
			if (!m_changeCellsDic.ContainsKey(parentNode) || !m_changeCellsDic[parentNode].ContainsKey(node))
				return;
			var changedCells = m_changeCellsDic[parentNode][node];
			if (changedCells == null || changedCells.Count == 0)
				return;
			var selectedCells = SelectedCellsToChangeMap(changedCells);
			AcceptRejectImportDataGrid(isAccept, parentNode, node, selectedCells);
		}

		/// <summary>
		/// With the root selected, every part type is validated first, and cells move only if all
		/// pass. A part-type node validates and moves that type. A family node moves all of that
		/// family's pending cells without validation. Validation also runs for Reject All, so an
		/// invalid pending number blocks rejecting at root or part-type level.
		/// </summary>
		private void AllCellChange(bool isAccept)
		{
			var (parentNode, node) = GetSelectedNode();
			if (string.IsNullOrEmpty(node))
			{
				foreach (var type in m_partFamilyNames.Keys)
				{
					if (!CheckChangedValueIsValid(type))
						return;
				}
				foreach (var type in m_partFamilyNames.Keys)
				{
					AcceptRejectImportDataGridByPartType(isAccept, type);
				}
				return;
			}
			else if (m_partFamilyNames.ContainsKey(node))
			{
				if (!CheckChangedValueIsValid(node))
					return;
				AcceptRejectImportDataGridByPartType(isAccept, node);
				return;
			}

			if (!m_partFamilyNames.ContainsKey(parentNode))
				return;
			if (!m_changeCellsDic.ContainsKey(parentNode) || !m_changeCellsDic[parentNode].ContainsKey(node))
				return;
			var changedCells = m_changeCellsDic[parentNode][node];
			if (changedCells == null || changedCells.Count == 0)
				return;
			var gridCells = changedCells.Keys.Cast<MapCellKey>().ToList();
			AcceptRejectImportDataGrid(isAccept, parentNode, node, gridCells);
		}

		/// <summary>
		/// Accepts (or rejects) the given pending cell changes of one family: each moves to the approved (or rejected)
		/// cells and leaves the pending ones; the family's grid is then shown again.
		/// </summary>
		private void AcceptRejectImportDataGrid(bool isAccept, string parentNode, string node, List<MapCellKey> cells)
		{
			Hashtable changes = m_changeCellsDic[parentNode][node];
			foreach (MapCellKey key in cells)
			{
				if (!changes.ContainsKey(key))
					continue;
				if (isAccept)
					AddToApprovedCellsDic(key, (MapCellValue)changes[key], parentNode, node);
				else
					AddToRejectedCellsDic(key, (MapCellValue)changes[key], parentNode, node);
				// Removing the key after copying it keeps each cell in exactly one of the pending
				// map and the target map.
				changes.Remove(key);
			}
			var pfHelper = m_partFamilyNames[parentNode][node];
			SheetDescriptionData sheetDesData = null;
			if (m_sheetsDes.ContainsKey(pfHelper.PartFamilyShortDescription))
				sheetDesData = m_sheetsDes[pfHelper.PartFamilyShortDescription] as SheetDescriptionData;
			// The rebind shows the moved cells unflagged, now that they have left the pending map.
			m_dataContext.Clear();
			GridView.Columns.Clear();
			BindDataGrid(pfHelper.PartFamilyDataTable, parentNode, node, sheetDesData);
		}

		/// <summary>
		/// Whether every pending change of the part type's families holds a value its column takes (see IsValid); the
		/// first that does not is reported and false returned.
		/// </summary>
		private bool CheckChangedValueIsValid(string type)
		{
			if (!m_changeCellsDic.ContainsKey(type) || !m_partFamilyNames.ContainsKey(type))
				return true;
			foreach (var family in m_changeCellsDic[type])
			{
				SheetDescriptionData sheetDesData = null;
				// With no description found for the family, IsValid passes every value.
				if (m_partFamilyNames[type].TryGetValue(family.Key, out var pfHelper) && m_sheetsDes.ContainsKey(pfHelper.PartFamilyShortDescription))
					sheetDesData = m_sheetsDes[pfHelper.PartFamilyShortDescription] as SheetDescriptionData;
				foreach (DictionaryEntry cell in family.Value)
				{
					MapCellKey key = (MapCellKey)cell.Key;
					if (!IsValid(sheetDesData, key.colName, ((MapCellValue)cell.Value).cellNewValue))
					{
						MessageBox.Show(Properties.Resources.IDS_INVALID_NUM_MSG + " (" + family.Key + ", " + key.colName + ")", Properties.Resources.IDS_WARNING);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Copies every pending cell of every family of the type into the target map, then drops
		/// the whole type from the pending map. The grid is not rebound here.
		/// </summary>
		private void AcceptRejectImportDataGridByPartType(bool isAccept, string type)
		{
			if (!m_changeCellsDic.ContainsKey(type) || m_changeCellsDic[type].Count == 0)
				return;
			foreach (var subItem in m_changeCellsDic[type])
			{
				if (subItem.Value.Count != 0)
				{
					foreach (MapCellKey key in subItem.Value.Keys)
					{
						if (isAccept)
							AddToApprovedCellsDic(key, (MapCellValue)subItem.Value[key], type, subItem.Key);
						else
							AddToRejectedCellsDic(key, (MapCellValue)subItem.Value[key], type, subItem.Key);
					}
				}
			}
			m_changeCellsDic.Remove(type);
		}

		/// <summary>
		/// Turns each selected data cell into a key from its row's PnPID and its column header,
		/// keeping only keys present in the pending table. A cell in row PnPID 42, column "Foo",
		/// gives (42, "Foo").
		/// </summary>
		private List<MapCellKey> SelectedCellsToChangeMap(Hashtable cellchanges)
		{
			List<MapCellKey> copyCellsChange = new List<MapCellKey>();
			foreach (var cellInfo in GridView.SelectedCells)
			{
				// Skip the change status column
				if (cellInfo.Column as DataGridTemplateColumn == DG_Header)
					continue;
				if (cellInfo.Item is GVRow obj && obj.Row.ContainsKey(PnPDatabase.PnPID)
					&& obj.Row[PnPDatabase.PnPID].Value != null)
				{
					// Declared without new and filled field by field, which compiles only because
					// MapCellKey is a struct.
					MapCellKey key;
					key.id = Convert.ToInt32(obj.Row[PnPDatabase.PnPID].Value);
					key.colName = cellInfo.Column.Header.ToString();
					if (cellchanges.Contains(key))
						copyCellsChange.Add(key);
				}
			}
			return copyCellsChange;
		}

		/// <summary>
		/// The first value stored for a key stays; a later approval of the same key is ignored.
		/// AddToRejectedCellsDic works the same way.
		/// </summary>
		private void AddToApprovedCellsDic(MapCellKey key, MapCellValue value, string parentNode, string node)
		{
			if (!m_approvedCellsDic.ContainsKey(parentNode))
				m_approvedCellsDic.Add(parentNode, new Dictionary<string, Hashtable>());
			if (!m_approvedCellsDic[parentNode].ContainsKey(node))
				m_approvedCellsDic[parentNode].Add(node, new Hashtable());
			if (!m_approvedCellsDic[parentNode][node].ContainsKey(key))
				m_approvedCellsDic[parentNode][node].Add(key, value);
		}

		private void AddToRejectedCellsDic(MapCellKey key, MapCellValue value, string parentNode, string node)
		{
			if (!m_rejectedCellsDic.ContainsKey(parentNode))
				m_rejectedCellsDic.Add(parentNode, new Dictionary<string, Hashtable>());
			if (!m_rejectedCellsDic[parentNode].ContainsKey(node))
				m_rejectedCellsDic[parentNode].Add(node, new Hashtable());
			if (!m_rejectedCellsDic[parentNode][node].ContainsKey(key))
				m_rejectedCellsDic[parentNode][node].Add(key, value);
		}

		#endregion

        #region Properties and nested type

        /// <summary>
        /// eFailed makes FetchPartFamilyData stop loading. The two success values decide whether a
        /// family joins the diff and pending maps.
        /// </summary>
        private enum DiffType
        {
            eSucceedWithDiff = 0,
            eSucceedWithoutDiff = 1,
            eFailed = 2,
        }

        #endregion
    }
}
