/*
 * Drives a bound progress bar whose value grows in major and minor steps. The constructor sets the
 * progress text, starts the value at 0 and sets aside 50 points for major steps, split into five
 * increments of 10, plus a fixed minor increment of 1. Callers advance the bar with MajorProgress
 * or MinorProgress. Each adds its increment to ProgressValue, whose setter raises a notification
 * so the view redraws. The value is not clamped, so the number of calls decides where it ends.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI
{
    internal class P360OpenProject_ProgressViewModel : P360OpenProjectViewModel
    {
        public double MajorIncrement { get; set; }
        public double MinorIncrement { get; set; }
        public double PercentageAvailableForMajorIncrements { get; set; }
        public double PercentageAvailableForMinorIncrements { get; set; }
        /// <summary>
        /// Five calls add 5 × 10 = 50, which uses up the share set aside for major steps.
        /// </summary>
        public void MajorProgress()
        {
            ProgressValue = ProgressValue + MajorIncrement;
        }
        /// <summary>
        /// Adds 1 per call; for example, 5 major calls plus 50 minor calls reach 50 + 50 = 100.
        /// </summary>
        public void MinorProgress()
        {
            ProgressValue = ProgressValue + MinorIncrement;
        }

        private double _ProgressValue;
        public double ProgressValue
        {
            get
            {
                return _ProgressValue;
            }
            set
            {
                _ProgressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        private string _ProgressText;
        public string ProgressText
        {
            get
            {
                return _ProgressText;
            }
            set
            {
                _ProgressText = value;
                RaisePropertyChanged("ProgressText");
            }
        }

        private string _MainText;
        public string MainText
        {
            get
            {
                return _MainText;
            }
            set
            {
                _MainText = value;
                RaisePropertyChanged("MainText");
            }
        }

        public override void MoveToNextScreen(object obj)
        {
            RaisePropertyChanged("MoveToNextScreen");
        }

        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged("HelpInvoked");
        }

        public P360OpenProject_ProgressViewModel()
        {
            ProgressText = LocalResources.IDS_A360_PROGRESS_REFRESH_ALL_MSG;
            ProgressValue = 0;
            PercentageAvailableForMajorIncrements = 50;
            //There are 5 major increments - 10% each
            MajorIncrement = PercentageAvailableForMajorIncrements / 5;

            PercentageAvailableForMinorIncrements = 50;
            // Set directly to 1, not computed from the minor percentage above.
            MinorIncrement = 1;
        }
    }
}
