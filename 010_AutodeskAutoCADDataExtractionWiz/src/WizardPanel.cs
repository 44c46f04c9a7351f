// The wizard page base (WizardPanel / WizardPanelWithNavigation): a page with its own name and the names of the
// pages before and after it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public class WizardPanel : UserControl
    {
        protected WizardManager wizardManager;

        public WizardPanel() { }

        public WizardPanel(WizardManager wManager, string name, string previous, string next, bool finish)
        {
            wizardManager = wManager;
            PanelName = name;
            PreviousPanelName = previous;
            NextPanelName = next;
            IsFinishPanel = finish;
            Dock = DockStyle.Fill;
        }

        public string PanelName { get; }
        public string PreviousPanelName { get; set; }
        public string NextPanelName { get; set; }
        public bool IsFinishPanel { get; }

        public virtual bool EnableNavigateNext => true;

        /// <summary>The host scales pages by DPI; here only the mode is set.</summary>
        public void EnableDefaultAutoScale(AutoScaleMode mode) => AutoScaleMode = mode;

        /// <summary>Called when the page is shown.</summary>
        public virtual void InitPanel() { }

        /// <summary>Called when the user goes back from this page.</summary>
        public virtual void BackPanel() { }

        /// <summary>False keeps the wizard on this page.</summary>
        public virtual bool TryNext() => true;

        public virtual bool TryPrevious() => true;
    }

    public class WizardPanelWithNavigation : WizardPanel
    {
        public WizardPanelWithNavigation() { }

        public WizardPanelWithNavigation(WizardManager wManager, string name, string previous, string next, bool finish)
            : base(wManager, name, previous, next, finish) { }
    }
}
