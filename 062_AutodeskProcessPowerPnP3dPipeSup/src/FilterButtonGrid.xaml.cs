/*
 * Provides the row of filter radio buttons shown in the support shape browser. A click maps the
 * button to a port-filter code, -1 for none or 1001 to 1004. SetCode writes that code into the
 * shared ShapeBrowserDataContext, which must be assigned before any click, and updates the
 * no-filter button to match.
 */
using Autodesk.ProcessPower.PnP3dShapeBrowser;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnP3dPipeSupportsUI
{
    /// <summary>
    /// Interaction logic for FilterButtonGrid.xaml
    /// </summary>
    public partial class FilterButtonGrid : UniformGrid, IFilterButtonsBase
    {
        public FilterButtonGrid()
        {
            InitializeComponent();
        }

        private void m_filterBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is RadioButton rb)) return;
            int code = -1;
            // These codes must match the ones the data context's PortFilter expects.
            if (rb == this.m_btnNoFilter) code = -1;
            else if (rb == this.m_btnFilter1) code = 1001;
            else if (rb == this.m_btnFilter2) code = 1002;
            else if (rb == this.m_btnFilter3) code = 1003;
            else if (rb == this.m_btnFilter4) code = 1004;
            SetCode(code);
        }

        #region IFilterButtonsBase

        public ShapeBrowserDataContext ShapeBrowserDataContext { get; set; }

        public void SetCode(int code)
        {
            // A non-negative code means a filter is active, so the no-filter button becomes
            // enabled and shows a clear-filter icon as a reset.
            if (code >= 0)
            {
                // The binding chooses a dark or light image from the element's own theme and is
                // resolved through a Self relative source.
                this.m_btnNoFilterImage.SetBinding(Image.SourceProperty, new Binding("(theme:ThemeManager.OverridePaletteTheme).Images[PnP3dCustomControlLibrary;Component/Resources/dark_filter_clear_16x16.tif,PnP3dCustomControlLibrary;Component/Resources/light_filter_clear.tif]")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.Self)
                });
                this.m_btnNoFilter.IsEnabled = true;
            }
            else
            {
                this.m_btnNoFilterImage.SetBinding(Image.SourceProperty, new Binding("(theme:ThemeManager.OverridePaletteTheme).Images[PnP3dCustomControlLibrary;Component/Resources/dark_DM_Filter.tif,PnP3dCustomControlLibrary;Component/Resources/light_DM_Filter.tif]")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.Self)
                });
                // With no filter, the no-filter button is checked and disabled, since there is
                // nothing to clear.
                this.m_btnNoFilter.IsChecked = true;
                this.m_btnNoFilter.IsEnabled = false;
            }

            this.ShapeBrowserDataContext.PortFilter = code;
        }

        #endregion IFilterButtonsBase
    }
}
