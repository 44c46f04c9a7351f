// The wizard driver (WizardManager): holds the pages, shows them in the wizard window by their next/previous
// names, and the extraction they fill in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public class WizardManager : IDisposable
    {
        private WizardPanel m_current;

        public WizardManager() { }

        public ExtractionManager DataExtractionManager { get; } = new ExtractionManager();
        public WizardBase WizardBase { get; private set; }
        public List<WizardPanel> Panels { get; } = new List<WizardPanel>();
        public bool Complete { get; private set; }
        public WizardPanel CurrentPanel => m_current;

        public void SetDialog(WizardBase dialog)
        {
            WizardBase = dialog;
            dialog.NavigateNext.Click += (s, e) => Navigate(Next);
            dialog.NavigateBack.Click += (s, e) => Navigate(Back);
        }

        public void AddPanel(WizardPanel panel) => Panels.Add(panel);

        /// <summary>A page that fails stays shown; the error goes to the command line, as the host reports it.</summary>
        private static void Navigate(Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                HostConsole.Out.WriteLine("\n; error: " + e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Extraction reads the saved drawing; an unsaved drawing that has changes is saved first (no on a read-only
        /// drawing). Here the drawing is saved when it has a file and changes.
        /// </summary>
        public bool SaveCurrentDwgBeforeExtract()
        {
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (document == null)
                return false;
            if (document.Database.IsModified && File.Exists(document.Name))
                document.Database.SaveAs(document.Name, DatabaseServices.DwgVersion.Current);
            return true;
        }

        public WizardPanel FindPanel(string name) => name == null ? null : Panels.FirstOrDefault(p => p.PanelName == name);

        public void ShowPanel(WizardPanel panel)
        {
            m_current = panel;
            WizardBase.PageArea.Controls.Clear();
            WizardBase.PageArea.Controls.Add(panel);
            WizardBase.Text = "Data Extraction - " + panel.PanelName;
            WizardBase.NavigateBack.Enabled = panel.PreviousPanelName != null;
            WizardBase.NavigateNext.Text = panel.IsFinishPanel ? "Finish" : "Next >";
            panel.InitPanel();
            WizardBase.NavigateNext.Enabled = WizardBase.NavigateNext.Enabled && panel.EnableNavigateNext;
        }

        public void Next()
        {
            if (m_current == null || !m_current.TryNext())
                return;
            if (m_current.IsFinishPanel)
            {
                Complete = true;
                WizardBase.DialogResult = DialogResult.OK;
                WizardBase.Close();
                return;
            }
            WizardPanel next = FindPanel(m_current.NextPanelName);
            if (next != null)
            {
                WizardBase.NavigateNext.Enabled = true;
                ShowPanel(next);
            }
        }

        public void Back()
        {
            if (m_current == null || !m_current.TryPrevious())
                return;
            WizardPanel previous = FindPanel(m_current.PreviousPanelName);
            if (previous != null)
            {
                m_current.BackPanel();
                WizardBase.NavigateNext.Enabled = true;
                ShowPanel(previous);
            }
        }

        /// <summary>Shows the wizard from its first page until Finish or Cancel.</summary>
        public void RunWizard()
        {
            Complete = false;
            if (WizardBase == null || Panels.Count == 0)
                return;
            ShowPanel(Panels[0]);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalDialog(WizardBase);
        }

        public void Dispose()
        {
            WizardBase?.Dispose();
            DataExtractionManager.CloseStream();
        }
    }
}
