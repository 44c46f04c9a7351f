/*
 * Refreshes the line-number combo held in PnPRibbonUI.lineGroupControl each time this ribbon
 * combo's dropdown opens, so the list is current when it is shown.
 */
using System.Windows.Controls;
using System.Windows;
using System;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.PnP3dPreferenceManagement;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// This class overrides RibbonCombo class in order to update PID line number display when 
    /// dropdown combobox panel is open
    /// </summary>
    public class RibbonComboForLineNumber : RibbonCombo
    {
        /// <summary>
        /// constructor method
        /// </summary>
        public RibbonComboForLineNumber()
        {
            DropDownOpened += new System.EventHandler<System.EventArgs>(RibbonComboForLineNumber_DropDownOpened);
        }

        private void RibbonComboForLineNumber_DropDownOpened(object sender, EventArgs e)
        {
            UpdatePIDLineNumber();
        }
        /// <summary>
        /// Update line number display for PID drawings
        /// </summary>
        private void UpdatePIDLineNumber()
        {
            // In a PID drawing the 2D items are removed first; they are put back only when the
            // check item is listed and its checkbox is checked.
            if (Utils.IsCurrentDrawingPID())
            {
                LineNumberCombo lnCombo = PnPRibbonUI.lineGroupControl as LineNumberCombo;
                if (lnCombo == null)
                    return;

                ComboBoxItem checkItemObj = lnCombo.CheckItem as ComboBoxItem;
                if (checkItemObj == null)
                    return;

                CheckBox chkLnObj = lnCombo.Check;
                if (chkLnObj == null)
                    return;

                lnCombo.Remove2DItems();
                if (lnCombo.LineNumberItems.Contains(checkItemObj))
                {
                    if (chkLnObj.IsChecked.GetValueOrDefault())
                    {
                        lnCombo.Update2DItems();
                        // With two or fewer PID items, the checkbox is cleared and the check item
                        // is taken out of the list.
                        if (lnCombo.PIDItemCount <= 2)
                        {
                            chkLnObj.IsChecked = false;
                            lnCombo.LineNumberItems.Remove(checkItemObj);
                            return;
                        }
                        else
                            return;
                    }
                }
                // Reached when the check item is not listed or its box is unchecked.
                lnCombo.UpdateCheckItem();

            }
            else
            {
                LineNumberCombo lnCombo = PnPRibbonUI.lineGroupControl as LineNumberCombo;
                if (lnCombo == null)
                    return;
                // Other drawing types only ask the combo to update its items.
                lnCombo.UpdateItems();
            }
        }
    }
}
