/*
 * A user control shows the component tree of the add dialog, bound to the AddDialogData held in
 * the AddDataInfo dependency property. When a component checkbox is checked or unchecked, the
 * control switches the data back to generated names and calls Refresh. It then passes the event on
 * through ItemCheckStatusChanged. AddDataInfo must be set before any checkbox event fires, because
 * both handlers use it without a null check.
 */
using System.Windows.Controls;
using System.Windows;
using Autodesk.ProcessPower.Common;
using System;
using System.Windows.Media;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// IsometricAddDialogTree.xaml 的交互逻辑
    /// </summary>
    public partial class IsometricAddDialogTree : UserControl
    {
        public static readonly DependencyProperty AddDataInfoProperty = DependencyProperty.Register("AddDataInfo", typeof(AddDialogData), typeof(IsometricAddDialogTree));

        public IsometricAddDialogTree()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the XAML resources are loaded. The font is
            // replaced only for a zh-CN UI language, and only when ChineseFontFamily resolves.
            // TryFindResource returns null rather than throwing, so in every other case the XAML
            // default stays.
            this.SetLocalFont();
        }

        /// <summary>
        /// set font for localized version
        /// </summary>
        public void SetLocalFont()
        {
            if (RegUtils.ProductUILanguage.Equals("zh-CN", StringComparison.InvariantCultureIgnoreCase))
            {
                var fontFamily = TryFindResource("ChineseFontFamily") as FontFamily;
                if (fontFamily != null)
                {
                    this.Resources["FontFamilyToLocalize"] = fontFamily;
                }
            }
        }

        /// <summary>
        /// Raised when the check status of a component item changes
        /// </summary>
        public event RoutedEventHandler ItemCheckStatusChanged;

        public AddDialogData AddDataInfo
        {
            get
            {
                return (AddDialogData)GetValue(AddDataInfoProperty);
            }
            set
            {
                SetValue(AddDataInfoProperty, value);
            }
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Clearing the flag before Refresh makes the standard tab rebuild Name from the
            // checked components. Otherwise Refresh would only derive FilterName from a typed
            // name.
            this.AddDataInfo.IsCustomerStandardFilterName = false;
            this.AddDataInfo.Refresh();
            // Raised after Refresh, so listeners see the updated Name and IsEnableAdd. The sender
            // is the checkbox, not this control.
            this.ItemCheckStatusChanged?.Invoke(sender, e);
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.AddDataInfo.IsCustomerStandardFilterName = false;
            this.AddDataInfo.Refresh();
            this.ItemCheckStatusChanged?.Invoke(sender, e);
        }
    }
}
