/*
 * Shows the current double-line configuration as categories of checkable nodes and builds a new
 * configuration from the nodes left unchecked. The first constructor turns a PnPSingleLineConfig
 * into categories for all piping, line numbers, property values, an object selection and nominal
 * sizes. OK copies every unchecked node into Result, so checking a node drops that entry. The
 * Select button instead stores the categories and the selection-changed flag in Params, sets
 * SSgetObjects and closes with a true dialog result. The second constructor rebuilds the window
 * from such UIParams and removes the given object ids from the selection set.
 */
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI
{
    public partial class SelectDoubleLineWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Win32 index for the window style word and the style bits for the maximize and minimize
        /// boxes, used when the window's native handle is created.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        /// <summary>
        /// Parameters to the UI
        /// </summary>
        public class UIParams
        {
            /// <summary>
            /// Categories are carried over by reference, so the node objects and the selection set
            /// they hold are shared with the window rebuilt from these parameters.
            /// </summary>
            public List<DoubleLineCategory> Categories { get; set; }
            public bool SelectionChanged { get; set; }
        }

        /// <summary>
        /// Set when the second constructor removes ids from the selection set, and carried forward
        /// through Params so the flag survives a reselect round trip.
        /// </summary>
        private bool SelectionChanged { get; set; }
        /// <summary>
        /// True when ids were removed from the selection or when any node is checked for removal.
        /// </summary>
        public bool AnythingChanged
        { get { return SelectionChanged || AnythingSelected; } }
        public bool AnythingSelected
        { get { return Categories.Any(x => x.Nodes.Any(y => y.Checked)); } }
        /// <summary>
        /// True only when a Selection category has at least one node that is not checked, that is,
        /// an object selection that would still be kept on OK.
        /// </summary>
        public bool HasSelection
        {
            get
            {
                return Categories.Any(x => x.Type == CategoryType.Selection && x.Nodes.Any(y => !y.Checked));
            }
        }

        /// <summary>
        /// Set only by the Select button, so a true dialog result can be told apart from OK: true
        /// means objects should be picked again rather than the configuration applied.
        /// </summary>
        public bool SSgetObjects { get; set; }
        public List<DoubleLineCategory> Categories { get; set; } = new List<DoubleLineCategory>();
        /// <summary>
        /// Stays empty unless OK is pressed; OK adds to it and never clears it.
        /// </summary>
        public PnPSingleLineConfig Result { get; set; } = new PnPSingleLineConfig();
        public UIParams Params { get; set; } = new UIParams();
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Constructors
        /// </summary>
        public SelectDoubleLineWindow(PnPSingleLineConfig config)
        {
            InitializeComponent();
            SourceInitialized += CompareWindow_SourceInitialized;
            // Binding to the window itself lets the XAML read Categories and the Anything/Has
            // properties directly.
            DataContext = this;
            // All piping replaces every other category, so only its single node is shown and the
            // other parts of the config are ignored.
            if (config.AllPiping)
            {
                DoubleLineCategory c = new DoubleLineCategory()
                {
                    Type = CategoryType.All,
                    DisplayName = LocalResources.IDS_DOUBLE_LINE_ALL_PIPING,
                };
                c.Nodes.Add(new DoubleLineNode()
                {
                    Owner = this,
                    Parent = c,
                    Name = "AllPiping",
                    DisplayName = LocalResources.IDS_SINGLE_LINE_CURRENT_ALL_MSG
                });
                Categories.Add(c);
            }
            else
            {
                if (config.HasLineNumbers())
                {
                    DoubleLineCategory c = new DoubleLineCategory()
                    {
                        Type = CategoryType.LineNumbers,
                        DisplayName = LocalResources.IDS_DOUBLE_LINE_LINENUMBERS,
                    };
                    foreach (string ln in config.LineNumbers)
                    {
                        c.Nodes.Add(new DoubleLineNode()
                        {
                            Owner = this,
                            Parent = c,
                            Name = ln,
                            DisplayName = ln
                        });
                    }
                    Categories.Add(c);
                }
                if (config.HasProperties())
                {
                    DoubleLineCategory c = new DoubleLineCategory()
                    {
                        Type = CategoryType.Properties,
                        DisplayName = LocalResources.IDS_DOUBLE_LINE_PROPERTIES,
                    };
                    // One node per property value, so a key with two values yields two nodes that
                    // share the key as Name and differ in Value.
                    foreach (KeyValuePair<string, List<string>> kv in config.Properties)
                    {
                        foreach (string v in kv.Value)
                        {
                            c.Nodes.Add(new DoubleLineNode()
                            {
                                Owner = this,
                                Parent = c,
                                Name = kv.Key,
                                Value = v,
                                DisplayName = kv.Key + " = " + v,
                            });
                        }
                    }
                    Categories.Add(c);
                }
                if (config.HasSelection())
                {
                    DoubleLineCategory c = new DoubleLineCategory()
                    {
                        Type = CategoryType.Selection,
                        DisplayName = LocalResources.IDS_DOUBLE_LINE_SELECTION,
                    };
                    // The selection is one node whose Value is a new HashSet built from
                    // config.Selection, so later removals change this set and not the config's
                    // list.
                    c.Nodes.Add(new DoubleLineNode()
                    {
                        Owner = this,
                        Parent = c,
                        Value = new HashSet<MdObjectId>(config.Selection),
                        DisplayName = string.Format(LocalResources.IDS_DOUBLE_LINE_SELECTION_DETAILS, config.Selection.Count),
                    });
                    Categories.Add(c);
                }
                if (config.HasSizes())
                {
                    DoubleLineCategory c = new DoubleLineCategory()
                    {
                        Type = CategoryType.Sizes,
                        DisplayName = LocalResources.IDS_DOUBLE_LINE_SIZES,
                    };
                    // If the piping project part is missing, the Sizes category is still added but
                    // with no nodes.
                    PipingProject pp = PlantApplication.ProjectPart("Piping") as PipingProject;
                    if (pp != null)
                    {
                        // Only nominal diameters in the project's own unit system are offered, so
                        // a metric project lists only the metric map entries.
                        Units units = (pp.ProjectUnitsType == ProjectUnitsType.English) ? Units.English : Units.Metric;
                        NominalDiameterMap nm = NominalDiameterMap.DefaultMap;
                        if (nm != null)
                        {
                            foreach (NominalDiameterMapEntry en in nm)
                            {
                                NominalDiameter nd = en.ND;
                                if ((!nd.IsNull) && (nd.EUnits == units))
                                {
                                    // Entries without an alternative diameter in the map are
                                    // skipped.
                                    if (!nd.GetAlternativeND(nm).IsNull)
                                    {
                                        foreach (var s in config.Sizes)
                                        {
                                            // A 0.01 tolerance on both ends keeps values that
                                            // differ slightly from a range bound; for range (2, 4)
                                            // a diameter of 4.005 passes since 4.005 < 4.01 and
                                            // 4.005 > 1.99.
                                            if ((nd.Value < s.Item2 + 0.01) && (nd.Value > s.Item1 - 0.01))
                                            {
                                                c.Nodes.Add(new DoubleLineNode()
                                                {
                                                    Owner = this,
                                                    Parent = c,
                                                    Value = nd.Value,
                                                    DisplayName = nd.ToDisplayString(nm),
                                                });
                                                // Stops at the first matching range so a diameter
                                                // inside several ranges is added once.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Map order is not guaranteed to be by size, so the nodes are sorted
                            // ascending by diameter value with ComparerSizes.
                            DoubleLineNode[] n = c.Nodes.ToArray();
                            Array.Sort(n, new ComparerSizes());
                            c.Nodes = n.ToList();
                        }
                    }
                    Categories.Add(c);
                }
            }

        }

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="removed">list of deleted objects</param>
        public SelectDoubleLineWindow(UIParams p, List<MdObjectId> removed)
        {
            InitializeComponent();
            SourceInitialized += CompareWindow_SourceInitialized;
            DataContext = this;
            // Takes over the categories saved by the Select button; nothing is copied, so node
            // state from the earlier window is kept.
            Categories = p.Categories;
            SelectionChanged = p.SelectionChanged;
            // Nodes still point to the window they were created in, so their Owner is reset to
            // this one.
            Categories.ForEach(x => x.Nodes.ForEach(y => y.Owner = this));
            if (removed != null)
            {
                DoubleLineCategory c = Categories.FirstOrDefault(x => x.Type == CategoryType.Selection);
                if (c != null)
                {
                    // The selection category always holds exactly one node whose Value is the
                    // HashSet built by the first constructor.
                    HashSet<MdObjectId> selection = c.Nodes[0].Value as HashSet<MdObjectId>;
                    if (selection != null)
                    {
                        foreach (MdObjectId id in removed)
                        {
                            if (selection.Contains(id))
                            {
                                selection.Remove(id);
                                // Only ids actually present in the set mark the selection as
                                // changed; ids not in it are ignored.
                                SelectionChanged = true;
                            }
                        }
                        // The node label is rebuilt so the shown count matches the set after
                        // removal, for example 5 ids minus 2 removed shows 2 fewer.
                        c.Nodes[0].DisplayName = string.Format(LocalResources.IDS_DOUBLE_LINE_SELECTION_DETAILS, selection.Count);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the maximize and minimize bits from the native window style once the handle
        /// exists; any exception is swallowed and the window keeps its default buttons.
        /// </summary>
        private void CompareWindow_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                IntPtr handle = new System.Windows.Interop.WindowInteropHelper((Window)sender).Handle;
                int style = GetWindowLong(handle, GWL_STYLE);
                // Both bits are masked out of the current style and every other style bit is
                // written back unchanged.
                SetWindowLong(handle, GWL_STYLE, style & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
            }
            catch
            {
            }
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>Property Changed implementation</summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raises PropertyChanged with the caller's member name when no name is passed.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private void OnOK_Click(object sender, RoutedEventArgs e)
        {
            // Each category adds its unchecked nodes to Result in the shape its config part
            // expects.
            foreach (DoubleLineCategory c in Categories)
            {
                switch (c.Type)
                {
                    case CategoryType.All:
                        {
                            // All piping is kept only while its single node stays unchecked;
                            // checking it leaves AllPiping false.
                            if (!c.Nodes[0].Checked)
                            {
                                Result.AllPiping = true;
                            }
                            break;
                        }
                    case CategoryType.LineNumbers:
                        {
                            foreach (DoubleLineNode n in c.Nodes)
                            {
                                if (!n.Checked)
                                {
                                    Result.AddLineNumber(n.Name);
                                }
                            }
                            break;
                        }
                    case CategoryType.Properties:
                        {
                            foreach (DoubleLineNode n in c.Nodes)
                            {
                                if (!n.Checked)
                                {
                                    Result.AddPropery(n.Name, n.Value as string);
                                }
                            }
                            break;
                        }
                    case CategoryType.Selection:
                        {
                            foreach (DoubleLineNode n in c.Nodes)
                            {
                                if (!n.Checked)
                                {
                                    // The whole selection set, after any removals, is passed as
                                    // one entry.
                                    Result.AddSelection(n.Value as HashSet<MdObjectId>);
                                }
                            }
                            break;
                        }
                    case CategoryType.Sizes:
                        {
                            foreach (DoubleLineNode n in c.Nodes)
                            {
                                if (!n.Checked)
                                {
                                    double v = (double)n.Value;
                                    // A size is stored as a range with equal bounds, so a node of
                                    // value 6 becomes (6, 6).
                                    Result.AddSize(new Tuple<double, double>(v, v));
                                }
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
            // Setting DialogResult on a modal window returns true from ShowDialog; Cancel closes
            // without it, so ShowDialog returns false.
            DialogResult = true;
            this.Close();
        }

        private void OnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnSelectButtonClick(object sender, RoutedEventArgs e)
        {
            // The live categories and flag are stored so the second constructor can rebuild this
            // exact state after objects are picked.
            Params.Categories = Categories;
            Params.SelectionChanged = SelectionChanged;
            SSgetObjects = true;
            DialogResult = true;
            this.Close();
        }

        private void OnGroupSelectClick(object sender, RoutedEventArgs e)
        {
            // Acts as a toggle: if any node is checked all are unchecked, otherwise all are
            // checked.
            bool bChecked = AnythingSelected;
            Categories.ForEach(x => x.Nodes.ForEach(y =>
            {
                y.Checked = !bChecked;
            }));
        }

        /// <summary>
        /// Comparer for Material Sizes
        /// </summary>
        public class ComparerSizes : IComparer<DoubleLineNode>
        {
            public int Compare(DoubleLineNode x, DoubleLineNode y)
            {
                // Values are unboxed as double, which holds only for Sizes nodes, whose Value is
                // set from the nominal diameter.
                return ((double)x.Value).CompareTo((double)y.Value);
            }
        }
    }

}
