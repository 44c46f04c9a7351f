/*
 * Builds the whole window in code around one ShapeBrowserDataContext: the filter buttons, the
 * preset combo box and the search box all write its filters, and the shape list and the Insert
 * button bind to its Shapes and SelectedShape. Insert, a double click on a shape and a picked
 * block drawing all end in Insert. Insert sets m_inserted before Close, so OnClosed can tell an
 * insert from any other close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnP3dShapeBrowser
{
    /// <summary>
    /// A modeless window that lists the shapes of a script list (filtered by the given filter buttons, the preset
    /// filters and, with the advanced options, a search text) and lets the user pick one, or with the block
    /// buttons a block drawing, to insert. Insert closes the window and calls CloseHandler with it; closing it
    /// otherwise calls nothing.
    /// </summary>
    public class ShapeBrowser : Window
    {
        public delegate void ShapeBrowserCloseHandler(ShapeBrowser dlg);

        private readonly ShapeBrowserDataContext m_context;
        /// <summary>
        /// Set only by Insert; OnClosed calls CloseHandler only when it is true.
        /// </summary>
        private bool m_inserted;

        /// <param name="groups">The groups whose shapes are listed (none: all).</param>
        public ShapeBrowser(string title, bool bBlockButtons, bool bAdvancedOptions, List<KeyValuePair<string, string>> presetFilters,
            DataSet scriptGroups, IFilterButtonsBase filterButtons, string[] groups)
        {
            Title = title;
            Width = 420;
            Height = 520;
            // presetFilters must not be null: its Count is read here, and it is also bound as the
            // combo box's items.
            m_context = new ShapeBrowserDataContext(presetFilters.Count > 0);
            m_context.ScriptGroupDataSet = scriptGroups;
            m_context.PresetFilters = presetFilters;
            m_context.Groups = new List<string>(groups);
            DataContext = m_context;

            DockPanel panel = new DockPanel { Margin = new Thickness(6) };
            filterButtons.ShapeBrowserDataContext = m_context;
            // The buttons get the context first, so SetCode(-1) clears this context's port filter
            // and the list opens unfiltered.
            filterButtons.SetCode(-1);
            // filterButtons must also be a UIElement, or the cast throws. Top-docked children
            // stack in the order they are added: buttons, presets, search box.
            AddTop(panel, (UIElement)filterButtons);
            if (presetFilters.Count > 0)
            {
                ComboBox presets = new ComboBox { DisplayMemberPath = "Key", ItemsSource = presetFilters };
                // The preset and the search box both write the same TextFilter, so whichever
                // changed last decides the filter.
                presets.SelectionChanged += (s, e) => m_context.TextFilter = ((KeyValuePair<string, string>)presets.SelectedItem).Value;
                AddTop(panel, presets);
            }
            if (bAdvancedOptions)
            {
                TextBox search = new TextBox();
                // Blank text clears the filter. Otherwise quotes are dropped so they cannot end
                // the LIKE string, e.g. " O'Ring " gives ScriptName LIKE '*ORing*'.
                search.TextChanged += (s, e) => m_context.TextFilter = search.Text.Trim().Length == 0 ? null
                    : string.Format("ScriptName LIKE '*{0}*'", search.Text.Trim().Replace("'", ""));
                AddTop(panel, search);
            }

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            if (bBlockButtons)
            {
                Button block = new Button { Content = "Block...", Margin = new Thickness(4) };
                block.Click += (s, e) => PickBlockDrawing();
                buttons.Children.Add(block);
            }
            Button insert = new Button { Content = "Insert", Margin = new Thickness(4), IsDefault = true };
            insert.SetBinding(IsEnabledProperty, new Binding("SelectedShape") { Converter = new NotNullConverter() });
            insert.Click += (s, e) => Insert();
            buttons.Children.Add(insert);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);

            ListBox shapes = new ListBox { DisplayMemberPath = "DisplayName" };
            shapes.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Shapes"));
            // Two-way, so picking a row writes the context's SelectedShape, which the Insert
            // binding and the SelectedShape property read.
            shapes.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("SelectedShape") { Mode = BindingMode.TwoWay });
            shapes.MouseDoubleClick += (s, e) => { if (SelectedShape != null) Insert(); };
            // Added last, the list fills the space left between the top controls and the
            // bottom-docked buttons.
            panel.Children.Add(shapes);
            Content = panel;
        }

        public ShapeBrowserCloseHandler CloseHandler { get; set; }

        /// <summary>A block drawing was picked rather than a shape.</summary>
        public bool IsBlockBased { get; private set; }
        public string SelectedBlockName { get; private set; }
        public string SelectedBlockDWGPath { get; private set; }

        public ShapeDataContext SelectedShape
        {
            get { return m_context.SelectedShape; }
        }

        private static void AddTop(DockPanel panel, UIElement element)
        {
            DockPanel.SetDock(element, Dock.Top);
            panel.Children.Add(element);
        }

        /// <summary>A block drawing to insert: its block is the one named after the file.</summary>
        private void PickBlockDrawing()
        {
            Microsoft.Win32.OpenFileDialog open = new Microsoft.Win32.OpenFileDialog { Filter = "Drawing (*.dwg)|*.dwg" };
            // A cancelled file dialog leaves the window open and the block values unchanged.
            if (open.ShowDialog(this) != true)
                return;
            IsBlockBased = true;
            SelectedBlockDWGPath = open.FileName;
            // E.g. a file named Valve.dwg gives the block name Valve.
            SelectedBlockName = System.IO.Path.GetFileNameWithoutExtension(open.FileName);
            Insert();
        }

        private void Insert()
        {
            // Must be set before Close, because OnClosed reads it while the window closes.
            m_inserted = true;
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (m_inserted && CloseHandler != null)
                CloseHandler(this);
        }

        private class NotNullConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value != null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
