/*
 * AutoCAD command entry points for spec update notification. CheckPlantSpecUpdate guards the check
 * and then runs it, always resetting the shared SpecCheckConfiguration flags afterwards. The other
 * commands hand off directly to PnPSpecUIHelper.
 */
namespace Autodesk.ProcessPower.PnIDSpecUI
{
    using Autodesk.AutoCAD.Runtime;

    public class Commands
    {
        #region Member variables

        /// <summary>
        /// This must be a const because the CommandMethod attributes use it.
        /// </summary>
        private const string PnPSpecUICmdGroupName = "PnPSpecUI";

        #endregion

        #region C3D PartSpec Command

        public static void CheckPlantSpecUpdate()
        {     
            // check that all if open drawings are ".dwg" drawings
            // if not, check will not run (or check is unavailable for this type of drawings)
            if (!SpecCheckConfiguration.IsUpdateSilent && !PnPUtilMgd.CommandChecking.CommandCheckWarning("PLANTSPECUPDATECHECK"))
            {
                return;
            }

            if (!PnPSpecUIHelper.DoesCurrentDocumentRunCheck())
            {
                // Both flags are reset here because the finally block below is never reached on
                // this path.
                SpecCheckConfiguration.IsUpdateSilent = false;
                SpecCheckConfiguration.IsUpdateCheckInAction = false;
                return;
            }

            try
            {
                PnPSpecUIHelper.StartCheckingUpdate();

                return;
            }
            catch (System.Exception)
            {
                // Exceptions from the check are swallowed, so the command ends quietly.
                return;
            }
            finally
            {
                // Reached on both success and failure, so the next check starts non-silent and not
                // in action.
                SpecCheckConfiguration.IsUpdateSilent = false;
                SpecCheckConfiguration.IsUpdateCheckInAction = false;
            }

        }//CheckPlantSpecUpdate

        [CommandMethod(PnPSpecUICmdGroupName, "PLANTSPECNOTIFYTIME", "PLANTSPECNOTIFYTIME", CommandFlags.Modal, null, null, "PLANTSPECNOTIFYTIME")]
        public static void PlantSpecNotifyTime()
        {
            PnPSpecUIHelper.NotifyTimePrompt();
        }//PlantSpecNotifyTime

        [CommandMethod(PnPSpecUICmdGroupName, "PLANTSPECNOTIFY", "PLANTSPECNOTIFY", CommandFlags.Modal, null, null, "PLANTSPECNOTIFY")]
        public static void PlantSpecNotify()
        {
            PnPSpecUIHelper.NotifyFlagPrompt();
        }//PlantSpecNotify

        public static void PlantSpecUpdateCheckSettings()
        {
            // this command must be accessible at all time.
            PnPSpecUIHelper.SettingCheckUpdate();
        }//PlantSpecUpdateCheckSettings

        #endregion


    }
}
