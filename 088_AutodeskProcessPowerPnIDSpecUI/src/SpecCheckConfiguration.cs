/*
 * Static flags shared by the spec update check. Commands resets the silent and in-action flags
 * after each check.
 */
namespace Autodesk.ProcessPower.PnIDSpecUI
{
    public class SpecCheckConfiguration
    {
        #region Member variables

        public static bool IsTimerStartUp;
        public static bool IsUpdateSilent;
        public static bool IsProjectChanged ;
        #endregion

        public static bool IsUpdateCheckInAction { get; set; }
    }
}
