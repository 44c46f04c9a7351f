/*
 * Holds the spec update check's shared state and entry points as static members. Settings are
 * stored as host environment strings, read through GetEnv and written with acedSetEnv.
 * OnNotifyTimeChanged turns the notify flag and interval into a Windows Forms timer whose ticks
 * call RunNotifyCheck, which starts a silent check through Commands. The tray icon, tooltip and
 * bubble show the flag, whether updates were found, and the last check time kept in
 * PnPSpecCheckTrayItem.LastUpdateTimeStamp. Project parts are looked up again on every property
 * access, so any of them can come back null.
 */
namespace Autodesk.ProcessPower.PnIDSpecUI
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Text;

    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Windows;
    using Autodesk.ProcessPower.DataLinks;
    using Autodesk.ProcessPower.P3dProjectParts;
    using Autodesk.ProcessPower.PlantInstance;
    using Autodesk.ProcessPower.PnP3dDataLinks;
    using Autodesk.ProcessPower.PnPCommonUIMgdCs;
    using Autodesk.ProcessPower.PnPCommonUiUtils;
    using Autodesk.ProcessPower.ProjectManager;

    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    /// <summary>
    /// What the spec check shares: the notify settings (host environment settings PlantSpecNotify,
    /// PlantSpecNotifyTime, PlantSpecAutoUpdate, PlantSpecLastCheck), the check timer, the project
    /// parts the check reads, the tray item and the dialogs.
    /// </summary>
    public static partial class PnPSpecUIHelper
    {
        /// <summary>The check intervals, in the order of the settings dialog's list; manual last.</summary>
        public enum CheckNotifyTime { eQuarter, eHalf, eOne, eTwo, eFour, eManual }

        /// <summary>
        /// Stored as "1" for eOn and "0" for eOff.
        /// </summary>
        public enum CheckNotifyFlag { eOff, eOn }

        /// <summary>
        /// Names of the host environment settings; all values are kept as strings.
        /// </summary>
        private const string NotifyFlagEnv = "PlantSpecNotify";
        private const string NotifyTimeEnv = "PlantSpecNotifyTime";
        private const string AutoUpdateEnv = "PlantSpecAutoUpdate";
        private const string LastCheckEnv = "PlantSpecLastCheck";
        /// <summary>
        /// Id under which the tray bubble window is fetched and shown.
        /// </summary>
        private const string BubbleId = "SpecUpdateBubble";

        /// <summary>
        /// Indexed by CheckNotifyTime, so the keyword at a position names the enum value with that
        /// number; for example eTwo (3) is "2Hours".
        /// </summary>
        private static readonly string[] s_timeKeywords = { "15Minutes", "30Minutes", "1Hour", "2Hours", "4Hours", "Manual" };
        /// <summary>
        /// Minutes per interval, indexed like s_timeKeywords. There is no entry for eManual (5);
        /// OnNotifyTimeChanged returns before indexing for it.
        /// </summary>
        private static readonly int[] s_timeMinutes = { 15, 30, 60, 120, 240 };

        /// <summary>
        /// The one check timer; null means no timer is running.
        /// </summary>
        private static System.Windows.Forms.Timer s_checkTimer;

        /// <summary>
        /// The P&amp;ID checker that StartCheckingUpdate drives; it has to be set before a check
        /// starts.
        /// </summary>
        public static PnPSpecChecker PnIdSpecChecker { get; set; }

        /// <summary>The 3D spec checker, set by the 3D spec UI when it loads.</summary>
        public static PnPSpecChecker P3dSpecChecker { get; set; }

        /// <summary>
        /// Null until LoadUpdateSettings runs.
        /// </summary>
        public static SpecUpdateSettings UpdateSettings { get; private set; }

        /// <summary>
        /// Null until StartProgressDialogModeless first runs.
        /// </summary>
        public static CheckingUpdateProgressDlg ProgressDialog { get; private set; }

        public static bool IsProgressDlgCanceled
        {
            // False while no progress dialog has been shown.
            get { return ProgressDialog != null && ProgressDialog.IsCanceled; }
        }

        #region Project parts

        public static PipingProject PipingProjectPart
        {
            // Null when the part named "Piping" is missing or is not a PipingProject.
            get { return PlantApplication.ProjectPart("Piping") as PipingProject; }
        }

        public static DataLinksManager PnIdDataLinksManager
        {
            get
            {
                // Null when the "PnId" part is missing.
                Project part = PlantApplication.ProjectPart("PnId");
                return part == null ? null : part.DataLinksManager;
            }
        }

        public static DataLinksManager3d ProjectDataLinksManager3d
        {
            get
            {
                PipingProject piping = PipingProjectPart;
                // Built from the piping part's data links manager, so it is null whenever
                // PipingProjectPart is.
                return piping == null ? null : DataLinksManager3d.Get3dManager(piping.DataLinksManager);
            }
        }

        public static PartsRepository.PartsRepository ProjectPipingRepository
        {
            get
            {
                DataLinksManager3d manager3d = ProjectDataLinksManager3d;
                // Null when either the piping part or its 3D manager is missing.
                return manager3d == null ? null : manager3d.ProjectPartsRepository;
            }
        }

        public static bool IsPnIdProjectPart(Document doc)
        {
            return CommonUIUtils.IsPnIdDrawing(doc);
        }

        public static bool IsPipingProjectPart(Document doc)
        {
            return CommonUIUtils.IsP3DDrawing(doc);
        }

        /// <summary>The check runs in a drawing of the current project's P&amp;ID or piping part.</summary>
        public static bool DoesDocumentRunCheck(Document doc)
        {
            // A null document never runs the check.
            return doc != null && (IsPnIdProjectPart(doc) || IsPipingProjectPart(doc));
        }

        public static bool DoesCurrentDocumentRunCheck()
        {
            return DoesDocumentRunCheck(Application.DocumentManager.MdiActiveDocument);
        }

        #endregion

        #region Settings

        private static string GetEnv(string name)
        {
            StringBuilder value = new StringBuilder();
            // The value is used only when acedGetEnv returns 5100; any other result gives null,
            // which the getters below treat as unset.
            return CommonUIUtils.acedGetEnv(name, value) == 5100 ? value.ToString() : null;
        }

        public static CheckNotifyTime GetNotifyTime()
        {
            int value;
            // An unset or non-numeric value falls back to eOne. A number is cast as it is, so "3"
            // gives eTwo.
            return int.TryParse(GetEnv(NotifyTimeEnv), out value) ? (CheckNotifyTime)value : CheckNotifyTime.eOne;
        }

        public static void SetNotifyTime(CheckNotifyTime time)
        {
            // Written as the enum's number, so eFour becomes "4", which GetNotifyTime parses back.
            CommonUIUtils.acedSetEnv(NotifyTimeEnv, ((int)time).ToString());
        }

        public static CheckNotifyFlag GetNotifyFlag()
        {
            // Only "0" means off, so an unset flag (null) counts as on.
            return GetEnv(NotifyFlagEnv) == "0" ? CheckNotifyFlag.eOff : CheckNotifyFlag.eOn;
        }

        public static void SetNotifyFlag(CheckNotifyFlag flag)
        {
            CommonUIUtils.acedSetEnv(NotifyFlagEnv, flag == CheckNotifyFlag.eOn ? "1" : "0");
        }

        /// <summary>Updates found are applied without asking.</summary>
        public static bool IsAutoUpdate()
        {
            // Only "1" turns it on; unset means off.
            return GetEnv(AutoUpdateEnv) == "1";
        }

        public static DateTime GetProjectEnvUpdateTimeStamp()
        {
            long ticks;
            // The stored value is DateTime ticks. Unset or unparsable reads as DateTime.MinValue,
            // which LastCheckText words as never checked.
            return long.TryParse(GetEnv(LastCheckEnv), out ticks) ? new DateTime(ticks) : DateTime.MinValue;
        }

        public static void SetProjectEnvUpdateTimeStamp()
        {
            // One local time goes both to the environment and to the tray item's timestamp, so the
            // tooltip shows the stored time.
            DateTime now = DateTime.Now;
            CommonUIUtils.acedSetEnv(LastCheckEnv, now.Ticks.ToString());
            PnPSpecCheckTrayItem.LastUpdateTimeStamp = now;
        }

        public static void LoadUpdateSettings()
        {
            // The repository passed is null when the piping part or its 3D manager is missing.
            UpdateSettings = SpecUpdateSettings.GetFromDBSchema(ProjectPipingRepository, SettingType.eProject);
        }

        /// <summary>The user kept the drawing as it is: the check counts as done.</summary>
        public static void DoNotApplyChange()
        {
            // The time is stamped first, so the refreshed tooltip shows the check as just done.
            SetProjectEnvUpdateTimeStamp();
            UpdateSpecCheckTrayToolTip();
        }

        #endregion

        #region Commands and timer

        /// <summary>PLANTSPECNOTIFYTIME: asks how often the check runs, and restarts the timer.</summary>
        public static void NotifyTimePrompt()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptKeywordOptions options = new PromptKeywordOptions("\nEnter spec update check interval");
            foreach (string keyword in s_timeKeywords)
            {
                options.Keywords.Add(keyword);
            }
            // The current interval's keyword is the default, found by the enum's number.
            options.Keywords.Default = s_timeKeywords[(int)GetNotifyTime()];
            PromptResult result = ed.GetKeywords(options);
            // A cancelled or failed prompt leaves both the setting and the timer unchanged.
            if (result.Status != PromptStatus.OK)
            {
                return;
            }
            // The chosen keyword's position is its enum value; "30Minutes" at index 1 is eHalf.
            SetNotifyTime((CheckNotifyTime)Array.IndexOf(s_timeKeywords, result.StringResult));
            ed.WriteMessage("\nSpec update check: " + result.StringResult);
            // Restarts the timer with the new interval, or leaves none for Manual.
            OnNotifyTimeChanged();
        }

        /// <summary>
        /// PLANTSPECNOTIFY: asks whether spec updates are notified. Turning it on starts the timer
        /// and checks the current drawing's specs at once.
        /// </summary>
        public static void NotifyFlagPrompt()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptKeywordOptions options = new PromptKeywordOptions("\nEnter spec update notification");
            options.Keywords.Add("On");
            options.Keywords.Add("Off");
            // Offers the stored state as the default; an unset flag shows "On".
            options.Keywords.Default = GetNotifyFlag() == CheckNotifyFlag.eOn ? "On" : "Off";
            PromptResult result = ed.GetKeywords(options);
            if (result.Status != PromptStatus.OK)
            {
                return;
            }
            bool on = result.StringResult == "On";
            SetNotifyFlag(on ? CheckNotifyFlag.eOn : CheckNotifyFlag.eOff);
            // Turning notification off stops the timer and sets the off icon and tooltip, without
            // running a check.
            if (!on)
            {
                KillCheckTimer();
                UpdateSpecCheckTrayIcon(false);
                UpdateSpecCheckTrayToolTip();
                return;
            }
            // The flag is already stored as on, so OnNotifyTimeChanged starts the timer for the
            // stored interval before the immediate check.
            OnNotifyTimeChanged();
            RunNotifyCheck();
        }

        /// <summary>The settings dialog; OK writes its settings and restarts the timer.</summary>
        public static void SettingCheckUpdate()
        {
            using (SpecUpdateSettingDlg dlg = new SpecUpdateSettingDlg())
            {
                // Cancel leaves the settings and the timer as they were.
                if (Application.ShowModalDialog(dlg) == System.Windows.Forms.DialogResult.OK)
                {
                    dlg.WriteNotifySettingValue();
                    OnNotifyTimeChanged();
                }
            }
        }

        /// <summary>(Re)starts the check timer for the notify time; none when off or manual.</summary>
        public static void OnNotifyTimeChanged()
        {
            // Any running timer is disposed first, so repeated calls never leave two timers
            // ticking.
            KillCheckTimer();
            CheckNotifyTime time = GetNotifyTime();
            if (GetNotifyFlag() == CheckNotifyFlag.eOff || time == CheckNotifyTime.eManual)
            {
                return;
            }
            s_checkTimer = new System.Windows.Forms.Timer();
            // Converts minutes to milliseconds; eTwo gives 120 * 60 * 1000 = 7,200,000.
            s_checkTimer.Interval = s_timeMinutes[(int)time] * 60 * 1000;
            // Each tick runs the same check as turning notification on; RunNotifyCheck skips ticks
            // while a check is in action.
            s_checkTimer.Tick += (sender, e) => RunNotifyCheck();
            s_checkTimer.Start();
            // KillCheckTimer clears this flag again.
            SpecCheckConfiguration.IsTimerStartUp = true;
        }

        public static void KillCheckTimer()
        {
            if (s_checkTimer != null)
            {
                s_checkTimer.Stop();
                s_checkTimer.Dispose();
                s_checkTimer = null;
            }
            // The flag is cleared even when no timer existed.
            SpecCheckConfiguration.IsTimerStartUp = false;
        }

        /// <summary>A silent check (results go to the tray), unless one is running.</summary>
        private static void RunNotifyCheck()
        {
            // A check already in action means this one is dropped, not queued.
            if (SpecCheckConfiguration.IsUpdateCheckInAction)
            {
                return;
            }
            // Set before the command runs, so the check it starts is flagged as silent.
            SpecCheckConfiguration.IsUpdateSilent = true;
            Commands.CheckPlantSpecUpdate();
        }

        public static void StartCheckingUpdate()
        {
            // Set before the check, so RunNotifyCheck skips timer ticks while it is in action.
            SpecCheckConfiguration.IsUpdateCheckInAction = true;
            // StartCheck and EndCheck are called back to back, in that order.
            PnIdSpecChecker.StartCheck();
            PnIdSpecChecker.EndCheck();
        }

        #endregion

        #region Tray and dialogs

        public static void UpdateSpecCheckTrayIcon(bool updatesAvailable)
        {
            TrayItem item = TrayItemManager.GetTrayItem(TrayItemManager.SpecUpdateTrayItemId);
            // Without a tray item there is nothing to update.
            if (item == null)
            {
                return;
            }
            // With notification off, the off icon is used whatever the argument. Otherwise the
            // icon shows whether updates are available.
            item.Icon = GetNotifyFlag() == CheckNotifyFlag.eOff ? TrayItemManager.SpecUpdateOffIcon
                : updatesAvailable ? TrayItemManager.SpecUpdateAvailableIcon : TrayItemManager.SpecUpdateUnAvailableIcon;
        }

        /// <summary>"Check for Updates: On/Off , last check , Check for Updates".</summary>
        public static void UpdateSpecCheckTrayToolTip()
        {
            TrayItem item = TrayItemManager.GetTrayItem(TrayItemManager.SpecUpdateTrayItemId);
            if (item == null)
            {
                return;
            }
            // The last-check label is followed by the On or Off text, chosen by the flag.
            string state = LocalResources.IDS_SPECCHECK_TRAYICON_TOOLTIP_LAST_CHECK + " " + (GetNotifyFlag() == CheckNotifyFlag.eOn
                ? LocalResources.IDS_SPECCHECK_TRAYICON_TOOLTIP_ON : LocalResources.IDS_SPECCHECK_TRAYICON_TOOLTIP_OFF);
            // The prefix and hint resources are joined into one format string that takes three
            // arguments: the state, the last-check wording and the plain tooltip.
            item.ToolTipText = string.Format(LocalResources.IDS_SPECCHECK_TRAYICON_TOOLTIP_PREFIX + LocalResources.IDS_SPECCHECK_TRAYICON_TOOLTIP_HINT,
                state, LastCheckText(PnPSpecCheckTrayItem.LastUpdateTimeStamp, DateTime.Now), LocalResources.IDS_SPECCHECK_TRAYICON_TOOLTIP);
        }

        /// <summary>How long ago the last check was, as the tray tooltip words it.</summary>
        public static string LastCheckText(DateTime lastCheck, DateTime now)
        {
            // MinValue is the unset timestamp and is worded as never.
            if (lastCheck == DateTime.MinValue)
            {
                return LocalResources.IDS_SPECCHECK_NEVER;
            }
            TimeSpan ago = now - lastCheck;
            // Anything under two minutes, even a few seconds, is worded as one minute ago.
            if (ago.TotalMinutes < 2)
            {
                return LocalResources.IDS_SPECCHECK_ONE_MINUTE_AGO;
            }
            if (ago.TotalHours < 1)
            {
                // Whole minutes, truncated, so 59.9 minutes gives 59.
                return (int)ago.TotalMinutes + " " + LocalResources.IDS_SPECCHECK_MINUTES_AGO;
            }
            if (ago.TotalHours < 2)
            {
                // Covers one hour up to just under two.
                return LocalResources.IDS_SPECCHECK_ONE_HOUR_AGO;
            }
            if (ago.TotalDays < 1)
            {
                // Truncated hours, so 5 h 50 min gives 5.
                return (int)ago.TotalHours + " " + LocalResources.IDS_SPECCHECK_HOURS_AGO;
            }
            // From one day up to just under two is yesterday; anything older shows the last
            // check's short date.
            return ago.TotalDays < 2 ? LocalResources.IDS_SPECCHECK_YESTERDAY : lastCheck.ToShortDateString();
        }

        /// <summary>
        /// Shows the tray bubble listing the specs: with updates available, or (for specs the
        /// project lacks) the check unavailable.
        /// </summary>
        public static void InitialSpecCheckTrayItem(bool updatesAvailable, ArrayList specs)
        {
            // Makes sure the tray item exists before the bubble is shown on it.
            PnPSpecCheckTrayItem.EnsureGetCheckTrayItem(Application.DocumentManager.MdiActiveDocument);
            TrayItemBubbleWindow bubble = TrayItemManager.GetTrayItemBubbleWindow(BubbleId, true);
            bubble.Title = updatesAvailable ? LocalResources.IDS_SPEC_CHECK_TRAYITEM_TRAY_ITEM_UPDATE_AVAILABLE_TITLE : LocalResources.IDS_SPECCHECK_TRAYITEM_UNAVAILABLE_TITLE;
            // Spec names follow a colon, separated by commas. Every element of specs must be a
            // string for ToArray(typeof(string)) to succeed.
            bubble.Text = (updatesAvailable ? LocalResources.IDS_SPEC_CHECK_TRAYITEM_TRAY_UPDATE_AVAILABLE_BUBBLE_TEXT : LocalResources.IDS_SPECCHECK_TRAYITEM_UNAVAILABLE_TEXT)
                + ": " + string.Join(", ", (string[])specs.ToArray(typeof(string)));
            // Information icon when updates are available, warning when the check is unavailable.
            bubble.IconType = updatesAvailable ? IconType.Information : IconType.Warning;
            TrayItemManager.ShowTrayItemBubbleWindow(TrayItemManager.SpecUpdateTrayItemId, BubbleId);
        }

        public static void ShowNoUpdateResultsDlg(StringCollection specs)
        {
            using (NoUpdatesAvailableDlg dlg = new NoUpdatesAvailableDlg())
            {
                // The dialog is given the spec names before it is shown modally.
                dlg.SetLableSpecs(specs);
                Application.ShowModalDialog(dlg);
            }
        }

        public static void StartProgressDialogModeless()
        {
            // Replaces any earlier dialog reference; IsProgressDlgCanceled then reads the new one.
            ProgressDialog = new CheckingUpdateProgressDlg();
            // Modeless, so the call returns while the dialog stays open.
            Application.ShowModelessDialog(ProgressDialog);
        }

        #endregion
    }
}
