using System;
using System.Threading;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The share-project dialog's controller: the project manager it shares from, how the dialog closes, and the
    /// project conversion while it runs (the dialog asks before closing then, and may halt it).
    /// </summary>
    internal class P360ShareProjectDialogViewModel
    {
        private readonly PrjMgrBaseUsrCtrl m_projectManager;
        private CancellationTokenSource m_conversion;

        public P360ShareProjectDialogViewModel(PrjMgrBaseUsrCtrl projectManager)
        {
            m_projectManager = projectManager;
        }

        public Action CloseAction { get; set; }

        public bool IsProjectConversionInProgress()
        {
            return m_conversion != null && !m_conversion.IsCancellationRequested;
        }

        public void HaltProjectConversion()
        {
            m_conversion?.Cancel();
        }
    }
}
