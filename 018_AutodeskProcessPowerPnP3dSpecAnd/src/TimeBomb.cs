/*
 * Wraps the shared expiry check for this editor. When expiry is disabled, the check always passes
 * and the day count is -1. Otherwise, an expired build shows an error dialog and the check fails,
 * so callers can stop before opening the editor.
 */
using System;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class TimeBomb
    {
        public static bool TIME_BOMB_ENABLED = Autodesk.ProcessPower.TimeBomb.IsEnabled;

        public static bool CHECK_TIME_BOMB()
        {
            if (!TIME_BOMB_ENABLED)
                return true;

            int expDays;
            // The out value receives the day count; only the boolean result decides whether the
            // dialog appears.
            if (Autodesk.ProcessPower.TimeBomb.GetExpired(out expDays))
            {
                TaskDialog td = new TaskDialog(Resources.IDS_TIMEBOMB_TITLE, String.Format(Resources.IDS_TIMEBOMB_MESSAGE1, Resources.IDS_SPECCATALOGNAME), Resources.IDS_TIMEBOMB_MESSAGE2, System.Windows.MessageBoxImage.Error);
                td.Show();
                return false;
            }

            return true;
        }

        public static int DayDifference()
        {
            if (!TIME_BOMB_ENABLED)
                return -1;

            int expDays;
            // The expired flag is ignored here; only the day count is returned.
            Autodesk.ProcessPower.TimeBomb.GetExpired(out expDays);

            return expDays;
        }
    }
}
