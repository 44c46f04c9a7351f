// Stands in for DevExpress.XtraReports.UserDesigner.XRDesignDockManager (DevExpress is not
// served): the side panels of the designer window, one per panel type; Load is raised when the
// window loads.
using System;
using System.Collections.Generic;

namespace DevExpress.XtraReports.UserDesigner
{
    public class XRDesignDockManager
    {
        private readonly Dictionary<DesignDockPanelType, DesignDockPanel> m_panels = new Dictionary<DesignDockPanelType, DesignDockPanel>();

        public event EventHandler Load;

        public DesignDockPanel this[DesignDockPanelType type]
        {
            get
            {
                if (!m_panels.TryGetValue(type, out DesignDockPanel panel))
                    m_panels[type] = panel = new DesignDockPanel { Name = type.ToString() };
                return panel;
            }
        }

        internal void OnLoad()
        {
            Load?.Invoke(this, EventArgs.Empty);
        }
    }
}
