/*
 * Opens the valve actuator customisation dialog modally over the AutoCAD main window and returns
 * the actuator key info, with height and width passed back by ref. SampleResult is a plain holder
 * for a number and a list of parts.
 */
using System.Collections;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class SampleResult
    {
        public int m_iCurrentNumber;
        public ArrayList m_alParts;
    }

    public class PnP3dCommonUIUtilClass
    {
        /// <summary>
        /// The default overload shows the block option.
        /// </summary>
        public static string    acppCustomizeValveOperatorDialog(ref string height, ref string width)
        {
            return acppCustomizeValveOperatorDialog(ref height, ref width, true);
        }

        /// <summary>
        /// height and width go in as initial dialog values and are cleared before the dialog opens.
        /// If the user does not confirm, both come back empty and the method returns an empty
        /// string.
        /// </summary>
        public static string    acppCustomizeValveOperatorDialog(ref string height, ref string width, bool useBlockOption)
        {
            CustomizeValveOperatorDialog ctrl = new CustomizeValveOperatorDialog(
                HelperUtils.GetActuatorCatalog(), height, width);

            if (ctrl != null)
            {
                height = string.Empty;
                width = string.Empty;

                if (useBlockOption == false)
                {
                    ctrl.blockOption.Visibility 
                        = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    ctrl.blockOption.Visibility 
                        = System.Windows.Visibility.Visible;
                }

                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, ctrl, false);
                if (true == ctrl.Result)
                {
                    height = ctrl.GetActuatorHeight();
                    width = ctrl.GetActuatorWidth();
                    return ctrl.GetActuatorKeyInfo();
                }
            }
            return string.Empty;
        }
    }
}
