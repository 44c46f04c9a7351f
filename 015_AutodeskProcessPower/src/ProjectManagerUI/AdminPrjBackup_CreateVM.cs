using System;
using System.Windows;
using Autodesk.ProcessPower.PnPProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// ViewModel for AdminPrjBackup_Create which is the UserControl in AdminPrjBackupDialog container
    /// </summary>
    public class AdminPrjBackup_CreateVM : AdminProjectBackupVM
    {
        /// <summary>
        /// Progress annotation, shows the current operation.
        /// </summary>
        public string ProgressInstruction
        {
            get { return m_progressInstruction; }
            set
            {
                m_progressInstruction = value;
                // The name must match the property exactly, or bindings to ProgressInstruction
                // never refresh.
                RaisePropertyChanged("ProgressInstruction");
            }
        }
        
        private string m_progressInstruction;

        /// <summary>
        /// Progress bar value, shows the progress.
        /// </summary>
        public double ProgressValue
        {
            get { return m_progressValue; }
            set
            {
                m_progressValue = value;
                // Raised on every assignment, even when the value is unchanged.
                RaisePropertyChanged("ProgressValue");
            }
        }

        private double m_progressValue;



        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public AdminPrjBackup_CreateVM() : base()
        { 
            // Sets the field, not the property, so construction raises no change notice.
            m_progressValue = 0.0;
        }
    }
}
