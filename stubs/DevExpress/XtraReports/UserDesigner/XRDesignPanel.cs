// Stands in for DevExpress.XtraReports.UserDesigner.XRDesignPanel (DevExpress is not served): the
// report designer's surface. It lists the report's fields; commands go first to the handlers the
// application added, then to the panel's own: the report wizard makes a standard report of every
// column of the data source, Exit closes the designer window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.DataAccess.UI.Wizard;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Wizards;

namespace DevExpress.XtraReports.UserDesigner
{
    public class XRDesignPanel : Panel
    {
        private readonly List<ICommandHandler> m_handlers = new List<ICommandHandler>();
        private readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();
        private readonly Dictionary<ReportCommand, CommandVisibility> m_visibility = new Dictionary<ReportCommand, CommandVisibility>();
        private readonly ListBox m_fields = new ListBox { Dock = DockStyle.Fill };

        public XRDesignPanel()
        {
            Controls.Add(m_fields);
        }

        public XtraReport Report { get; private set; }

        public ReportState ReportState { get; set; }

        public void OpenReport(XtraReport report)
        {
            Report = report;
            ReportState = ReportState.Opened;
            ShowFields();
        }

        public void SetCommandVisibility(ReportCommand command, CommandVisibility visibility)
        {
            m_visibility[command] = visibility;
        }

        public void AddCommandHandler(ICommandHandler handler)
        {
            m_handlers.Insert(0, handler);
        }

        public void AddService(Type serviceType, object service)
        {
            m_services[serviceType] = service;
        }

        public void ExecCommand(ReportCommand command)
        {
            foreach (ICommandHandler handler in m_handlers)
            {
                bool useNextHandler = false;
                if (handler.CanHandleCommand(command, ref useNextHandler))
                {
                    handler.HandleCommand(command, new object[0]);
                    return;
                }
                if (!useNextHandler)
                    return;
            }

            if (command == ReportCommand.VerbReportWizard && Report != null)
                RunReportWizard();
            else if (command == ReportCommand.Exit)
                FindForm()?.Close();
        }

        /// <summary>
        /// No wizard window opens in this stub. After the customization service's hooks, the report
        /// takes every column of a typed data source, unlike DevExpress, whose wizard asks the user
        /// what to build.
        /// </summary>
        private void RunReportWizard()
        {
            Wizard wizard = new Wizard();
            m_services.TryGetValue(typeof(IWizardCustomizationService), out object service);
            IWizardCustomizationService customization = service as IWizardCustomizationService;
            customization?.CustomizeReportWizard(wizard);
            if (customization != null && customization.TryCreateReport(null, wizard.Model, Report.DataSource, null))
                return;

            Report.Fields.Clear();
            if (XtraReport.GetRows(Report.DataSource) is ITypedList typed)
                Report.Fields.AddRange(typed.GetItemProperties(null).Cast<PropertyDescriptor>().Select(p => p.Name));
            ReportState = ReportState.Changed;
            ShowFields();
        }

        private void ShowFields()
        {
            m_fields.Items.Clear();
            if (Report != null)
                m_fields.Items.AddRange(Report.Fields.ToArray());
        }

        private class Wizard : IWizardCustomization<XtraReportModel>
        {
            public XtraReportModel Model { get; } = new XtraReportModel();

            public Type StartPage { get; set; }
        }
    }
}
