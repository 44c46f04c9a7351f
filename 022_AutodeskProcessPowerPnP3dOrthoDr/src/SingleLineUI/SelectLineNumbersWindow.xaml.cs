/*
 * A WPF dialog that lists pipe line numbers as check items, narrows them with a wildcard filter
 * and returns the checked tags. Items come either from the piping project's line groups or from a
 * UIParams built by an earlier window, and the window is its own DataContext so bindings read
 * VisibleLineNumbers, Filter and the Anything flags. Each LineNumber item reports check changes to
 * its owning window, which keeps the last clicked item as the anchor for Shift range selection. OK
 * copies the checked tags into SelectedLineNumbers, and the select button also saves the whole
 * state into Params and sets SSget.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Text.RegularExpressions;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI
{
    public partial class SelectLineNumbersWindow : Window
                                                , INotifyPropertyChanged
    {
        /// <summary>
        /// These native calls are used in CompareWindow_SourceInitialized to rewrite the window
        /// style word.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// GWL_STYLE is the style index; the two WS_ flags are the caption button bits cleared from
        /// that style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        /// <summary>
        /// Either the same list object as LineNumbers or a filtered copy built by ApplyFilter;
        /// Shift range selection indexes into this list.
        /// </summary>
        public List<LineNumber> VisibleLineNumbers { get; set; }


        /// <summary>
        /// Equality, hash and ordering all use Tag alone with ordinal comparison, so two items with
        /// the same Tag are equal.
        /// </summary>
        public class LineNumber : INotifyPropertyChanged
                                 , IComparable
        {
            /// <summary>
            /// Must be assigned before Checked changes, because the Checked setter dereferences
            /// Owner; the constructors' initializers set Owner first.
            /// </summary>
            public SelectLineNumbersWindow Owner { get; set; }

            #region INotifyPropertyChanged Members
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion

            bool m_Checked;

            public bool Checked
            {
                get { return m_Checked;  }
                set
                {
                    if (m_Checked != value)
                    {
                        m_Checked = value;

                        // AnythingChanged is raised only on its first change to true and is never
                        // reset here.
                        if (!Owner.AnythingChanged)
                        {
                            Owner.AnythingChanged = true;
                            Owner.OnPropertyChanged("AnythingChanged");
                        }

                        Owner.OnPropertyChanged("AnythingSelected");

                        OnPropertyChanged("Checked");

                        // Select/Deselect multiple with SHIFT
                        if (Owner.m_InternalSelect == false)
                        {
                            // With Shift held and an anchor present, every visible item from the
                            // anchor to this one, in either direction, gets this item's new state:
                            // anchor at index 5, Shift-click index 2 to checked, indices 2 to 5
                            // become checked. m_InternalSelect stays true during the loop so the
                            // nested setter calls skip this block and leave the anchor alone.
                            if (Owner.CurrentLineNumber != null
                             && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                            {
                                // Items are found by Tag, so an anchor hidden by the current
                                // filter gives -1 and no range is applied.
                                int xCurrent = Owner.VisibleLineNumbers.FindIndex(x => x.Tag == Owner.CurrentLineNumber.Tag);
                                int xNew = Owner.VisibleLineNumbers.FindIndex(x => x.Tag == Tag);

                                if (xCurrent >= 0 && xNew >= 0)
                                {
                                    Owner.m_InternalSelect = true;

                                    if (xCurrent > xNew)
                                    {
                                        // Swap
                                        int xTemp = xCurrent;
                                        xCurrent = xNew;
                                        xNew = xTemp;
                                    }

                                    for (int x = xCurrent; x <= xNew; ++x)
                                    {
                                        Owner.VisibleLineNumbers[x].Checked = m_Checked;
                                    }

                                    Owner.m_InternalSelect = false;
                                }

                                // The anchor is not moved after a Shift click, so the next Shift
                                // click ranges from the same anchor.
                                return;
                            }
                            else
                            {
                                // A plain click makes this item the anchor for the next Shift
                                // click.
                                Owner.CurrentLineNumber = this;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Any object that is not a LineNumber, null included, makes this item compare as
            /// smaller.
            /// </summary>
            public int CompareTo(object obj)
            {
                var x = obj as LineNumber;
                if (x != null)
                    return string.Compare(Tag, x.Tag, System.StringComparison.Ordinal);
                return -1;
            }

            public override bool Equals(object obj)
            {
                var x = obj as LineNumber;
                return (x != null && string.Compare(Tag, x.Tag, System.StringComparison.Ordinal) == 0);
            }

            public override int GetHashCode()
            {
                return Tag.GetHashCode();
            }

            public string Tag { get; set; } = string.Empty;
        }

        /// <summary>
        /// Filled only by the OK and select handlers, each of which clears it first.
        /// </summary>
        public HashSet<string> SelectedLineNumbers { get; } = new HashSet<string>();

        /// <summary>
        /// Starts as the placeholder prompt, which ApplyFilter treats like an empty filter.
        /// </summary>
        public string Filter { get; set; } = PlaceholderText;

        private List<LineNumber> LineNumbers { get; } = new List<LineNumber>();

        /// <summary>
        /// Static, so it is already set when the instance initializer of Filter reads it.
        /// </summary>
        private static string PlaceholderText = LocalResources.IDS_LINE_NUMBERS_FILTER;
        /// <summary>
        /// True while code sets many Checked values at once; it turns off range selection and
        /// anchor updates in the item setter.
        /// </summary>
        private bool m_InternalSelect;
        private bool m_Checked;
        /// <summary>
        /// Set just before code swaps Filter between placeholder and empty, so the TextChanged that
        /// follows does not refilter.
        /// </summary>
        private bool bSkipNextTextChanged = false;

        private LineNumber CurrentLineNumber { get; set; }
        public bool AnythingChanged { get; set; } = false;
        /// <summary>
        /// Scans the full list, so hidden checked items count too.
        /// </summary>
        public bool AnythingSelected
        {
            get
            {
                return LineNumbers.Any(x => x.Checked);
            }
        }
        /// <summary>
        /// Changing the value refilters at once; setting the same value does nothing.
        /// </summary>
        public bool ShowOnlySelected
        {
            get
            {
                return m_Checked;
            }
            set
            {
                if (m_Checked != value)
                {
                    m_Checked = value;
                    ApplyFilter();
                }
            }
        }
        /// <summary>
        /// Set only by the select button, which lets callers tell it apart from OK, since both set
        /// DialogResult true.
        /// </summary>
        public bool SSget { get; set; } = false;

        public UIParams Params { get; set; } = new UIParams();

        /// <summary>
        /// Any exception while reading the project's line groups is swallowed, leaving the list
        /// empty; a null selected set leaves every item unchecked.
        /// </summary>
        public SelectLineNumbersWindow(HashSet<string> selected)
        {
            InitializeComponent();
            SourceInitialized += CompareWindow_SourceInitialized;

            // https://stackoverflow.com/questions/2416640/how-to-bind-a-textbox-using-mvvm 
            DataContext = this;

            try
            {
                if (PlantInstance.PlantApplication.ProjectPart("Piping") is Autodesk.ProcessPower.P3dProjectParts.PipingProject pipingProject)
                {
                    var pipeLineGroups = pipingProject.DataLinksManager3d.GetLineGroups(true);
                    if (pipeLineGroups != null && pipeLineGroups.Count > 0)
                    {
                        foreach (var pipeLineGroup in pipeLineGroups)
                        {
                            // Assigning Checked true here runs the setter, so a preselected item
                            // sets AnythingChanged to true.
                            var lineNumber = new LineNumber
                            {
                                // https://stackoverflow.com/questions/6444077/passing-parameter-to-a-wpf-window-constructor-or-show-method
                                Owner = this,
                                Checked = (selected != null && selected.Contains(pipeLineGroup.Number)) ? true : false,
                                Tag = pipeLineGroup.Number,
                            };

                            LineNumbers.Add(lineNumber);
                        }
                    }
                }
            }
            catch
            {
            }

            // The shown list starts as the full list, with no filter applied.
            VisibleLineNumbers = LineNumbers;
        }

        /// <summary>
        /// Builds new items from the saved tags and checks them from p.SelectedLineNumbers.
        /// </summary>
        public SelectLineNumbersWindow(UIParams p)
        {
            InitializeComponent();
            SourceInitialized += CompareWindow_SourceInitialized;

            // https://stackoverflow.com/questions/2416640/how-to-bind-a-textbox-using-mvvm 
            DataContext = this;

            foreach (var x in p.LineNumbers)
            {
                var lineNumber = new LineNumber
                {
                    // https://stackoverflow.com/questions/6444077/passing-parameter-to-a-wpf-window-constructor-or-show-method
                    Owner = this,
                    Checked = (p.SelectedLineNumbers.Contains(x.Tag)) ? true : false,
                    Tag = x.Tag,
                };

                LineNumbers.Add(lineNumber);
            }

            VisibleLineNumbers = LineNumbers;
            // Overwrites the AnythingChanged value that the Checked initializers may have set
            // above.
            AnythingChanged = p.AnythingChanged;
            Filter = p.Filter;
            // ApplyFilter runs here only when this value changes to true, and the restored Filter
            // is used then.
            ShowOnlySelected = p.ShowOnlySelected;
        }

        /// <summary>
        /// Runs once the native handle exists; any failure leaves the default caption buttons.
        /// </summary>
        private void CompareWindow_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                var hwnd = new WindowInteropHelper((Window)sender).Handle;

                int initStyle = GetWindowLong(hwnd, GWL_STYLE);
                SetWindowLong(hwnd, GWL_STYLE, initStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
            }
            catch
            {
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Collects from the full list, so items hidden by the filter but checked are still
        /// returned.
        /// </summary>
        private void OnOK_Click(object sender, RoutedEventArgs e)
        {
            SelectedLineNumbers.Clear();

            foreach (var lineNumber in LineNumbers)
            {
                if (lineNumber.Checked == true)
                {
                    SelectedLineNumbers.Add(lineNumber.Tag);
                }
            }

            DialogResult = true;
            Close();
            return;
        }

        /// <summary>
        /// DialogResult is not set, so ShowDialog returns false and SelectedLineNumbers keeps its
        /// earlier contents.
        /// </summary>
        private void OnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
            return;
        }

        /// <summary>
        /// Filter is a plain auto property, so the change must be announced by hand for the bound
        /// text box to clear the placeholder.
        /// </summary>
        private void OnFilterGotFocus(object sender, RoutedEventArgs e)
        {
            if (Filter == PlaceholderText)
            {
                bSkipNextTextChanged = true;
                Filter = string.Empty;
                OnPropertyChanged("Filter");
            }
        }

        /// <summary>
        /// An empty box gets the placeholder back, again skipping the refilter its TextChanged
        /// would cause.
        /// </summary>
        private void OnFilterLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Filter))
            {
                bSkipNextTextChanged = true;
                Filter = PlaceholderText;
                OnPropertyChanged("Filter");
            }
        }

        /// <summary>
        /// Font weight is set before the skip check so it also follows the code's own placeholder
        /// swaps.
        /// </summary>
        private void OnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (textBox.Text == PlaceholderText)
                {
                    textBox.FontWeight = System.Windows.FontWeights.UltraLight;
                }
                else
                {
                    textBox.FontWeight = System.Windows.FontWeights.Normal;
                }
            }

            if (bSkipNextTextChanged)
            {
                bSkipNextTextChanged = false;
                return;
            }

            ApplyFilter();
        }

        /// <summary>
        /// Wildcards become a regex: dots are escaped before ? becomes a dot, and * becomes .*. The
        /// pattern is not anchored, so "10*A" becomes "10.*A" and matches "P-10-3A". Other regex
        /// characters pass through; an invalid pattern throws and the previous visible list is
        /// kept.
        /// </summary>
        private void ApplyFilter()
        {
            if (Filter == PlaceholderText || string.IsNullOrEmpty(Filter))
            {
                VisibleLineNumbers = LineNumbers;
            }
            else
            {
                string xFilter = Filter;
                xFilter = xFilter.Replace(".", "\\.");
                xFilter = xFilter.Replace("?", ".");
                xFilter = xFilter.Replace("*", ".*");

                try
                {
                    var regEx = new Regex(xFilter, RegexOptions.IgnoreCase);
                    VisibleLineNumbers = LineNumbers.Where(t => regEx.Match(t.Tag).Success).ToList();
                }
                catch
                {
                }
            }

            // Applied after the text filter, so both conditions must hold.
            if (ShowOnlySelected)
            {
                VisibleLineNumbers = VisibleLineNumbers.Where(t => t.Checked).ToList();
            }

            // VisibleLineNumbers has no change notification of its own, so the list binding is
            // refreshed here.
            OnPropertyChanged(nameof(VisibleLineNumbers));
        }

        /// <summary>
        /// Params.LineNumbers gets this window's list object, so it holds the same LineNumber
        /// items, whose Owner is this window; the second constructor copies only their tags.
        /// </summary>
        private void OnSelectButtonClick(object sender, RoutedEventArgs e)
        {
            SelectedLineNumbers.Clear();

            foreach (var lineNumber in LineNumbers)
            {
                if (lineNumber.Checked)
                {
                    SelectedLineNumbers.Add(lineNumber.Tag);
                }
            }

            Params.LineNumbers = LineNumbers;
            Params.SelectedLineNumbers = SelectedLineNumbers;
            Params.AnythingChanged = AnythingChanged;
            Params.Filter = Filter;
            Params.ShowOnlySelected = ShowOnlySelected;

            SSget = true;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Toggles all items, hidden ones included: if any is checked all are cleared, otherwise
        /// all are checked. The shift anchor does not change.
        /// </summary>
        private void OnGroupSelectClick(object sender, RoutedEventArgs e)
        {
            bool selected = AnythingSelected;
            m_InternalSelect = true;

            foreach (var lineNumber in LineNumbers)
            {
                lineNumber.Checked = !selected;
            }

            m_InternalSelect = false;
        }

        /// <summary>
        /// State passed from the select button to the second constructor.
        /// </summary>
        public class UIParams
        {
            public List<LineNumber> LineNumbers { get; set; }
            public HashSet<string> SelectedLineNumbers { get; set; }
            public bool AnythingChanged { get; set; }
            public string Filter { get; set; }
            public bool ShowOnlySelected = false;
        }
        
    }
}
