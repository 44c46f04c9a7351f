/*
 * Add-in entry point and the app-frame commands. On load, PnPAppFrame refreshes the info-center
 * stay-connected menu, registers one center-of-gravity overrule, loads snapshot CoG ids for the
 * active drawing, and hooks document switching and application quit. Each document switch
 * refreshes the menu again. For drawings not in an ortho, pnid, iso or misc project part, it also
 * reloads the snapshot ids and hooks selection. At quit the overrule is removed and disposed. The
 * remaining classes are ICommand objects that open fixed web addresses, grouped in
 * PnPAppFrameCommands for the ribbon to bind.
 */
using System;
using Autodesk.Windows;
using Autodesk.Internal.InfoCenter;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.InfoCenter.Infrastructure;
using System.Windows.Input;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;

namespace MisaVia.PnP3dWorkspace
{
    public class PnPAppFrame : IExtensionApplication
    {
        /// <summary>
        /// Static and null until Initialize creates it; the quit handler disposes it and sets it
        /// back to null.
        /// </summary>
        private static Autodesk.ProcessPower.PnP3dCOGUI.CenterofGravityOverrule m_cogOverrule = null;
        #region IExtensionApplication Members
        public void Initialize()
        {
            // The menu refresh comes first and swallows its own failures, so it cannot stop the
            // overrule setup.
            UpdateStayConnectedMenu();

            // Create the CoG name overrule
            if (m_cogOverrule == null)
            {
                m_cogOverrule = new Autodesk.ProcessPower.PnP3dCOGUI.CenterofGravityOverrule();
                m_cogOverrule.SetCustomFilter();
                // Registered against the CenterOfGravity runtime class; the null check above keeps
                // a repeated Initialize from adding a second overrule.
                Overrule.AddOverrule(RXObject.GetClass(typeof(Autodesk.ProcessPower.PnP3dObjects.CenterOfGravity)), m_cogOverrule, false);
            }
            // Populate the snapshot CoG ids for the active DWG:
            Autodesk.ProcessPower.PnP3dCOGUI.Commands.SnapshotCoGIds =
                Autodesk.ProcessPower.PnP3dCOGUI.Utils.GetExistingSnapshotIds(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
            
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent += new DocumentCollectionEventHandler(DocumentManager_DocumentBecameCurrent);
          
            Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginQuit += new BeginQuitEventHandler(AcadApp_BeginQuit);
        }

        /// <summary>
        /// Update the content of stay connected menu. Need to refresh the whole menu because 
        /// CIP will overwrite the whole menu every time a DWG is loaded.
        /// </summary>
        private void UpdateStayConnectedMenu()
        {
            try
            {
                // When cloud features are disabled, the host menu is left as it is.
                if (PnPSecUtils.IsCloudFeatureDisabled())
                {
                    return;
                }
                InfoToolbar infoCenter = ComponentManager.InfoCenterToolBar;
                if (infoCenter != null)
                {
                    RibbonItemCollection menu = infoCenter.StayConnectedButtonItems;

                    if (menu != null)
                    {
                        // Replaces the host menu content with the items from the app-frame XAML;
                        // any exception in this block is swallowed.
                        menu.CopyFrom(PnPRibbonUI.PnPStayConnectedButtonItems);
                    }
                }
            }
            catch
            {
                // Do nothing
            }
        }

        void AcadApp_BeginQuit(object sender, BeginQuitEventArgs e)
        {
            // Remove the CoG name overrule
            if (Autodesk.AutoCAD.Runtime.Overrule.HasOverrule(m_cogOverrule, RXObject.GetClass(typeof(Autodesk.ProcessPower.PnP3dObjects.CenterOfGravity))))
            {
                // Removal runs only while the overrule is still registered; disposing it and
                // clearing the field lets a later Initialize create a fresh one.
                Autodesk.AutoCAD.Runtime.Overrule.RemoveOverrule(RXObject.GetClass(typeof(Autodesk.ProcessPower.PnP3dObjects.CenterOfGravity)), m_cogOverrule);
                m_cogOverrule.Dispose();
                m_cogOverrule = null;
            }

            // A new delegate over the same method removes the earlier subscription, because
            // delegates compare by target and method.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent -= new DocumentCollectionEventHandler(DocumentManager_DocumentBecameCurrent);

        }
        private void DocumentManager_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            // The menu is refreshed for every drawing, before the piping check can return early.
            UpdateStayConnectedMenu();
            //only update snapshot CoGs for piping DWGs:
            if (Utils.IsCurrentDrawingNotPiping()) return;

            Document doc = e.Document;
            // Any previous id list is cleared before it is replaced by the new drawing's snapshot
            // ids.
            if (null != doc)
            {
                if(Autodesk.ProcessPower.PnP3dCOGUI.Commands.SnapshotCoGIds != null)
                    Autodesk.ProcessPower.PnP3dCOGUI.Commands.SnapshotCoGIds.Clear();
                // Populate the Snapshot CoG ids for the current drawing
                Autodesk.ProcessPower.PnP3dCOGUI.Commands.SnapshotCoGIds =
                    Autodesk.ProcessPower.PnP3dCOGUI.Utils.GetExistingSnapshotIds(doc);

                Editor ed = doc.Editor;
                // A SelectionAdded handler is attached each time a drawing becomes current.
                if (ed != null)
                    ed.SelectionAdded += new SelectionAddedEventHandler(ed_SelectionAdded);
            }
        }

        void ed_SelectionAdded(object sender, SelectionAddedEventArgs e)
        {
            // This handler only ever sets the flag to true.
            Autodesk.ProcessPower.PnP3dCOGUI.Commands.IsSelectionAdded = true;
        }

        public void Terminate()
        {
            // Only BeginQuit is unhooked here; DocumentBecameCurrent is unhooked in the quit
            // handler.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginQuit -= new BeginQuitEventHandler(AcadApp_BeginQuit);
        }

        #endregion
    }

    /// <summary>
    /// Base ICommand for the info-center menu. CanExecute always returns true and Execute does
    /// nothing, so subclasses override only Execute.
    /// </summary>
    public class PnPAppFrameCommand : ICommand
    {
        //Plant url constants
        public const string url_Subscription = "http://www.vendor.example/account";
        public const string url_PlantOnFaceBook = "http://www.vendor.example/plnt3d-facebook";
        public const string url_ContentPacks = "http://www.vendor.example/plnt3d-content-packs";

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raises CanExecuteChanged with empty args when any handler is attached.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
        }
    }

    public class SubscriptionCmd : PnPAppFrameCommand
    {
        /// <summary>
        /// Each command opens its constant address through ProcessUtils.StartProcess and ignores
        /// the parameter.
        /// </summary>
        public override void Execute(object parameter)
        {
            //open the Subscription web site. 
            ProcessUtils.StartProcess(url_Subscription, true);
        }
    }

    public class OpenFaceBookOnPlant : PnPAppFrameCommand
    {
        public override void Execute(object parameter)
        {
            //open the Plant's facebook link
            ProcessUtils.StartProcess(url_PlantOnFaceBook, true);

        }
    }

    public class OpenPlantContentPacksCmd : PnPAppFrameCommand
    {
        public override void Execute(object parameter)
        {
            //open the plant's content packs url link
            ProcessUtils.StartProcess(url_ContentPacks, true);
        }
    }

    /// <summary>
    /// Creates one instance of each command in its constructor and returns the same instances on
    /// every read, so ribbon bindings through PnPRibbonUI.appFrameworkCmds reuse them.
    /// </summary>
    public class PnPAppFrameCommands
    {
        private SubscriptionCmd mSubscriptionCmd;
        private OpenFaceBookOnPlant mPlantFacebookCmd;
        private OpenPlantContentPacksCmd mPlantContentpacksCmd;

        //default constructor
        public PnPAppFrameCommands()
        {
            mSubscriptionCmd = new SubscriptionCmd();
            mPlantFacebookCmd = new OpenFaceBookOnPlant();
            mPlantContentpacksCmd = new OpenPlantContentPacksCmd();
        }

        public SubscriptionCmd SubscriptionCmd
        {
            get { return mSubscriptionCmd; }
        }
        public OpenFaceBookOnPlant PlantFacebookCmd
        {
            get { return mPlantFacebookCmd; }
        }
        public OpenPlantContentPacksCmd PlantContentpacksCmd
        {
            get { return mPlantContentpacksCmd; }
        }
    }
}
