/*
 * Runs the dialog for adding a dimension anchor or an exclusion anchor over the shared
 * AddAnchorData, which the embedded dimessionAddDialog control edits. On Add, the data is turned
 * into an AnchorInfo. Each chosen condition property is resolved to a "Table.Column" name in the
 * Piping database and written out through ATRUtils. A Dimension waypoint is logged, and then the
 * dialog closes with a true result. Cancel or Escape close it with false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricAddDimensionAnchorsWindow : Window
    {
        #region Members

        private AddAnchorData m_dataSource;
        private AnchorInfo m_anchorInfo;

        #endregion

        public AnchorInfo Anchor
        {
            get
            {
                return m_anchorInfo;
            }
            set
            {
                m_anchorInfo = value;
            }
        }
        /// <summary>
        /// The data must exist before InitializeComponent so that bindings to Data and
        /// AddButtonContent can read it, and it is handed to the child control afterwards. For
        /// example, bIsForExclusion true later selects the exclusion button label.
        /// </summary>
        public IsometricAddDimensionAnchorsWindow(List<string> anchorNames, bool bIsForExclusion)
        {
            m_dataSource = new AddAnchorData(anchorNames)
            {
                DialogType = DialogType.Dimenssion,
                IsForExclusion = bIsForExclusion
            };

            InitializeComponent();

            dimessionAddDialog.AddDataInfo = m_dataSource;
            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    this.DialogResult = false;
                }
            };
        }

        public AddAnchorData Data
        {
            get
            {
                return m_dataSource;
            }
        }

        public string AddButtonContent
        {
            get
            {
                return m_dataSource.IsForExclusion 
                    ? Local_Resources.Isometric_Anchors_Add_Button_Exclusion 
                    : Local_Resources.Isometric_Anchors_Add_Button_Dimension;
            }
        }

        /// <summary>
        /// Conditions whose display name matches the Service, Size or ShopField resource texts are
        /// left out, as is any condition that is not a Condition3ComboItem. If the Piping data
        /// links manager or its database is null, nothing is written, but AddAnchor_Click still
        /// goes on to log and close.
        /// </summary>
        private void AppendATRFile()
        {
            HashSet<string> res = new HashSet<string>();
            var conditionList = new List<string>();
            foreach (var condition in m_dataSource.ConditionList)
            {
                if (condition is Condition3ComboItem item && item.PropertyDisplayName != Local_Resources.Isometric_Dimension_Add_Anchor_Property_Service && 
                    item.PropertyDisplayName != Local_Resources.Isometric_Dimension_Add_Anchor_Property_Size && 
                    item.PropertyDisplayName != Local_Resources.Isometric_Dimension_Add_Anchor_Property_ShopField)
                {
                    conditionList.Add(item.PropertyName);
                }
            }

            var drManager = PlantInstance.PlantApplication.ProjectPart("Piping").DataLinksManager;
            if (drManager == null) return;

            var database = drManager.GetPnPDatabase();
            if (database == null) return;

            var items = m_dataSource.Components.Where(c => c.IsChecked);
            GetResult(items, database.Tables["EngineeringItems"], conditionList, ref res);

            ATRUtils.WriteBOMAttributes(res, true);
        }

        /// <summary>
        /// Tables with no derived tables end the search. Each condition found as a column, compared
        /// case-insensitively, is added as "Table.condition" in the condition's own spelling and
        /// removed from the list, so a later table never looks it up again. For example, with
        /// conditions ["material", "x"], an EngineeringItems column "Material" adds
        /// "EngineeringItems.material" and leaves ["x"] for PipeRunComponent and then Fasteners.
        /// The HashSet drops duplicate names.
        /// </summary>
        private void GetResult(IEnumerable<ComponentItem> types, Autodesk.ProcessPower.DataObjects.PnPTable tab, List<string> conditions, ref HashSet<string> res)
        {
            if (tab.DerivedTables.Count == 0)
            {
                return;
            }

            var database = tab.Database;
            var columns = tab.AllColumns.Select(c => c.Name);
            for (int i = 0; i < conditions.Count; i++)
            {
                if (columns.Any(c => string.Compare(c, conditions[i], System.StringComparison.OrdinalIgnoreCase) == 0))
                {
                    res.Add($"{tab.Name}.{conditions[i]}");
                    conditions.RemoveAt(i);
                    // Steps back after RemoveAt so the element shifted into slot i is not skipped.
                    --i;
                }
            }

            // Descends only one level, and only from EngineeringItems. Its two child searches
            // share the same shrinking list.
            if (conditions.Count > 0 && tab.Name == "EngineeringItems")
            {
                GetResult(types, database.Tables["PipeRunComponent"], conditions, ref res);
                GetResult(types, database.Tables["Fasteners"], conditions, ref res);
            }
        }

        private void AddAnchor_Click(object sender, RoutedEventArgs e)
        {
            // Captured before the file write and the logging, so Anchor holds the result even if
            // either of them throws.
            m_anchorInfo = m_dataSource.ToAchorInfo();
            AppendATRFile();

            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Dimension, IsoWayPoint.UI_Dimension_Add_Anchor)
                .AddIsoAttribute("EXCLUSION", m_dataSource.IsForExclusion)
                .LogIsoCIP();

            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
