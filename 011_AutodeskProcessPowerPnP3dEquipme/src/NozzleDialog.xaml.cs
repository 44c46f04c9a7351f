/*
 * Code-behind for a nozzle dialog window, with the WPF helpers its bindings use. Most button, item
 * and key handlers do not edit data themselves; they send a ModelessInterrupts value through
 * ModelessDialogManager. The window does handle a few things locally: it shows and hides the tag
 * properties grid, manages text box selection, and records which location parameter has keyboard
 * focus on the current nozzle. ParameterTemplateSelector picks a row template for each parameter.
 * The converters turn stored strings, flags and nozzle counts into check states, visibility and
 * labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.Windows;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    /// <summary>
    /// Interaction logic for NozzleDialog.xaml
    /// </summary>
    public partial class NozzleDialog : Autodesk.ProcessPower.Windows.Window
    {
        public NozzleDialog()
        {
            this.InitializeComponent();
            // In WPF, ItemTemplate takes precedence over ItemTemplateSelector, so the template is
            // cleared for the selector to be used.
            m_itcLocationParameters.ItemTemplateSelector = new ParameterTemplateSelector();
            m_itcLocationParameters.ItemTemplate = null;

            // The tag grid starts hidden and is only shown by AssignNozzleTag_Click.
            m_TagPropertiesGrid.Visibility = Visibility.Hidden;
                     
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging is only started when the handler's sender is the window itself.
            if (sender is NozzleDialog)
            {
                DragMove();
                OnMovedByUser();
            }
        }

        private void m_btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Focus moves to the button first so that a text box being edited loses focus, which
            // pushes lost-focus bindings before the close interrupt is sent.
            m_btnClose.Focus();
            ModelessDialogManager.SendModelessInterrupt(ModelessInterrupts.eCloseNozzleDialog);
        }

        private void AssignNozzleTag_Click(object sender, RoutedEventArgs e)
        {
            m_TagPropertiesGrid.Visibility = Visibility.Visible;
        }

        private void CloseAssignTag_Click(object sender, RoutedEventArgs e)
        {
            m_TagPropertiesGrid.Visibility = Visibility.Hidden;
        }

        private void m_itcLocationParameters_ItemGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Each location parameter item carries its FormattedParameterInfo in Tag, which is
            // recorded as the current nozzle's focused parameter.
            FrameworkElement feSender = sender as FrameworkElement;
            NozzleDataContext NozzleInContext = (DataContext as EquipmentDataContext).CurrentNozzle;


            // With no current nozzle, the focus change is ignored.
            if (NozzleInContext != null)
            {
                NozzleInContext.FocusedParameter = feSender.Tag as FormattedParameterInfo;
            }
        }
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox box = sender as TextBox;
            // Selecting all on focus lets typing replace the whole value.
            if (box != null) box.SelectAll();
        }

        private void TextBox_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null) return;
            // Only the first click on an unfocused box is intercepted; later clicks pass through
            // so the caret can be placed normally.
            if (!tb.IsFocused)
            {
                tb.Focus();
                tb.SelectAll();
                //For realise TextBox is focus. Hide event.
                e.Handled = true;
            }
        }

        /// <summary>
        /// The line, mark and remove item handlers only send an interrupt and leave the work to its
        /// receiver.
        /// </summary>
        private void m_itcLocationParameters_LineItemClicked(object sender, MouseButtonEventArgs e)
        {
            ModelessDialogManager.SendModelessInterrupt(ModelessInterrupts.eDefineStartAndEnd);
        }

        private void m_itcLocationParameters_MarkItemClicked(object sender, MouseButtonEventArgs e)
        {
            ModelessDialogManager.SendModelessInterrupt(ModelessInterrupts.eDetermineItemNumberLocation);
        }

        private void m_itcLocationParameters_RemoveItemClicked(object sender, MouseButtonEventArgs e)
        {
            ModelessDialogManager.SendModelessInterrupt(ModelessInterrupts.eRemoveAllParametersFromEntity);
        }

        private void m_cmbLocation_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (m_cmbLocation.SelectedItem == null)
            {
                return;
            }

            // A selected item whose container is collapsed is treated as unavailable; if no
            // container has been generated, item is null and the selection stands.
            ComboBoxItem item = m_cmbLocation.ItemContainerGenerator.ContainerFromItem(m_cmbLocation.SelectedItem) as ComboBoxItem;
            if (item != null && item.Visibility == System.Windows.Visibility.Collapsed)
            {
                // The choice is reverted, e.g. going from A to a collapsed item B restores A; if
                // nothing was selected before, the selection is cleared to -1.
                if (e.RemovedItems.Count > 0)
                {
                    m_cmbLocation.SelectedItem = e.RemovedItems[0];
                }
                else
                {
                    m_cmbLocation.SelectedIndex = -1;
                }
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Escape sends the accept-changes interrupt rather than discarding edits; keys
                // other than Escape and F1 are ignored.
                case Key.Escape:
                    ModelessDialogManager.SendModelessInterrupt(ModelessInterrupts.eAcceptNozzleDataentryChanges);
                    break;

                case Key.F1:
                    {
                        InvokeHelp();
                        break;
                    }
            }
        }

        private void InvokeHelp()
        {
            TabItem activeTab = tabControl1.SelectedItem as TabItem;

            string htmlName = @"AddOrEditNozzlesChangeTypeInCanvasDialog";
            // The location help topic is used only for Right_Tab; any other tab, or no selected
            // tab, gets the type help topic.
            if (activeTab == Right_Tab)
            {
                htmlName = @"AddOrEditNozzlesChangeLocationInCanvasDialog";
            }

            HelpHookup.InvokeHelp(htmlName);
        }
    }


    /// <summary>
    /// Template selector which depends on the type of item passed to it.
    /// </summary>
    public class ParameterTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Selects the template using the item type.
        /// </summary>
        /// <param name="item">Item obsect. </param>
        /// <param name="container">container which is either a listbox or listboxitem</param>
        /// <returns> the template if exist, if not return null</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            FormattedParameterInfo OuterParameter = item as FormattedParameterInfo;

            // Items that are not FormattedParameterInfo, or a container that is not a
            // FrameworkElement, fall back to null and so to default presentation.
            if (OuterParameter != null && element != null)
            {
                ParameterInfo paramInfo = OuterParameter.ParameterInfo;
                // The order of checks decides ties: a boolean parameter named LOC gets the check
                // box, and a combo-box parameter named LIN gets the combo box. TryFindResource
                // gives null if the key is missing.
                if (paramInfo.isTypeBool())
                {
                    return element.TryFindResource("ParameterCheckBoxTemplate") as DataTemplate;
                }
                else if (paramInfo.Name == (@"LOC"))
                {
                    return element.TryFindResource("ParameterMarkTemplate") as DataTemplate;
                }
                else if (paramInfo.isTypeComboBox())
                {
                    return element.TryFindResource("ParameterComboBoxTemplate") as DataTemplate;
                }
                else if (paramInfo.Name == (@"LIN"))
                {
                    return element.TryFindResource("ParameterLineTemplate") as DataTemplate;
                }
                else
                {
                    return element.TryFindResource("ParameterTextBoxTemplate") as DataTemplate;
                }
            }
            return null;
        }
    }

    public class BoolConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Converts from Value (String) to value (Boolean)
            String tripleValue = value.ToString();

            // "" and "0" map to false; any other text, such as "1", "2" or "yes", maps to true.
            return !String.IsNullOrEmpty(tripleValue) && tripleValue != @"0";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only "1" or "0" are written back, so a stored "2" becomes "1" after a round trip.
            bool val = (bool)value;
            if (val)
                return @"1";
            else
                return @"0";
        }
    }

    public class IsStraightOrBendConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            // Expects [isStraight, isBend] or [isStraight, isBend, nozzleCount]; any other length
            // stays Collapsed.
            bool isStraight = (bool)value[0];
            bool isBend = (bool)value[1];

            if (value.Length == 3)
            {
                int nozzleCount = (int)value[2];

                // The count must be exactly 4, e.g. (true, true, 3) stays Collapsed.
                if (isStraight && isBend && nozzleCount.Equals(4)) visibility = Visibility.Visible;
            }
            else if (value.Length == 2)
            {
                if (isStraight && isBend) visibility = Visibility.Visible;
            }

            return visibility;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way.
            throw new NotSupportedException();
        }
    }

    public class IsCaseComboVisibleConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            try
            {
                // Values are expected as [list of nozzle contexts, nozzle count, current nozzle];
                // here the count sits at index 1, unlike IsStraightOrBendConverter.
                if (value.Length == 3)
                {
                    List<NozzleDataContext> dataContexts = value[0] as List<NozzleDataContext>;
                    NozzleDataContext nozzleDataContext = value[2] as NozzleDataContext;
                    if (dataContexts != null && nozzleDataContext != null && value[1] is int)
                    {
                        int nozzleCount = (int)value[1];
                        string tagOfInContextNozzle = nozzleDataContext.NozzleTag_;
                        if (nozzleCount.Equals(4))
                        {
                            // The first nozzle in the list whose tag matches the current nozzle's
                            // tag decides; it must be bent and the count must be 4 for Visible.
                            NozzleDataContext caseNozzle = dataContexts.Find(p => p.NozzleInfo.NozzleTag == tagOfInContextNozzle);
                            if (caseNozzle != null && caseNozzle.IsBentNozzle) visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            // An exception during the lookup leaves the result Collapsed.
            return visibility;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class Colonizer : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Append Colon
            String strVal = value.ToString();

            // "Inlet" becomes "Inlet:" and an empty string stays empty.
            if (!String.IsNullOrEmpty(strVal))
                return strVal + @":";
            else
                return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Remove the Colon, if it is to be displayed in the XAML
            String strVal = value.ToString();
            int length = strVal.Length;
            // Only one trailing colon is removed, and only from text longer than one character:
            // "Inlet:" gives "Inlet", "a::" gives "a:", ":" stays ":".
            if (length > 1 && strVal.EndsWith(":", StringComparison.Ordinal))
                return strVal.Substring(0, length - 1);
            else
                return strVal;
        }
    }
}
