using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Autodesk.ProcessPower.PnPAcExeBrandRes;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI;

/// <summary>
/// Interaction logic for WallThicknessEditMapping.xaml
/// </summary>
public class WallThicknessEditMapping : Window, IComponentConnector, IStyleConnector
{
  private static string s_UndoMarker = "EditWallThicknessMappingDialog";

  private readonly WallThicknessCustomComparer m_Sorter = new();

  private SnCManager m_SnCManager;

  private bool m_bCompleteRefresh;

  private bool m_bIniting = true;

  private readonly ObservableCollection<WallThicknessMapRow> m_MappingDataContext = new();

  private string m_activedCatalogName = string.Empty;

  private Dictionary<string, CatalogFileObject> m_CatalogFileobjects;

  public WallThicknessEditMapping(
    string activedCatalogName,
    ref Dictionary<string, CatalogFileObject> CatalogFileobjects)
  {
    InitializeComponent();
    m_activedCatalogName = activedCatalogName;
    ExtraInitializeComponent(ref CatalogFileobjects);
    Services.Tracker.Track(this);
  }

  private void ExtraInitializeComponent(ref Dictionary<string, CatalogFileObject> CatalogFileobjects)
  {
    Icon = HelperUtils.loadIcon(PnPAcExeBrandRes.Resourses.SEAppIco);
    m_CatalogFileobjects = CatalogFileobjects;
    PopulateCatalogCombo();
    foreach (var catalogFileObject in m_CatalogFileobjects.Values) catalogFileObject.UndoRecorder.WriteStartMark(s_UndoMarker);
    m_bIniting = false;
  }

  private void FilterComboFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    if (sender is ComboBox comboBox)
    {
      var text = comboBox.SelectedItem?.ToString();
      if (comboBox.StaysOpenOnEdit || string.IsNullOrEmpty(text)) return;
      HandleColumnFilterChanged();
    }
  }

  private void Help_Click(object sender, RoutedEventArgs e)
  {
    InvokeHelp();
  }

  private void InvokeHelp()
  {
    HelpHookup.InvokeHelp("EditDINWallThicknessMappingTableDialog");
  }

  private void Window_KeyUp(object sender, KeyEventArgs e)
  {
    if (e.Key == Key.F1) InvokeHelp();
  }

  private void Cancel_Click(object sender, RoutedEventArgs e)
  {
    DialogResult = false;
    Close();
  }

  private void Window_Closing(object sender, CancelEventArgs e)
  {
    PreClose();
  }

  private void Apply_Click(object sender, RoutedEventArgs e)
  {
    SaveChanges();
    foreach (var catalogFileObject in m_CatalogFileobjects.Values) catalogFileObject.UndoRecorder.DiscardUndo(s_UndoMarker);
    FetchSelectedCatalogItem().CatalogModified = true;
    DialogResult = m_bCompleteRefresh;
    Close();
  }

  private void CatalogsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    RefreshView();
  }

  private void AddRowButton_Click(object sender, RoutedEventArgs e)
  {
    AddNewRow();
  }

  private void RemoveRowButton_Click(object sender, RoutedEventArgs e)
  {
    RemoveSelectedRows();
  }

  private void WallMapping_GridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    AddRowButton.IsEnabled = true;
    RemoveRowButton.IsEnabled = true;
    if (WallMapping_GridView.SelectedItems.Count <= 0)
      RemoveRowButton.IsEnabled = false;
  }

  private void Form_Loaded(object Sender, EventArgs args)
  {
    Helper.DisableMaxmizeAndMinimizBox(this);
  }

  private void PopulateCatalogCombo()
  {
    if (m_CatalogFileobjects == null) return;
    ComboBoxItem activeCatalogItem = null;
    foreach (var catalogFileObject in m_CatalogFileobjects.Values)
    {
      var catalogItem = new ComboBoxItem
      {
        Content = catalogFileObject.PartsRepository.Name,
        ToolTip = catalogFileObject.FileName
      };
      CatalogsComboBox.Items.Add(catalogItem);
      if (catalogFileObject.FileName == m_activedCatalogName) activeCatalogItem = catalogItem;
    }
    if (activeCatalogItem != null)
    {
      CatalogsComboBox.SelectedItem = activeCatalogItem;
    }
    else
    {
      if (CatalogsComboBox.Items.Count > 0) CatalogsComboBox.SelectedIndex = 0;
    }
  }

  private CatalogFileObject FetchSelectedCatalogItem()
  {
    if (!(CatalogsComboBox.SelectedItem is ComboBoxItem comboBoxItem)) return null;
    if (comboBoxItem.ToolTip == null) return null;
    var catalogFileName = comboBoxItem.ToolTip.ToString();
    if (string.IsNullOrEmpty(catalogFileName)) return null;
    if (m_CatalogFileobjects == null) return null;
    CatalogFileObject value = null;
    m_CatalogFileobjects.TryGetValue(catalogFileName, out value);
    return value;
  }

  private void HandleColumnFilterChanged()
  {
    var catalogFileObject = FetchSelectedCatalogItem();
    if (catalogFileObject == null) return;
    var dictionary = new Dictionary<string, object>();
    foreach (DataGridColumn dataGridColumn in WallMapping_GridView.Columns)
    {
      var columnHeaderComboBox = DataGridHelper.getColumnHeaderComboBox(dataGridColumn);
      if (columnHeaderComboBox != null)
      {
        var propertyName = columnHeaderComboBox.Tag.ToString();
        if (!string.IsNullOrEmpty(propertyName))
        {
          var selectedItem = columnHeaderComboBox.SelectedItem;
          if (selectedItem != null && !string.IsNullOrEmpty(selectedItem.ToString()) &&
              !selectedItem.Equals(Properties.Resources.IDS_ALL))
            dictionary.Add(propertyName, selectedItem);
        }
      }
    }
    RunFilter(dictionary);
  }

  private void RefreshView()
  {
    var catalogFileObject = FetchSelectedCatalogItem();
    if (catalogFileObject == null) return;
    var wallThicknessMappingTable = catalogFileObject.PipePartCatalog.WallThicknessMappingTable;
    if (wallThicknessMappingTable == null) return;
    var propertyNames = wallThicknessMappingTable.PropertyNames;
    var stringCollection = new StringCollection();
    foreach (var propertyName in propertyNames)
      stringCollection.Add(Helper.GetPropertyDisplayName(catalogFileObject.PartsRepository, propertyName));
    ClearColumns();
    AddColumns(propertyNames, stringCollection);
    LoadData(wallThicknessMappingTable);
    AddFilters();
    WallMapping_GridView.DataContext = m_MappingDataContext;
  }

  private void ClearColumns()
  {
    WallMapping_GridView.Columns.Clear();
  }

  private void AddColumns(
    StringCollection PropertyNames,
    StringCollection PropertyDisplayNames)
  {
    for (var index = 0; index < PropertyNames.Count; ++index)
      AddColumn(PropertyNames[index], PropertyDisplayNames[index]);
  }

  private void AddColumn(string PropertyName, string PropertyDisplayName)
  {
    var dataGridTemplateColumn = new DataGridTemplateColumn();
    var tagData = new TagData(PropertyName, PropertyDisplayName);
    dataGridTemplateColumn.Header = CreateColumnHeader(PropertyName, PropertyDisplayName);
    var path = "WTME[" + PropertyName + "]";
    var binding = new Binding
    {
      Path = new PropertyPath(path),
      Mode = BindingMode.TwoWay,
      UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
    };
    var textBoxFactory = new FrameworkElementFactory(typeof(TextBox));
    textBoxFactory.SetBinding(TextBox.TextProperty, binding);
    var style = (Style)FindResource("DataGridCell_Text");
    textBoxFactory.SetValue(StyleProperty, style);
    var gridFactory = new FrameworkElementFactory(typeof(Grid));
    gridFactory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
    gridFactory.SetValue(TagProperty, tagData);
    gridFactory.AppendChild(textBoxFactory);
    var dataTemplate = new DataTemplate
    {
      VisualTree = gridFactory
    };
    dataGridTemplateColumn.CellTemplate = dataTemplate;
    dataGridTemplateColumn.CellStyle = (Style)FindResource("ValueCellStyle");

    WallMapping_GridView.Columns.Add(dataGridTemplateColumn);
  }

  private DataGridColumnHeader CreateColumnHeader(string PropertyName, string PropertyDisplayName)
  {
    var grid = new Grid();
    grid.HorizontalAlignment = HorizontalAlignment.Stretch;
    grid.Background = Brushes.White;
    grid.Tag = PropertyName;
    var rowDefinition1 = new RowDefinition();
    var rowDefinition2 = new RowDefinition();
    var rowDefinition3 = new RowDefinition();
    grid.RowDefinitions.Add(rowDefinition1);
    grid.RowDefinitions.Add(rowDefinition2);
    grid.RowDefinitions.Add(rowDefinition3);
    rowDefinition2.Height = new GridLength(3.0);
    var textBlock = new TextBlock();
    textBlock.HorizontalAlignment = HorizontalAlignment.Center;
    textBlock.VerticalAlignment = VerticalAlignment.Center;
    textBlock.Text = PropertyDisplayName;
    textBlock.Margin = new Thickness(0.0, 3.0, 0.0, 3.0);
    grid.Children.Add(textBlock);
    Grid.SetRow(textBlock, 0);
    var polygon = new Polygon();
    polygon.Points.Add(new Point(0.0, 5.0));
    polygon.Points.Add(new Point(5.0, 10.0));
    polygon.Points.Add(new Point(10.0, 5.0));
    polygon.Points.Add(new Point(0.0, 5.0));
    polygon.Fill = SystemColors.ControlDarkBrush;
    grid.Children.Add(polygon);
    polygon.HorizontalAlignment = HorizontalAlignment.Right;
    polygon.VerticalAlignment = VerticalAlignment.Center;
    textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
    polygon.Margin = new Thickness(textBlock.DesiredSize.Width + 20.0, 0.0, 0.0, 0.0);
    polygon.Visibility = Visibility.Hidden;
    Grid.SetRow(polygon, 0);
    var border1 = new Border();
    border1.BorderThickness = new Thickness(1.0);
    border1.BorderBrush = SystemColors.ControlDarkBrush;
    border1.VerticalAlignment = VerticalAlignment.Top;
    grid.Children.Add(border1);
    Grid.SetRow(border1, 1);
    var border2 = new Border();
    border2.BorderThickness = new Thickness(1.0);
    border2.BorderBrush = SystemColors.ControlLightBrush;
    border2.VerticalAlignment = VerticalAlignment.Bottom;
    grid.Children.Add(border2);
    Grid.SetRow(border2, 1);
    var comboBox = new ComboBox();
    comboBox.Name = "FilterCombo";
    comboBox.Margin = new Thickness(1.0, 2.0, 1.0, 2.0);
    comboBox.HorizontalAlignment = HorizontalAlignment.Stretch;
    comboBox.VerticalAlignment = VerticalAlignment.Bottom;
    comboBox.Tag = PropertyName;
    comboBox.IsEditable = true;
    comboBox.IsReadOnly = false;
    comboBox.SelectionChanged += FilterComboFilter_SelectionChanged;
    comboBox.HorizontalContentAlignment = HorizontalAlignment.Left;
    grid.Children.Add(comboBox);
    Grid.SetRow(comboBox, 2);
    var dataGridColumnHeader = new DataGridColumnHeader();
    dataGridColumnHeader.Content = grid;
    dataGridColumnHeader.MouseDoubleClick += DGCHeader_MouseDown;
    return dataGridColumnHeader;
  }

  private void DGCHeader_MouseDown(object sender, MouseEventArgs e)
  {
    if (!(sender is DataGridColumnHeader header)) return;
    WallMapping_GridView.CanUserSortColumns = true;
    Sort(header.Content);
  }

  private void Sort(object headerContent)
  {
    if (!(headerContent is Grid grid)) return;
    foreach (DataGridColumn dataGridColumn in WallMapping_GridView.Columns)
    {
      var columnHeaderGrid = DataGridHelper.getColumnHeaderGrid(dataGridColumn);
      if (columnHeaderGrid != null)
      {
        var columnHeaderPoly = DataGridHelper.getColumnHeaderPoly(dataGridColumn);
        if (columnHeaderPoly != null)
        {
          var rotateTransform = new RotateTransform(180.0, 5.0, 7.5);
          columnHeaderPoly.RenderTransform = rotateTransform;
          if (columnHeaderGrid.Tag.ToString() == grid.Tag.ToString())
          {
            columnHeaderPoly.Visibility = Visibility.Visible;
            if (m_Sorter.SortBy.Equals(grid.Tag.ToString()) && m_Sorter.SortDirection == ListSortDirection.Ascending)
            {
              rotateTransform.Angle = 0.0;
              rotateTransform.CenterX = 5.0;
              rotateTransform.CenterY = 7.5;
              columnHeaderPoly.RenderTransform = rotateTransform;
            }
          }
          else
          {
            columnHeaderPoly.Visibility = Visibility.Hidden;
          }
        }
      }
    }
    Sort(grid.Tag.ToString());
  }

  private void Sort(string SortByPropertyName)
  {
    var Direction = ListSortDirection.Ascending;
    if (m_Sorter.SortBy.Equals(SortByPropertyName) && m_Sorter.SortDirection == ListSortDirection.Ascending)
      Direction = ListSortDirection.Descending;
    Sort(SortByPropertyName, Direction);
  }

  private void Sort(string SortByPropertyName, ListSortDirection Direction)
  {
    var listCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(WallMapping_GridView.ItemsSource);
    m_Sorter.SortBy = SortByPropertyName;
    m_Sorter.SortDirection = Direction;
    listCollectionView.CustomSort = m_Sorter;
    WallMapping_GridView.Items.Refresh();
  }

  private void AddFilters()
  {
    foreach (DataGridColumn dataGridColumn in WallMapping_GridView.Columns)
    {
      var columnHeaderComboBox = DataGridHelper.getColumnHeaderComboBox(dataGridColumn);
      if (columnHeaderComboBox != null && columnHeaderComboBox.Tag != null)
      {
        columnHeaderComboBox.Items.Add(Properties.Resources.IDS_ALL);
        var propertyName = columnHeaderComboBox.Tag.ToString();
        foreach (var mapRow in m_MappingDataContext)
        {
          var value = mapRow.WTME[propertyName];
          if (value != null && !string.IsNullOrEmpty(value.ToString()) && !columnHeaderComboBox.Items.Contains(value))
            columnHeaderComboBox.Items.Add(value);
        }
        columnHeaderComboBox.SelectedIndex = 0;
      }
    }
  }

  private void RunFilter(Dictionary<string, object> FilterDict)
  {
    if (FilterDict == null || FilterDict.Count == 0)
    {
      WallMapping_GridView.DataContext = m_MappingDataContext;
    }
    else
    {
      var progressDialog = new ProgressDialog(ref m_SnCManager);
      if (m_MappingDataContext.Count == 0) return;
      progressDialog.ProgressIncrement = 100.0 / m_MappingDataContext.Count;
      progressDialog.SetMainOperationText(Properties.Resources.IDS_WTEMD_PROGRESS_FILTER);
      progressDialog.Show();
      var arrayList = new ArrayList();
      try
      {
        foreach (var wallThicknessMapRow in m_MappingDataContext)
        {
          progressDialog.ProgressStep();
          if (wallThicknessMapRow != null)
          {
            var matches = true;
            foreach (var keyValuePair in FilterDict)
            {
              var key = keyValuePair.Key;
              var filterValue = keyValuePair.Value;
              if (filterValue != null)
              {
                if (key == HelperUtils.NominalDiameter)
                {
                  var nominalDiameter = NominalDiameter.FromDisplayString(
                    NominalDiameterMap.DefaultMap,
                    filterValue.ToString());
                  if (nominalDiameter.IsNull || nominalDiameter.Equals(wallThicknessMapRow.WTME[key])) continue;
                  matches = false;
                  break;
                }

                var rowValue = wallThicknessMapRow.WTME[key];
                if (!filterValue.Equals(rowValue))
                {
                  matches = false;
                  break;
                }
              }
            }
            if (matches) arrayList.Add(wallThicknessMapRow);
          }
        }
        WallMapping_GridView.DataContext = arrayList;
      }
      catch
      {
      }
      progressDialog.ProgressStepComplete();
    }
  }

  private void LoadData(WallThicknessMappingTable WTMP)
  {
    m_MappingDataContext.Clear();
    var wallThicknessMappingResults = WTMP.Select();
    if (wallThicknessMappingResults == null) return;
    while (true)
    {
      var wallThicknessMapEntry = wallThicknessMappingResults.Next();
      if (wallThicknessMapEntry == null) break;
      var wallThicknessMapRow = new WallThicknessMapRow
      {
        IsModified = false,
        WTME = wallThicknessMapEntry
      };
      m_MappingDataContext.Add(wallThicknessMapRow);
    }
  }

  private void SaveChanges()
  {
    var progressDialog = new ProgressDialog(ref m_SnCManager);
    if (m_MappingDataContext.Count == 0) return;
    progressDialog.ProgressIncrement = 100.0 / m_MappingDataContext.Count;
    progressDialog.SetMainOperationText(Properties.Resources.IDS_WTEMD_PROGRESS_SAVE);
    progressDialog.Show();
    try
    {
      var catalogFileObject = FetchSelectedCatalogItem();
      if (catalogFileObject == null) return;
      var wallThicknessMappingTable = catalogFileObject.PipePartCatalog.WallThicknessMappingTable;
      if (wallThicknessMappingTable == null) return;
      WallMapping_GridView.CommitEdit();
      if (m_MappingDataContext == null) return;
      foreach (var wallThicknessMapRow in m_MappingDataContext)
      {
        progressDialog.ProgressStep();
        if (wallThicknessMapRow != null && wallThicknessMapRow.WTME != null && wallThicknessMapRow.IsModified &&
            wallThicknessMappingTable.Find(wallThicknessMapRow.WTME.Id) != null)
        {
          m_bCompleteRefresh = true;
          var wtme = wallThicknessMapRow.WTME;
        }
      }
    }
    catch
    {
    }
    progressDialog.ProgressStepComplete();
  }

  private void AddNewRow()
  {
    var catalogFileObject = FetchSelectedCatalogItem();
    if (catalogFileObject == null) return;
    var wallThicknessMappingTable = catalogFileObject.PipePartCatalog.WallThicknessMappingTable;
    if (wallThicknessMappingTable == null) return;
    var wallThicknessMapEntry = wallThicknessMappingTable.NewMapEntry();
    if (wallThicknessMapEntry == null) return;
    wallThicknessMappingTable.Add(wallThicknessMapEntry);
    m_bCompleteRefresh = true;
    var wallThicknessMapRow = new WallThicknessMapRow
    {
      IsModified = false,
      WTME = wallThicknessMapEntry
    };
    m_MappingDataContext.Add(wallThicknessMapRow);
    WallMapping_GridView.SelectedIndex = WallMapping_GridView.Items.Count - 1;
    WallMapping_GridView.ScrollIntoView(WallMapping_GridView.SelectedItem);
  }

  private void RemoveSelectedRows()
  {
    var catalogFileObject = FetchSelectedCatalogItem();
    if (catalogFileObject == null) return;
    if (catalogFileObject.PipePartCatalog.WallThicknessMappingTable == null) return;
    var selectedIndex = WallMapping_GridView.SelectedIndex;
    var tmpRows = new List<WallThicknessMapRow>();
    foreach (WallThicknessMapRow selectedItem in WallMapping_GridView.SelectedItems)
      if (selectedItem != null)
      {
        var wtme = selectedItem.WTME;
        if (wtme == null) return;
        wtme.Delete();
        m_bCompleteRefresh = true;
        if (!tmpRows.Contains(selectedItem))
          tmpRows.Add(selectedItem);
      }
    foreach (var wallThicknessMapRow in tmpRows)
      m_MappingDataContext.Remove(wallThicknessMapRow);
    if (selectedIndex != -1 && selectedIndex >= 0 &&
        selectedIndex < WallMapping_GridView.Items.Count)
      WallMapping_GridView.SelectedIndex = selectedIndex;
  }

  private void PreClose()
  {
    foreach (var catalogFileObject in m_CatalogFileobjects.Values)
    {
      var redoRecording = catalogFileObject.UndoRecorder.EnableRedoRecording(false);
      try
      {
        catalogFileObject.UndoRecorder.Undo(s_UndoMarker);
      }
      catch (Exception)
      {
      }
      finally
      {
        catalogFileObject.UndoRecorder.EnableRedoRecording(redoRecording);
      }
    }
    m_bCompleteRefresh = false;
  }

  private void CellValueChanged(object sender, TextChangedEventArgs e)
  {
    if (((Grid)((TextBox)sender).Parent).DataContext is WallThicknessMapRow row && !m_bIniting)
      row.IsModified = true;
  }

  /// <summary>
  /// InitializeComponent
  /// </summary>  
  [DebuggerNonUserCode]
  [GeneratedCode("PresentationBuildTasks", "10.0.0.0")]
  public void InitializeComponent()
  {
    if (_contentLoaded)
      return;
    _contentLoaded = true;
    Uri resourceLocator = new Uri("/SpecsAndCatalogsEditor;component/wallthicknesseditmapping.xaml", UriKind.Relative);
    Application.LoadComponent(this, resourceLocator);
  }

  [DebuggerNonUserCode]
  [GeneratedCode("PresentationBuildTasks", "10.0.0.0")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  void IComponentConnector.Connect(int connectionId, object target)
  {
    switch (connectionId)
    {
      case 1:
        ((WallThicknessEditMapping)target).Closing += Window_Closing;
        ((WallThicknessEditMapping)target).Loaded += Form_Loaded;
        ((WallThicknessEditMapping)target).KeyUp += Window_KeyUp;
        break;
      case 3:
        MainDockPanel = (DockPanel)target;
        break;
      case 4:
        TopGrid = (Grid)target;
        break;
      case 5:
        CatalogLabel = (Label)target;
        break;
      case 6:
        CatalogsComboBox = (ComboBox)target;
        CatalogsComboBox.SelectionChanged += CatalogsComboBox_SelectionChanged;
        break;
      case 7:
        BottomGrid = (Grid)target;
        break;
      case 8:
        Apply = (Button)target;
        Apply.Click += Apply_Click;
        break;
      case 9:
        Cancel = (Button)target;
        Cancel.Click += Cancel_Click;
        break;
      case 10:
        Help = (Button)target;
        Help.Click += Help_Click;
        break;
      case 11:
        TableGroupBox = (GroupBox)target;
        break;
      case 12:
        TopDockPanel = (DockPanel)target;
        break;
      case 13:
        RowButtonsGrid = (Grid)target;
        break;
      case 14:
        AddRowButton = (Button)target;
        AddRowButton.Click += AddRowButton_Click;
        break;
      case 15:
        RemoveRowButton = (Button)target;
        RemoveRowButton.Click += RemoveRowButton_Click;
        break;
      case 16:
        ListViewGrid = (Grid)target;
        break;
      case 17:
        WallMapping_GridView = (DataGrid)target;
        WallMapping_GridView.SelectionChanged += WallMapping_GridView_SelectionChanged;
        break;
      default:
        _contentLoaded = true;
        break;
    }
  }

  [DebuggerNonUserCode]
  [GeneratedCode("PresentationBuildTasks", "10.0.0.0")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  void IStyleConnector.Connect(int connectionId, object target)
  {
    if (connectionId != 2) return;
    var eventSetter = new EventSetter();
    eventSetter.Event = TextBox.TextChangedEvent;
    eventSetter.Handler = new TextChangedEventHandler(CellValueChanged);
    ((Style)target).Setters.Add(eventSetter);
  }

  internal System.Windows.Controls.DockPanel MainDockPanel;
  internal System.Windows.Controls.Grid TopGrid;
  internal System.Windows.Controls.Label CatalogLabel;
  internal System.Windows.Controls.ComboBox CatalogsComboBox;
  internal System.Windows.Controls.Grid BottomGrid;
  internal System.Windows.Controls.Button Apply;
  internal System.Windows.Controls.Button Cancel;
  internal System.Windows.Controls.Button Help;
  internal System.Windows.Controls.GroupBox TableGroupBox;
  internal System.Windows.Controls.DockPanel TopDockPanel;
  internal System.Windows.Controls.Grid RowButtonsGrid;
  internal System.Windows.Controls.Button AddRowButton;
  internal System.Windows.Controls.Button RemoveRowButton;
  internal System.Windows.Controls.Grid ListViewGrid;
  internal System.Windows.Controls.DataGrid WallMapping_GridView;

  private bool _contentLoaded;
}
