/*
 * Shows the size, engagement length and wall thickness setting tables of one unit as tabs, each
 * with a DataGrid bound to the table's DefaultView, so edits go straight into the tables. When the
 * window closes, Keep either accepts or rejects every pending change, depending on whether OK set
 * DialogResult to true. Only on OK are the global settings then written with ToXml.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PartsRepository;

namespace CatalogBuilderUI
{
    /// <summary>
    /// The advanced defaults of a unit's template settings, one tab per table: the custom size list with the
    /// matching pipe ODs, the engagement lengths and the wall thicknesses. OK keeps the edits and saves the
    /// settings; Cancel drops them.
    /// </summary>
    public class AdvancedDefaultSettingsDlg : Window
    {
        private readonly DataTable[] m_tables;

        public AdvancedDefaultSettingsDlg(Units unit)
        {
            Title = "Advanced Default Settings";
            Width = 640;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The order is size, engagement lengths, wall thicknesses; any entry may be null, and
            // null entries get no tab and are skipped by Keep.
            m_tables = new DataTable[]
            {
                StaticGlobalSetting.FindSizeDefaultSettingTable(unit),
                StaticGlobalSetting.FindOrCreatePortPropertySettingTable("Engagement Lengths", unit),
                StaticGlobalSetting.FindOrCreatePortPropertySettingTable("Wall Thicknesses", unit)
            };

            TabControl tabs = new TabControl();
            foreach (DataTable table in m_tables)
            {
                if (table != null)
                    tabs.Items.Add(new TabItem { Header = table.TableName, Content = new DataGrid { ItemsSource = table.DefaultView } });
            }

            Button ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(4), IsDefault = true };
            // Setting DialogResult closes a window shown with ShowDialog; Cancel, marked IsCancel,
            // closes it with a false result.
            ok.Click += (s, e) => { DialogResult = true; };
            Button cancel = new Button { Content = "Cancel", Width = 80, Margin = new Thickness(4), IsCancel = true };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            DockPanel panel = new DockPanel { Margin = new Thickness(8) };
            // The buttons are added first and docked at the bottom, so the tab control, as the
            // last child, fills the rest of the panel.
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(tabs);
            Content = panel;
            // Any close other than OK, including the title bar button, leaves DialogResult not
            // true, so the edits are rejected.
            Closed += (s, e) => Keep(DialogResult == true);
        }

        private void Keep(bool keep)
        {
            foreach (DataTable table in m_tables)
            {
                if (table == null)
                    continue;
                if (keep)
                    table.AcceptChanges();
                else
                    table.RejectChanges();
            }
            // Settings are saved only after the changes are accepted; on Cancel, RejectChanges
            // restores the original values and nothing is saved.
            if (keep)
                StaticGlobalSetting.GlobalSettingInfo.ToXml();
        }
    }
}
