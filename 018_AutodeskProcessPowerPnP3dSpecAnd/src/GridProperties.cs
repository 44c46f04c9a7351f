/*
 * Adds an attached ShowBorder flag that, once a Grid loads, draws light gray cell lines behind its
 * children. Changing the flag only subscribes to Loaded. OnLoaded then adds one Border for each
 * row spanning every column and one for each column spanning every row, and unsubscribes itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class GridProperties
    {
        /// <summary>
        /// The callback fires only when the effective value changes, so setting the default false
        /// on a fresh grid does nothing.
        /// </summary>
        public static readonly DependencyProperty ShowBorderProperty =
    DependencyProperty.RegisterAttached(
        "ShowBorder",
        typeof(bool),
        typeof(Grid),
        new PropertyMetadata(false, OnShowBorderChanged));

        public static bool GetShowBorder(DependencyObject obj) => (bool)obj.GetValue(ShowBorderProperty);
        public static void SetShowBorder(DependencyObject obj, bool value) => obj.SetValue(ShowBorderProperty, value);

        /// <summary>
        /// Targets that are not a Grid are ignored. Drawing waits for Loaded, which is when the row
        /// and column definitions are read.
        /// </summary>
        private static void OnShowBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Grid grid)
                return;

            grid.Loaded += OnLoaded;
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not Grid grid)
                return;

            int rowCount = grid.RowDefinitions.Count;
            int colCount = grid.ColumnDefinitions.Count;

            // The first row and first column get a 0.5 frame on all sides, which supplies the
            // outer edges. Each later row draws only its bottom line and each later column only
            // its right line, so inner lines are not doubled.
            var topBottomBorderThickness = new Thickness(0.5);
            var bottomBorderThickness = new Thickness(0, 0, 0, 1);
            var rightBorderThickness = new Thickness(0, 0, 1, 0);

            // ===== Horizontal Borders =====
            for (int i = 0; i < rowCount; i++)
            {
                var hBorder = new Border
                {
                    BorderBrush = Brushes.Gainsboro,
                    BorderThickness = i == 0 ? topBottomBorderThickness : bottomBorderThickness
                };

                // A ZIndex of -1000 keeps the line behind the cell contents.
                hBorder.SetValue(Panel.ZIndexProperty, -1000);
                hBorder.SetValue(Grid.RowProperty, i);
                hBorder.SetValue(Grid.ColumnProperty, 0);
                hBorder.SetValue(Grid.ColumnSpanProperty, colCount);

                grid.Children.Add(hBorder);
            }

            // ===== Vertical Borders =====
            for (int j = 0; j < colCount; j++)
            {
                var vBorder = new Border
                {
                    BorderBrush = Brushes.Gainsboro,
                    BorderThickness = j == 0 ? topBottomBorderThickness : rightBorderThickness,
                    Background = Brushes.Transparent
                };

                vBorder.SetValue(Panel.ZIndexProperty, -1000);
                vBorder.SetValue(Grid.RowProperty, 0);
                vBorder.SetValue(Grid.ColumnProperty, j);
                vBorder.SetValue(Grid.RowSpanProperty, rowCount);

                grid.Children.Add(vBorder);
            }

            // Detaching means a later Loaded on the same grid does not add a second set of
            // borders.
            grid.Loaded -= OnLoaded; // run once
        }
    }
}
