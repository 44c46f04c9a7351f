/*
 * View model behind the P360 options dialog: Initialize reads the current settings from static
 * Commands properties into bindable properties and builds the choice lists, and Save writes the
 * edited values back. Each setter raises PropertyChanged so WPF bindings refresh. The update
 * interval and the prompt flag share one stored notification mode, which Save writes as 0 for
 * manual, 1 for prompting and 4 for checking without a prompt, so the two properties are coupled
 * in both directions. The small option classes pair a stored value with its display string, and
 * PromptForUpdatesIsEnabled turns the chosen interval into an enabled flag.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Windows.Data;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ProjectManager;


namespace Autodesk.ProcessPower.ProjectManagerUI
    {
    public class P360OptionsVM : INotifyPropertyChanged
        {
        ObservableCollection<P360OptionsUpdateFrequency> _UpdateFrequency;
        public ObservableCollection<P360OptionsUpdateFrequency> UpdateFrequency
            {
            get { return _UpdateFrequency; }
            set
                {
                _UpdateFrequency = value;
                RaisePropertyChanged("UpdateFrequency");
                }
            }

        /// <summary>
        /// Holds the TimeValue of the chosen UpdateFrequency entry, where -1 is the manual entry.
        /// </summary>
        long _UpdateFrequencySelectedValue;
        public long UpdateFrequencySelectedValue
            {
            get { return _UpdateFrequencySelectedValue; }
            set
                {
                // The new interval is stored and announced before the prompt is forced off; any
                // negative value, not only -1, clears PromptUpdates, but choosing a non-negative
                // value never sets it back to true.
                _UpdateFrequencySelectedValue = value;
                RaisePropertyChanged("UpdateFrequencySelectedValue");

                //if the upate frequency is set to manually then do not alllow for prompt when updates are available
                if (_UpdateFrequencySelectedValue < 0)
                    PromptUpdates = false;
                }
            }

        bool _PromptUpdates;
        public bool PromptUpdates
            {
            get { return _PromptUpdates; }
            set
                {
                _PromptUpdates = value;
                RaisePropertyChanged("PromptUpdates");
                }
            }

        ObservableCollection<P360OptionsCheckOut> _CheckOutOptions;
        public ObservableCollection<P360OptionsCheckOut> CheckOutOptions
            {
            get { return _CheckOutOptions; }
            set
                {
                _CheckOutOptions = value;
                RaisePropertyChanged("CheckOutOptions");
                }
            }

        /// <summary>
        /// True stands for the check-out-on-open entry and false for the manual entry, matching the
        /// two CheckOutOptions items.
        /// </summary>
        bool _CheckOutOptionsSelectedValue;
        public bool CheckOutOptionsSelectedValue
            {
            get { return _CheckOutOptionsSelectedValue; }
            set 
                {
                _CheckOutOptionsSelectedValue = value;
                RaisePropertyChanged("CheckOutOptionSelectedValue");
                }
            }

        ObservableCollection<P360OptionsCheckIn> _CheckInOptions;
        public ObservableCollection<P360OptionsCheckIn> CheckInOptions
            {
            get { return _CheckInOptions; }
            set
                {
                _CheckInOptions = value;
                RaisePropertyChanged("CheckInOptions");
                }
            }

        /// <summary>
        /// Holds 1, 2 or 0 from CheckInOptions for check-in on save, on close or manually;
        /// Initialize copies Commands.P360AutoCheckInMode here without checking it against that
        /// list.
        /// </summary>
        int _CheckInOptionsSelectedValue;
        public int CheckInOptionsSelectedValue
            {
            get { return _CheckInOptionsSelectedValue; }
            set 
                {
                _CheckInOptionsSelectedValue = value;
                RaisePropertyChanged("CheckInOptionSelectedValue");
                }
            }

        bool _EnforceWorkingFolder;
        public bool EnforceWorkingFolder
            {
            get { return _EnforceWorkingFolder; }
            set 
                {
                _EnforceWorkingFolder = value;
                RaisePropertyChanged("EnforceWorkingFolder");
                }
            }

        string _WorkingFolder;
        public string WorkingFolder
            {
            get { return _WorkingFolder; }
            set 
                {
                _WorkingFolder = value;
                RaisePropertyChanged("WorkingFolder");
                }
            }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the delegate to a local before the null test means a handler removed between the
        /// test and the call cannot cause a null reference.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
            {
            var handlers = PropertyChanged;
            if (handlers != null)
                {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                handlers(this, e);
                }
            }

        public P360OptionsVM()
            {
            Initialize();
            }

        /// <summary>
        /// Public so it can reload everything from Commands; each call replaces all three
        /// collections with new ones.
        /// </summary>
        public void Initialize()
            {
            int notificationMode = Commands.P360NotificationMode;
            // A mode with bit 4 set means checking without a prompt; any mode lacking that bit,
            // including 0, starts with PromptUpdates true.
            if ((notificationMode & 4) != 0)
                {
                PromptUpdates = false;
                }
            else
                {
                PromptUpdates = true;
                }

            // TimeValue is the value kept in UpdateFrequencySelectedValue; -1 goes with the manual
            // label and is the value Save tests for.
            UpdateFrequency = new ObservableCollection<P360OptionsUpdateFrequency>();
            UpdateFrequency.Add(new P360OptionsUpdateFrequency(300000L,
                LocalResources.IDS_P360OPTIONS_5MINUTES));
            UpdateFrequency.Add(new P360OptionsUpdateFrequency(900000L,
                LocalResources.IDS_P360OPTIONS_15MINUTES));
            UpdateFrequency.Add(new P360OptionsUpdateFrequency(1800000L,
                LocalResources.IDS_P360OPTIONS_30MINUTES));
            UpdateFrequency.Add(new P360OptionsUpdateFrequency(3600000L,
                LocalResources.IDS_P360OPTIONS_HOUR));
            UpdateFrequency.Add(new P360OptionsUpdateFrequency(7200000L,
                LocalResources.IDS_P360OPTIONS_2HOURS));
            UpdateFrequency.Add(new P360OptionsUpdateFrequency(-1,
                LocalResources.IDS_P360OPTIONS_MANUALLY));
            
            // This runs after PromptUpdates was set, so for mode 0 the -1 assignment clears
            // PromptUpdates through the setter even though the bit test above set it true.
            // Example: mode 0 gives interval -1 and no prompt, mode 1 gives the stored interval
            // with PromptUpdates true, and mode 4 gives the stored interval with PromptUpdates
            // false.
            if (notificationMode == 0)
                {
                UpdateFrequencySelectedValue = -1;
                }
            else
                {
                UpdateFrequencySelectedValue = Commands.P360ProjectSyncCheckInterval;
                }


            CheckOutOptions = new ObservableCollection<P360OptionsCheckOut>();
            CheckOutOptions.Add(new P360OptionsCheckOut(true, 
                LocalResources.IDS_P360OPTIONS_WHENDRAWINGISOPENED));
            CheckOutOptions.Add(new P360OptionsCheckOut(false,
                LocalResources.IDS_P360OPTIONS_MANUALLY));

            CheckOutOptionsSelectedValue = Commands.P360AllowAutoCheckOut;

            CheckInOptions = new ObservableCollection<P360OptionsCheckIn>();
            CheckInOptions.Add(new P360OptionsCheckIn(1,
                LocalResources.IDS_P360OPTIONS_WHENDRAWINGISSAVED));
            CheckInOptions.Add(new P360OptionsCheckIn(2,
                LocalResources.IDS_P360OPTIONS_WHENDRAWINGISCLOSED));
            CheckInOptions.Add(new P360OptionsCheckIn(0,
                LocalResources.IDS_P360OPTIONS_MANUALLY));


            CheckInOptionsSelectedValue = Commands.P360AutoCheckInMode;

            EnforceWorkingFolder = Commands.P360EnforceWorkingFolder;
            WorkingFolder = Commands.P360WorkingFolder;
            }

        /// <summary>
        /// Writes back in the encoding Initialize reads. Example: interval 900000 with
        /// PromptUpdates true stores that interval and mode 1, which Initialize reads back as
        /// prompt on; choosing the manual entry stores mode 0 and leaves
        /// P360ProjectSyncCheckInterval unchanged.
        /// </summary>
        public void Save()
            {
            //notifications 
            if (UpdateFrequencySelectedValue.Equals(-1L))
                {
                Commands.P360NotificationMode = 0;
                }
            else
                {
                // Mode 4 written here is replaced just below, so only the PromptUpdates test
                // decides whether 1 or 4 is stored.
                Commands.P360NotificationMode = 4;
                Commands.P360ProjectSyncCheckInterval = UpdateFrequencySelectedValue;
                if (PromptUpdates)
                    Commands.P360NotificationMode = 1;
                else
                    Commands.P360NotificationMode = 4;
                }

            Commands.P360AllowAutoCheckOut = CheckOutOptionsSelectedValue;

            Commands.P360AutoCheckInMode = CheckInOptionsSelectedValue;

            Commands.P360EnforceWorkingFolder = EnforceWorkingFolder;
            Commands.P360WorkingFolder = WorkingFolder;
            }
        }

    /// <summary>
    /// Pairs an interval value with its display label for the UpdateFrequency list.
    /// </summary>
    public class P360OptionsUpdateFrequency
        {
        public string TimeValueDisplay { get; set; }
        public long TimeValue { get; set; }
        public P360OptionsUpdateFrequency(long timeValue, string timeValueDisplay)
            {
            TimeValue = timeValue;
            TimeValueDisplay = timeValueDisplay;
            }
        }

    public class P360OptionsCheckOut
        {
        private string _OptionDisplay;
        public string OptionDisplay
            {
            get { return _OptionDisplay; }
            set {_OptionDisplay = value; }
            }

        private bool _Option;
        public bool Option
            {
            get { return _Option; }
            set { _Option = value; }
            }

        public P360OptionsCheckOut(bool option, string optionDisplay)
            {
            Option = option;
            OptionDisplay = optionDisplay;
            }
        }

    public class P360OptionsCheckIn
        {
        public string OptionDisplay { get; set; }
        public int Option { get; set; }
        public P360OptionsCheckIn(int option, string optionDisplay)
            {
            Option = option;
            OptionDisplay = optionDisplay;
            }
        }

    /// <summary>
    /// Enables the prompt option only for a real interval: 0 or more gives true and -1 for manual
    /// gives false. The input must be a boxed long, since the unboxing cast throws for any other
    /// type, and the converter only works one way.
    /// </summary>
    public class PromptForUpdatesIsEnabled : IValueConverter
        {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
            return ((long)(value) >= 0);
            }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
            throw new NotSupportedException();
            }
        }
    }
