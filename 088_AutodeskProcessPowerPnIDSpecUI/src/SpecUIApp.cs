namespace Autodesk.ProcessPower.PnIDSpecUI
{
    using System;

    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.ApplicationServices;

    using Autodesk.ProcessPower.ProjectManager;
    using Autodesk.ProcessPower.PlantInstance;
    using Autodesk.ProcessPower.PnP3dPartsRepository;

    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    public class SpecUIApp : IExtensionApplication
    {
        static SpecUIApp()
        {
            // These defaults are set before any instance member or handler can read them.
            LastSpecInDynamicToolPalette = string.Empty;
            IsProjectChanged = false;
            SpecCheckConfiguration.IsUpdateCheckInAction = false;
        }

        #region IExtensionApplication Members

        public void Initialize()
        {
            // Any exception is swallowed, so a failure part way leaves the earlier handlers
            // attached and the checker unset.
            try
            {
                // Trap the project drawing add / remove events so that we can run spec check after project has changed,
                // OR,
                // we can implement the singleton pattern.
                // For now, we choose the 1st one.

                // anddleSpecCheck_AddOrRemoveDrawingEvent must be the first event handler - hence the workflow must be the 1st response to the event.
                Project.AddOrRemoveDrawingEvent += new AddOrRemoveDrawingEventHandler(Project_AddOrRemoveDrawingEvent);

                Application.DocumentManager.DocumentBecameCurrent += new DocumentCollectionEventHandler(DocumentManager_DocumentBecameCurrent);
                Application.QuitWillStart += new EventHandler(AcadApp_QuitWillStart);
                PlantApplication.CurrentProjectOpenedEvent += new PlantApplication.CurrentProjectOpenedEventHandler(PlantApplication_CurrentProjectOpenedEvent);
                Application.Idle += new EventHandler(AcadApp_Idle);

                // It is required this instance be created at this stage so that item is ready to hold tooltip and icon info for the system tray while spec check is disabled
                PnPSpecUIHelper.PnIdSpecChecker = new PnIDSpecChecker();
            }
            catch (System.Exception)
            {
            }
        }

        private void AcadApp_QuitWillStart(object sender, EventArgs e)
        {
            try
            {
                // Terminate does not detach this handler, so it is removed here, and document
                // switches during shutdown no longer reach it.
                Application.DocumentManager.DocumentBecameCurrent -= new DocumentCollectionEventHandler(DocumentManager_DocumentBecameCurrent);
            }
            catch (System.Exception)
            {
            }
        }

        public void Terminate()
        {
            try
            {
                // The timer is ended before handlers are removed, so no tick runs while the add-in
                // is coming apart.
                EndCheckTimer();

                // Removing with a new delegate works because delegates with the same target and
                // method compare equal.
                Project.AddOrRemoveDrawingEvent -= new AddOrRemoveDrawingEventHandler(Project_AddOrRemoveDrawingEvent);

                Application.QuitWillStart -= new EventHandler(AcadApp_QuitWillStart);
                PlantApplication.CurrentProjectOpenedEvent -= new PlantApplication.CurrentProjectOpenedEventHandler(PlantApplication_CurrentProjectOpenedEvent);
                Application.Idle -= new EventHandler(AcadApp_Idle);
            }
            catch (System.Exception)
            {
            }
        }

        #endregion

        #region Event Handling

        private void DocumentManager_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            // A null document is ignored; a document that does not run the check loses its tray
            // item.
            if (e.Document == null)
            {
                return;
            }

            if (!PnPSpecUIHelper.DoesDocumentRunCheck(e.Document))
            {
                PnPSpecCheckTrayItem.RemoveCheckTrayItem(e.Document);
                return;
            }

            // The tray item is ensured before the timer starts and before the icon and tooltip are
            // refreshed.
            PnPSpecCheckTrayItem.EnsureGetCheckTrayItem(e.Document);

            this.InvokeCheckTimer();
            PnPSpecUIHelper.UpdateSpecCheckTrayIcon(false);
            PnPSpecUIHelper.UpdateSpecCheckTrayToolTip();
        }

        /// <summary>
        /// Only handle the situation when a a .dwg file needs to be added to the project.
        /// We DONOT need to handle remove a .dwa file, as the dot-dwg is closed before it can be removed from the project.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void Project_AddOrRemoveDrawingEvent(object sender, AddOrRemoveDrawingEventArgs eventArgs)
        {
            // Only additions to piping projects count, and only while there is an active document
            // to hold the tray item.
            if ( eventArgs.AddDwgFlag &&
                 eventArgs.ProjectType == "Piping" &&
                 Application.DocumentManager.MdiActiveDocument != null
                )
            {
                PnPSpecCheckTrayItem.EnsureGetCheckTrayItem(Application.DocumentManager.MdiActiveDocument);
                this.InvokeCheckTimer();
            }
        }

        /// <summary>
        /// Cache the updated project env setting time stamp in the tray item using current / last spec.
        /// </summary>
        private void PlantApplication_CurrentProjectOpenedEvent()
        {
            PnPSpecCheckTrayItem.LastUpdateTimeStamp = PnPSpecUIHelper.GetProjectEnvUpdateTimeStamp();

            // This is SpecUIApp.IsProjectChanged, not SpecCheckConfiguration.IsProjectChanged.
            IsProjectChanged = true;
        }

        private void AcadApp_Idle(object sender, EventArgs e)
        {
        }

        private void InvokeCheckTimer()
        {
            // The timer is started only while IsTimerStartUp is false, so repeated document
            // switches leave a running timer alone.
            if (!SpecCheckConfiguration.IsTimerStartUp)
            {
                PnPSpecUIHelper.OnNotifyTimeChanged();
            }
        }

        private void EndCheckTimer()
        {
            if (SpecCheckConfiguration.IsTimerStartUp)
            {
                PnPSpecUIHelper.KillCheckTimer();
            }
        }
        #endregion
        
        #region Member variables

        public static string LastSpecInDynamicToolPalette;
        public static bool IsProjectChanged;

        #endregion
    }
    
}
