using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    // Event args
    public class PnPProjectManagerEvent
    {
        protected Project m_project;
        public PnPProjectManagerEvent(Project prj)
        {
            m_project = prj;
        }
        public Project Prj
        {
            get { return m_project; }
            set { m_project = value; }
        }
    }

    public class PnPProjectManagerWillStartEvent : PnPProjectManagerEvent
    {
        public PnPProjectManagerWillStartEvent(Project prj)
            : base(prj)
        { }

    }

    // Application level event
    /// <summary>
    /// This class defines event subscription interface to listen to various Project Manager event raised by the PnPIDMgd
    /// </summary>
    public static class PnPProjectManagerListener
    {
        public static event ProjectSetupWillStartEventHandler projectSetupStarting;

        /// <summary>
        /// With handlers attached, the result is the one returned by the last handler in the
        /// invocation list. Without handlers, setup is disabled when the symbol and style cache
        /// file is read-only. Any exception, such as a missing file, also disables it.
        /// </summary>
        public static bool IsProjectSetupEnabled(Project project)
        {
            try
            {
                if (projectSetupStarting != null)
                    return projectSetupStarting.Invoke(new PnPProjectManagerWillStartEvent(project));
                else
                {
                    using (ProjectTimestampScope pts = new ProjectTimestampScope(project))
                    {
                        if ((System.IO.File.GetAttributes(project.SymbolAndStyleCacheFile) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                        {
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// This method can be invoked by a caller to register a delegate to ProjectSetupWillStart event.
        /// </summary>
        /// <param name="handler">The delegate to be registered to the event</param>
        public static void AddProjectSetupWillStartHandler(ProjectSetupWillStartEventHandler handler)
        {
            // Once any handler is added here, its result decides IsProjectSetupEnabled in place of
            // the read-only file check.
            projectSetupStarting += new ProjectSetupWillStartEventHandler(handler);
        }

        /// <summary>
        /// This method can be invoked by a caller to unregister a delegate previously added to ProjectSetupWillStart event.
        /// </summary>
        /// <param name="handler">The delegate previously registered to the event</param>
        public static void RemoveProjectSetupWillStartHandler(ProjectSetupWillStartEventHandler handler)
        {
            projectSetupStarting -= new ProjectSetupWillStartEventHandler(handler);
        }
    }
}
