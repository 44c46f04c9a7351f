/*
 * Drives the interactive command that edits or adds a nozzle on a Plant 3D equipment object. It
 * works through a modeless NozzleDialog, an in-drawing NozzleJig and a native Win32 popup menu.
 * Run and RunAddNozzle open a transaction and call RunEditNozzle, which wires event handlers and
 * shows the dialog. RunEditNozzle then hands control to Dispatch. Dispatch alternates between
 * ProcessModelessInterrupts, which drains events queued by the dialog and data-context handlers,
 * and a jig pass, until m_state becomes sClose or sCancel. The transaction commits only on sClose.
 * RunEditMenu is a separate quick-edit path that builds a context menu from the current nozzle's
 * catalog options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dEquipmentUI.Properties;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Windows;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    internal partial class NozzleEditCmd
    {
        /// <summary>
        /// Drives the Dispatch loop. sClose and sCancel end it, sAddNozzle lasts for one pass, and
        /// sEditNozzle runs the jig on each pass.
        /// </summary>
        protected enum State
        {
            /// <summary>
            /// The only state on which Run and RunAddNozzle commit their transaction; set by
            /// NEC_OKCMD and NEC_REMOVENOZZLE.
            /// </summary>
            sClose = 0,
            /// <summary>
            /// Set by NEC_KILLCMD or when a jig pass returns PromptStatus.Cancel; the transaction
            /// is aborted.
            /// </summary>
            sCancel,
            sEditNozzle,
            /// <summary>
            /// Set only by RunAddNozzle; it also makes the tag properties grid visible in
            /// RunEditNozzle.
            /// </summary>
            sAddNozzle,
        }

        /// <summary>
        /// Native Win32 menu flag values passed straight to AppendMenu and TrackPopupMenu, so they
        /// must match the user32 constants bit for bit.
        /// </summary>
        private enum MenuFlags : uint
        {
            MF_STRING = 0x0,
            MF_BYPOSITION = 0x400,
            MF_SEPARATOR = 0x800,
            MF_CHECKED = 0x8,
            MF_POPUP = 0x10,
            MF_GRAYED = 0x1,
            /// <summary>
            /// Makes TrackPopupMenu return the chosen item id (0 when dismissed) instead of posting
            /// a command message, which RunEditMenu relies on.
            /// </summary>
            TPM_RETURNCMD = 0x100,
        }

        /// <summary>
        /// Exists only while RunEditNozzle is running; it is set to null after the dialog closes.
        /// </summary>
        protected NozzleDialog m_dialog;
        /// <summary>
        /// Shared data context: it is bound to the dialog, read by the jig callbacks and mutated by
        /// every event handler below.
        /// </summary>
        protected EquipmentDataContext m_equipment;
        /// <summary>
        /// Created once in the constructor so that the later -= and += calls always refer to the
        /// same delegate and never leave duplicate subscriptions.
        /// </summary>
        protected PropertyChangedEventHandler m_nozzlePropertyChangedHandler;
        protected PropertyChangedEventHandler m_locationPropertyChangedHandler;
        /// <summary>
        /// Written by the constructor, RunAddNozzle, Dispatch, ProcessModelessInterrupts and
        /// JumpToNozzle; read by Run and RunAddNozzle to decide commit or abort.
        /// </summary>
        protected State m_state;
        /// <summary>
        /// Valid only inside RunEditNozzle's using block; Dispatch and the compass interrupts
        /// dereference it there.
        /// </summary>
        protected NozzleJig m_jig;

        /// <summary>
        /// Set by RunEditMenu when the user picks a size different from the current one; the
        /// pressure class and end type flags follow the same rule.
        /// </summary>
        bool b_ChangeSize = false;
        bool b_ChangePressureClass = false;
        bool b_ChangeEndType = false;
        /// <summary>
        /// Set when the full edit dialog command has been queued from the menu.
        /// </summary>
        bool b_RunEditNozzle = false;
        /// <summary>
        /// Set after the menu applied a different catalog part to the equipment.
        /// </summary>
        bool b_Update = false;

        /// <summary>
        /// The handle returned here must be released with DestroyMenu; submenus attached with
        /// MF_POPUP are destroyed together with their parent.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "CreatePopupMenu")]
        private static extern IntPtr CreatePopupMenu();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool AppendMenu(IntPtr hMenu, MenuFlags uFlags, uint uIDNewItem, string lpNewItem);

        /// <summary>
        /// The Rect is passed by reference only to satisfy the native signature; RunEditMenu passes
        /// an empty one.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "TrackPopupMenu")] 
        static extern int TrackPopupMenu(IntPtr hMenu, MenuFlags uFlags, int x, int y, int nReserved, IntPtr hWnd, ref System.Windows.Rect prcRect);

        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "DestroyMenu")]
        private static extern bool DestroyMenu(nint hMenu);

        //the methods

        #region Run Methods
        //changes for EquipmentNozzle
        public NozzleEditCmd(ObjectId id, int index, bool bForAdd = false)
        {
            // Looks up the equipment definition for the drawing object; when adding, a second
            // lookup is tried if the normal one finds nothing.
            EquipmentType equipType = UIWrapper.retrieveFromInstance(id);
            if (equipType == null && bForAdd)
            {
                equipType = UIWrapper.retrieveFromInstanceForAdd(id);
            }
            // The index selects which nozzle the context treats as current; for an add it is
            // replaced later by NozzleAdded.
            m_equipment = new EquipmentDataContext(id, equipType);
            m_equipment.CurrentPortIndex = index;
            m_nozzlePropertyChangedHandler = CurrentNozzle_PropertyChanged;
            m_locationPropertyChangedHandler = FocusedParameter_PropertyChanged;
            // Editing is the default, so a RunAddNozzle that adds nothing leaves the state at
            // sEditNozzle and its transaction aborts.
            m_state = State.sEditNozzle;
        }
        public void RunAddNozzle(Dictionary<string, string> nozzleProperties)
        {
            // Without an equipment definition there is nothing to attach a nozzle to, so no
            // transaction is started.
            if (m_equipment.EquipmentType == null)
            {
                return;
            }
            // All database work done while the dialog is open happens inside this transaction,
            // which is committed or aborted once editing ends.
            using (var transaction = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
           

            //add a new nozzle and start editting it
            if (m_equipment.EquipmentType.IsFabricatedEquipment() || m_equipment.EquipmentType.IsImportedEquipment())
            {
                // Must be set before RunEditNozzle so that the tag properties grid is shown and
                // Dispatch gets its one-pass sAddNozzle transition.
                m_state = State.sAddNozzle;
                m_equipment.ActiveTab = 1; //tag properties tab will be shown.
                // AddNozzle must finish before RunEditNozzle, because RunEditNozzle subscribes to
                // whatever CurrentNozzle is at that moment.
                AddNozzle(nozzleProperties);
                RunEditNozzle();
            }

                // Equipment that is neither fabricated nor imported skips the add, keeps
                // sEditNozzle and is aborted here.
                if (m_state == State.sClose)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.Abort();
                }
            }
        }
        /// <summary>
        /// The position for menu. Default value will be zero point for both x and y.
        /// </summary>
        public System.Drawing.Point MenuPosition { get; set; }

        /// <summary>
        /// Shows a native context menu for the current nozzle and applies the picked item. Ids are
        /// split into ranges: parts from 70000, sizes from 71000, pressure classes from 72000, end
        /// types from 73000, and the full dialog at 74000. For example, picking the third size
        /// returns 71002, which maps to sizes[2]. The method returns true only for a size, pressure
        /// class or end type pick, including a re-pick of the current value. It returns false for a
        /// part pick, the dialog item or dismissal.
        /// </summary>
        public bool RunEditMenu()
        {
            List<string> sizes = m_equipment.CurrentNozzle.PartSizes;
            List<string> pressureclasses = m_equipment.CurrentNozzle.PressureClasses;
            List<string> endTypes = m_equipment.CurrentNozzle.EndTypes;
            ////clean up empty values.
            for (int idx = pressureclasses.Count; idx > 0; idx--)
            {
                // Walking from the end keeps the indices of entries not yet visited stable while
                // RemoveAt shifts the list; this keeps the menu ids lined up with list positions.
                if (string.IsNullOrEmpty(pressureclasses[idx - 1]))
                {
                    pressureclasses.RemoveAt(idx - 1);
                }
            }
            for (int idx = endTypes.Count; idx > 0; idx--)
            {
                if (string.IsNullOrEmpty(endTypes[idx - 1]))
                {
                    endTypes.RemoveAt(idx - 1);
                }
            }
            string currentdescription = m_equipment.CurrentNozzle.LongDescription;
            string currentsize = m_equipment.CurrentNozzle.PartSize;
            string currentpressure = m_equipment.CurrentNozzle.PressureClass;
            string currenttype = m_equipment.CurrentNozzle.EndType;

            //supports-technology specific nozzle sizes
            // Create the popup menu. 
            IntPtr hPopupMenu = CreatePopupMenu();
            // Stays 0 when no part matches the current description; because real ids start at
            // 70000, 0 can never equal a picked part.
            uint idcurrent = 0;
            List<ResultRow> parts = m_equipment.CurrentNozzle.PartsCollection;

            // Each group gets a 1000-id block, so a list with 1000 or more entries would run into
            // the next block's range.
            uint id = 70000;
            foreach (ResultRow part in parts)
            {
                string partdescription = part.PartDescription;

                MenuFlags flags = MenuFlags.MF_STRING;
                // The current part is matched by description, ignoring case, and shown checked.
                if (string.Compare(partdescription, currentdescription, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    flags |= MenuFlags.MF_CHECKED;
                    idcurrent = id;
                }
                // Each part item is labeled with the current size followed by the part
                // description.
                AppendMenu(hPopupMenu, flags, id, currentsize + " - " + partdescription);
                id++;
            }

            AppendMenu(hPopupMenu, MenuFlags.MF_SEPARATOR, 0, null);

            //size submenu
            IntPtr hSubMenu = CreatePopupMenu();
            // The submenu handle is passed as the item id, as the Win32 API expects for MF_POPUP
            // items. An empty list still shows the submenu entry, but greyed out, with the current
            // value in its caption.
            AppendMenu(hPopupMenu, sizes.Count > 0 ? MenuFlags.MF_POPUP : MenuFlags.MF_POPUP | MenuFlags.MF_GRAYED, (uint)(IntPtr)hSubMenu, string.Format(Resources.IDS_NOZZLE_MENU_SIZES, currentsize));

            id = 71000;
            uint idcurrentsize = 0;
            foreach (string size in sizes)
            {
                MenuFlags flags = MenuFlags.MF_STRING;
                if (string.Compare(size, currentsize, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    flags |= MenuFlags.MF_CHECKED;
                    idcurrentsize = id;
                }
                AppendMenu(hSubMenu, flags, id, size);
                id++;
            }
            AppendMenu(hPopupMenu, MenuFlags.MF_SEPARATOR, 0, null);

            hSubMenu = CreatePopupMenu();
            //pressure class
            AppendMenu(hPopupMenu, pressureclasses.Count > 0 ? MenuFlags.MF_POPUP : MenuFlags.MF_POPUP | MenuFlags.MF_GRAYED, (uint)(IntPtr)hSubMenu, string.Format(Resources.IDS_NOZZLE_MENU_PRESSURE_CLASSES, currentpressure));

            id = 72000;
            uint idcurrentpressureclass = 0;
            foreach (string pclass in pressureclasses)
            {
                MenuFlags flags = MenuFlags.MF_STRING;
                if (string.Compare(pclass, currentpressure, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    flags |= MenuFlags.MF_CHECKED;
                    idcurrentpressureclass = id;
                }
                AppendMenu(hSubMenu, flags, id, pclass);
                id++;
            }
            AppendMenu(hPopupMenu, MenuFlags.MF_SEPARATOR, 0, null);

            hSubMenu = CreatePopupMenu();
            //end type
            AppendMenu(hPopupMenu, endTypes.Count > 0 ? MenuFlags.MF_POPUP : MenuFlags.MF_POPUP | MenuFlags.MF_GRAYED, (uint)(IntPtr)hSubMenu, string.Format(Resources.IDS_NOZZLE_MENU_END_TYPES, currenttype));

            id = 73000;
            uint idcurrentendtype = 0;
            foreach (string etype in endTypes)
            {
                MenuFlags flags = MenuFlags.MF_STRING;
                if (string.Compare(etype, currenttype, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    flags |= MenuFlags.MF_CHECKED;
                    idcurrentendtype = id;
                }
                AppendMenu(hSubMenu, flags, id, etype);
                id++;
            }

            AppendMenu(hPopupMenu, MenuFlags.MF_SEPARATOR, 0, null);
            // Fixed id that falls outside every list range, so it can be tested with a simple
            // equality check.
            AppendMenu(hPopupMenu, MenuFlags.MF_STRING, 74000, Resources.IDS_NOZZLE_MENU_DIALOG);
            // Display it.
            System.Windows.Rect rect = new System.Windows.Rect();
            // Blocks until the user picks or dismisses the menu, and is anchored at MenuPosition
            // in screen coordinates owned by the AutoCAD main window.
            int cmd = TrackPopupMenu(hPopupMenu, MenuFlags.TPM_RETURNCMD, MenuPosition.X, MenuPosition.Y, 0, Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, ref rect);
            // Releases the menu and its three submenus as soon as the selection is known.
            DestroyMenu(hPopupMenu);

            // The id minus 70000 gives the position in parts, since items were appended in list
            // order.
            if (cmd >= 70000 && cmd < 71000)
            {
                if (cmd != idcurrent)
                {
                    // applyChanges writes to the drawing from outside a command, so the active
                    // document is locked for the duration of the change.
                    using (Autodesk.AutoCAD.ApplicationServices.DocumentLock doclock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        // Setting Part before applyChanges pushes the new catalog row into the
                        // equipment definition that is then written back.
                        m_equipment.CurrentNozzle.Part = parts[cmd - 70000];
                        UIWrapper.applyChanges(m_equipment.EquipmentObjectId, m_equipment.EquipmentType, false);
                        b_Update = true;
                    }
                }
                // The cleaner is disposed as the method returns, whether or not a different part
                // was chosen.
                using (var t = new UIWrapperCleaner())
                {
                    return false;
                }
            }

            // The new value is only stored on the data context; the caller, seeing true, decides
            // how to apply it.
            if (cmd >= 71000 && cmd < 72000)
            {
                if (cmd != (int)idcurrentsize)
                {
                    m_equipment.CurrentNozzle.PartSize = sizes[cmd - 71000];
                    b_ChangeSize = true;
                }
                return true;
            }

            if (cmd >= 72000 && cmd < 73000)
            {
                if (cmd != (int)idcurrentpressureclass)
                {
                    m_equipment.CurrentNozzle.PressureClass = pressureclasses[cmd - 72000];
                    b_ChangePressureClass = true;
                }
                return true;
            }

            if (cmd >= 73000 && cmd < 74000)
            {
                if (cmd != (int)idcurrentendtype)
                {
                    m_equipment.CurrentNozzle.EndType = endTypes[cmd - 73000];
                    b_ChangeEndType = true;
                }
                return true;
            }
            
            // Passes the equipment and port index through UIWrapper's static fields, because the
            // queued command runs later in a separate command context.
            if (cmd == 74000)
            {
                UIWrapper.IsEquipmentCommandActive = false;
                UIWrapper.CurrentEquipmentId = m_equipment.EquipmentObjectId;
                UIWrapper.m_currentPortIndex = m_equipment.CurrentPortIndex;

                // The leading control character cancels any active command first; the underscore
                // and dot prefix call the global, built-in command name.
                string strCmd = "\u0003_.PlantNozzleEdit" + "\n";
                // SendStringToExecute only queues the text, so the edit command starts after this
                // method returns.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(strCmd, false, false, false);
                b_RunEditNozzle = true;
                return false;
            }
            // Reached on dismissal (cmd 0) or any id outside the known ranges; the cleaner still
            // runs.
            using (var t = new UIWrapperCleaner())
            {
                return false;
            }
        }
        /// <summary>
        /// Entry point for editing an existing nozzle; it wraps the whole interactive session in
        /// one transaction.
        /// </summary>
        public void Run()
        {
            //start a transaction to housekeeping db resident equipment if it is in DB
            using (var transaction = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                //edit a nozzle
                RunEditNozzle();

                // Only an OK or a nozzle removal ends in sClose; cancel, Escape in the jig, or an
                // early exit keeps another state and aborts.
                if (m_state == State.sClose)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.Abort();
                }
            }
        }

        /// <summary>
        /// Sets up the interactive session, blocks in Dispatch until it ends, then tears everything
        /// down. Handlers on the equipment context are attached first so index changes raised
        /// during the session are seen. The dialog, jig and highlighter live only for this call.
        /// </summary>
        protected void RunEditNozzle()
        {
            //listen to the data context object property changed
            PropertyChangedEventHandler eqhandler = Equipment_PropertyChanged;
            EventHandler indexchanging = Equipment_NozzleIndexChanging;
            m_equipment.PropertyChanged += eqhandler;
            m_equipment.NozzleIndexChanging += indexchanging;
            
            // With no current nozzle there is nothing to edit, so no dialog is shown and the state
            // is left unchanged.
            if (m_equipment.CurrentNozzle == null)
            {
                return;
            }

            m_equipment.CurrentNozzle.PropertyChanged += m_nozzlePropertyChangedHandler; //listen possible nozzle changed event
            if (m_equipment.CurrentNozzle.FocusedParameter != null)
            {
                m_equipment.CurrentNozzle.FocusedParameter.PropertyChanged += m_locationPropertyChangedHandler; //we need to handle the location setting through dialog, instead of AutoCAD command prompt
            }

            // A fresh dialog is built on each call and bound to the shared equipment context, so
            // its controls edit the same objects the jig and handlers use.
            m_dialog = new NozzleDialog();
            m_dialog.DataContext = m_equipment;
            m_dialog.m_btnCloseAssignTag.Click += CloseAssignTag_Click;
            // Registers the dialog with the modeless manager so its button actions arrive as
            // queued interrupts instead of running directly.
            ModelessDialogManager.Associate(m_dialog, null);
            UIWrapper.clearPickFirstSet();

            // UpdateParameter is the callback the jig uses to push dragged values back into the
            // data context; the jig is disposed when Dispatch returns.
            using (m_jig = new NozzleJig(m_equipment.EquipmentObjectId, m_equipment.EquipmentType, UpdateParameter))
            {
                KeyboardFocusChangedEventHandler hookhandler = Window_GotKeyboardFocus;
                KeyboardFocusChangedEventHandler unhookhandler = Window_LostKeyboardFocus;
                m_dialog.GotKeyboardFocus += hookhandler;
                m_dialog.LostKeyboardFocus += unhookhandler;
                // Tag properties are only editable while adding a nozzle.
                m_dialog.m_TagPropertiesGrid.Visibility = m_state == State.sAddNozzle ? Visibility.Visible : Visibility.Collapsed;
                // Location parameters apply only to fabricated equipment.
                m_dialog.m_LocationGrid.Visibility = m_equipment.EquipmentType.IsFabricatedEquipment() ? Visibility.Visible : Visibility.Collapsed;

                //jig it
                Point3d curloc;
                Vector3d dir;
                // Seeds the tracking location with the nozzle's current position and direction
                // before the dialog appears, so the first jig pass starts at the nozzle.
                UIWrapper.getNozzleLocation(m_equipment.EquipmentObjectId, m_equipment.CurrentPortIndex, out curloc, out dir);
                ModelessDialogManager.SetNewTrackingLocation(null, curloc, dir, true);
                
                //processing control is here.
                using (Highlighter hlr = new Highlighter())
                {
                    // The dialog is modeless, so Show returns at once and Dispatch keeps the
                    // command running until a final state is reached.
                    m_dialog.Show();
                    Dispatch();
                }
                m_dialog.GotKeyboardFocus -= hookhandler;
                m_dialog.LostKeyboardFocus -= unhookhandler;
            }
            // Closing happens after the jig is disposed; clearing the fields marks the session as
            // over for later calls.
            m_dialog.Close();
            m_dialog = null;
            m_jig = null;

            // Detaching here stops changes made after the session from queuing interrupts nobody
            // will read.
            m_equipment.PropertyChanged -= eqhandler;
            m_equipment.NozzleIndexChanging -= indexchanging;
        }
        /// <summary>
        /// Main loop of the session. Each pass rereads CurrentNozzle, because the dialog may switch
        /// nozzles, then drains queued interrupts and acts on the resulting state. The loop ends on
        /// sClose or sCancel, or when no nozzle is current.
        /// </summary>
        public void Dispatch()
        {
            bool bStay = true;
            PromptStatus ps = PromptStatus.OK;
            while (bStay)
            {
                NozzleDataContext nozzle = m_equipment.CurrentNozzle;
                if (nozzle == null)
                {
                    break;
                }
                // A Cancel from the previous jig pass turns into sCancel here;
                // ProcessModelessInterrupts then leaves the queue alone and the switch ends the
                // loop.
                if (ps == PromptStatus.Cancel)
                {
                    m_state = State.sCancel;
                }

                //This routine will process all the possible interrupts sent out from either Modeless dialog or Jig. 
                ProcessModelessInterrupts();
                switch (m_state)
                {
                    case State.sCancel:
                    case State.sClose:
                        bStay = false;
                        break;
                    // Adding takes one pass with no jig so that queued add-time interrupts are
                    // handled first; the next pass starts jigging.
                    case State.sAddNozzle:
                        m_state = State.sEditNozzle;
                        break;
                    case State.sEditNozzle:
                        var key = string.Empty;
                        if (nozzle.FocusedParameter != null)
                        {
                            key = nozzle.FocusedParameter.Name;
                        }
                        // The focused parameter's name tells the jig which value to drag; an empty
                        // key is used when no parameter has focus.
                        ps = m_jig.Jig(m_equipment.CurrentPortIndex, key);
                        break;
                }
            }
        }
        /// <summary>
        /// Drains the modeless event queue in order until it is empty or a handled event sets
        /// sClose or sCancel; events still queued at that point are left unread.
        /// </summary>
        public void ProcessModelessInterrupts()
        {
            ModelessEventBase ev = ModelessDialogManager.GetNextEvent(null);
            while (ev != null && m_state != State.sCancel && m_state != State.sClose)
            {
                switch ((NozzleEditCodes)ev.Reason)
                {
                    case NozzleEditCodes.NEC_KILLCMD:
                        m_state = State.sCancel;
                        break;
                    case NozzleEditCodes.NEC_OKCMD:
                        m_state = State.sClose;
                        break;
                    // The dialog is hidden while the user picks a line in the drawing and shown
                    // again afterwards, whatever the pick result.
                    case NozzleEditCodes.NEC_SELECTLINEFOR_LOCATION:
                        UIWrapper.m_selectedNozzle = m_equipment.CurrentNozzle.NozzleInfo;
                        m_dialog.Hide();
                        UIWrapper.selectLine(m_equipment.EquipmentType);
                        // Raising IsSet refreshes bindings that depend on it, since selectLine
                        // updates the parameter outside the data context's setters.
                        m_equipment.CurrentNozzle.LineParameter.NotifyPropertyChanged("IsSet");
                        if (m_equipment.CurrentNozzle.LineParameter.IsSet)
                        {
                            UpdateNozzleLocation();
                        }
                        m_dialog.Show();
                        break;
                    // The nozzle location is recomputed only when markNozzle reports that no
                    // nozzle was marked.
                    case NozzleEditCodes.NEC_SELECTSLOPEDLINEFOR_LOCATION:
                        UIWrapper.m_selectedNozzle = m_equipment.CurrentNozzle.NozzleInfo;
                        m_dialog.Hide();
                        bool bOneMarked = false;
                        UIWrapper.markNozzle(m_equipment.EquipmentType, ref bOneMarked);
                        if (!bOneMarked)
                        {
                            UpdateNozzleLocation();
                        }
                        m_dialog.Show();
                        break;
                    // Removal is treated as a completed edit, so the state becomes sClose and the
                    // transaction commits.
                    case NozzleEditCodes.NEC_REMOVENOZZLE:
                        UIWrapper.m_selectedNozzle = m_equipment.CurrentNozzle.NozzleInfo;
                        UIWrapper.RemoveNozzle();
                        m_state = State.sClose;
                        break;
                    case NozzleEditCodes.NEC_UPDATE_POSITION:
                        UpdateNozzleLocation();
                        break;
                    case NozzleEditCodes.NEC_ASSIGNTAG:
                        m_equipment.CurrentNozzle.buildTag();
                        break;
                    // Writes the new part to the equipment, then moves the jig to the nozzle's new
                    // position.
                    case NozzleEditCodes.NEC_UPDATE_PARTS:
                        UIWrapper.applyChanges(m_equipment.EquipmentObjectId, m_equipment.EquipmentType);
                        JumpToNozzle();
                        break;
                    case NozzleEditCodes.NEC_UPDATEATTRIBUTECOMPLETE:
                        JumpToNozzle();
                        break;
                    // Sent by the dialog's keyboard focus handlers so the compass is hidden while
                    // the user types in the dialog.
                    case NozzleEditCodes.NEC_HIDECOMPASS:
                        m_jig.HideCompass();
                        break;
                    case NozzleEditCodes.NEC_SHOWCOMPASS:
                        m_jig.ShowCompass();
                        break;
                    default:
                        break;
                }
                ev = ModelessDialogManager.GetNextEvent(null);
            }
        }
        /// <summary>
        /// Callback from the jig. A "LOC" value selects the location mode. Any other name is
        /// matched against the location parameters and its Value is set as text, e.g. R = 6.5
        /// becomes "6.5". That change then raises FocusedParameter_PropertyChanged, which queues a
        /// position update.
        /// </summary>
        public void UpdateParameter(string name, double value)
        {
            if (name == "LOC")
            {
                m_equipment.CurrentNozzle.Location = (int)value;
                // Location 3 needs a line picked in the drawing before a position exists, so it
                // queues a line selection instead of a position update.
                if (value == 3)
                {
                    ModelessDialogManager.SendModelessInterrupt((int)NozzleEditCodes.NEC_SELECTLINEFOR_LOCATION);
                }
                else
                {
                    ModelessDialogManager.SendModelessInterrupt((int)NozzleEditCodes.NEC_UPDATE_POSITION);
                }
            }
            else
            {
                // Only the first parameter whose name matches is updated; an unknown name changes
                // nothing.
                foreach (FormattedParameterInfo fp in m_equipment.CurrentNozzle.LocationParameters)
                {
                    if (fp.Name == name)
                    {
                        //We need to unhook the event handler in the data context.
                        fp.PropertyChanged -= m_locationPropertyChangedHandler;
                        //hook the event handler first.
                        fp.PropertyChanged += m_locationPropertyChangedHandler;
                        // Removing and re-adding the handler first guarantees exactly one
                        // subscription, so this assignment queues one update.
                        fp.Value = value.ToString();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// An invalid location is not written, which keeps half-entered values out of the
        /// equipment.
        /// </summary>
        public void UpdateNozzleLocation()
        {
            if (m_equipment.CurrentNozzle.LocationValid)
            {
                UIWrapper.applyChanges(m_equipment.EquipmentObjectId, m_equipment.EquipmentType);
                JumpToNozzle();
            }
        }
        /// <summary>
        /// Reads the nozzle's stored position and direction and moves the jig tracking there, so
        /// the jig follows changes made from the dialog or the menu.
        /// </summary>
        public void JumpToNozzle()
        {
            Point3d curloc;
            Vector3d dir;
            UIWrapper.getNozzleLocation(m_equipment.EquipmentObjectId, m_equipment.CurrentPortIndex, out curloc, out dir);
            ModelessDialogManager.SetNewTrackingLocation(null, curloc, dir);
            
            // Any pending state such as sAddNozzle is turned back into editing so the next
            // Dispatch pass runs the jig.
            if (m_state != State.sEditNozzle)
            {
                m_state = State.sEditNozzle;
            }
        }
        #endregion
        #region MODELESS DIALOG EVENT HANDLER
        /// <summary>
        /// Keyboard focus on the dialog hides the jig compass, and losing focus shows it again;
        /// both act through queued interrupts.
        /// </summary>
        void Window_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            ModelessDialogManager.SendModelessInterrupt((int)NozzleEditCodes.NEC_HIDECOMPASS, false);
        }
        void Window_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            ModelessDialogManager.SendModelessInterrupt((int)NozzleEditCodes.NEC_SHOWCOMPASS, false);
        }
        /// <summary>
        /// Tag building is queued so it runs on the Dispatch loop rather than inside the button
        /// click.
        /// </summary>
        void CloseAssignTag_Click(object sender, RoutedEventArgs e)
        {
            ModelessDialogManager.SendModelessInterrupt((int)NozzleEditCodes.NEC_ASSIGNTAG);
        }
        void Equipment_NozzleIndexChanging(object sender, EventArgs e)
        {
            //We need to delete the highlighted overrule before the type index be changed.
            //Otherwise, it will not be able to delete the overrule in the future.
            //We don't need to set it the visibility back in the overrule, since the jig will jump to the new nozzle to show it
            Highlighter.SetState(false);
        }
        /// <summary>
        /// Reacts to the dialog switching to another nozzle. Highlighting is re-enabled after
        /// NozzleIndexChanging turned it off, the nozzle handler is moved to the new CurrentNozzle,
        /// and a jump to its position is queued.
        /// </summary>
        void Equipment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentNozzleIndex")
            {
                Highlighter.SetState(true);

                //We need to unhook the event handler first since we will not 
                //destroy the old object in the following hookup
                m_equipment.CurrentNozzle.PropertyChanged -= m_nozzlePropertyChangedHandler;
                //hook the event handler first.
                m_equipment.CurrentNozzle.PropertyChanged += m_nozzlePropertyChangedHandler;
                // Handled in ProcessModelessInterrupts as a JumpToNozzle.
                ModelessDialogManager.SendModelessInterrupt((int)NozzleEditCodes.NEC_UPDATEATTRIBUTECOMPLETE);
            }
        }
        /// <summary>
        /// Turns nozzle edits from the dialog into queued interrupts so the drawing is updated on
        /// the Dispatch loop.
        /// </summary>
        void CurrentNozzle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NozzleDataContext nozzle = sender as NozzleDataContext;
            switch (e.PropertyName)
            {
                // A null part, seen while the selection is being cleared, is ignored so
                // applyChanges never runs without a part.
                case "Part":
                    //update the parameter jig emulator
                    if (nozzle.Part != null)
                    {
                        ModelessDialogManager.SendModelessInterrupt((int)NozzleEditCodes.NEC_UPDATE_PARTS);
                    }
                    break;
                // Location 3 is skipped here because it has no position until a line is set;
                // FocusedParameter_PropertyChanged covers that case.
                case "Location":
                    //update the jig jump
                    if (nozzle.Location != 3)
                    {
                        ModelessDialogManager.SendModelessInterrupt((int)NozzleEditCodes.NEC_UPDATE_POSITION);
                    }
                    break;
                // The -= on the new parameter is a no-op if it was not attached, so it only
                // prevents a second subscription.
                case "FocusedParameter":
                    //listen the value change of the parameter
                    //We need to unhook the event handler first to unhook the former focusedParameter.
                    nozzle.FocusedParameter.PropertyChanged -= m_locationPropertyChangedHandler;
                    //hook the event handler first.
                    nozzle.FocusedParameter.PropertyChanged += m_locationPropertyChangedHandler;
                    break;
            }
        }
        /// <summary>
        /// Queues a position update for any parameter value change. When the location is 3, the
        /// update is queued only once the line parameter exists and is set.
        /// </summary>
        void FocusedParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                NozzleDataContext nozzle = m_equipment.CurrentNozzle;
                if (nozzle.Location == 3)
                {
                    if (nozzle.LineParameter != null && nozzle.LineParameter.IsSet)
                    {
                        ModelessDialogManager.SendModelessInterrupt((int)NozzleEditCodes.NEC_UPDATE_POSITION);
                    }
                }
                else
                {
                    ModelessDialogManager.SendModelessInterrupt((int)NozzleEditCodes.NEC_UPDATE_POSITION);
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates a nozzle with catalog defaults, applies the caller's property overrides, adds it
        /// to the equipment, writes the equipment back and tags the nozzle. Finally it makes the
        /// new nozzle current on the data context. For imported equipment it returns early, without
        /// adding anything, when markNozzle marks a nozzle.
        /// </summary>
        public void AddNozzle(Dictionary<string, string> nozzleProperties)
        {
            EquipmentType equipType = m_equipment.EquipmentType;
            bool bFabEquipment = equipType.IsFabricatedEquipment();
            bool bImportedEquipment = equipType.IsImportedEquipment();
            // The new index also forms the default name, e.g. index 5 gives the resource name
            // followed by " 5", and later the nozzle's object id.
            int idx = UIWrapper.m_EquipmentHelper.NewNozzleIndex(equipType);
            string name = Resources.IDS_NZL_NEWNAME + " " + idx.ToString();

            DataLinksManager dataLinksMngr = UIWrapper.GetDataLinksManager();

            NozzleInfo newnozzle = null;
            ParameterInfo param = null;
            //all the parameters are initialized based on the the nozzle definition of the equipment.
            newnozzle = UIWrapper.m_EquipmentHelper.NewNozzle(equipType, idx, name);
            // Fabricated equipment gets location mode 2, which decides which location parameter is
            // seeded below.
            if (bFabEquipment)
            {
                UIWrapper.m_EquipmentHelper.SetNozzleLocation(equipType, newnozzle, 2);
            }

            //don't use output variable, since we put spec size into it by default, otherwise, it can't find any parts. 
            string nozzlepartindex = string.Empty;

            // Catalog search defaults depend on project units: imperial uses ND 4, class 300,
            // facing RF; any other unit uses ND 100, class 10, facing C; end type FL for both.
            NominalDiameter defaultnd = new NominalDiameter();
            Units units = (Units)AcPp3dObjectsUtils.ProjectUnits.CurrentNDUnit;
            defaultnd.EUnits = units;
            string pclass;
            string facing;
            string endtype = "FL";
            if (units == Units.Imperial)
            {
                defaultnd.Value = 4;
                pclass = "300";
                facing = "RF";
            }
            else
            {
                defaultnd.Value = 100;
                pclass = "10";
                facing = "C";
            }
            // Overrides from the caller replace the search defaults only when present and
            // non-empty.
            if (nozzleProperties != null && nozzleProperties.Count > 0)
                {
                    if (nozzleProperties.ContainsKey("NominalDiameter") && nozzleProperties.ContainsKey("NominalUnit"))
                    {
                        string nd = nozzleProperties["NominalDiameter"];
                        string unit = nozzleProperties["NominalUnit"];
                        double test;

                        // The diameter is overridden only when both keys exist and the value
                        // parses as a positive number, e.g. "6" with "in" gives 6 in; "0" or "abc"
                        // keeps the default.
                        if (!string.IsNullOrEmpty(nd) && !string.IsNullOrEmpty(unit) && double.TryParse(nd, out test) && test > 0)
                        {
                            defaultnd.Value = test;
                            defaultnd.Units = unit;
                        }
                    }
                    if (nozzleProperties.ContainsKey("PressureClass"))
                    {
                        string pc = nozzleProperties["PressureClass"];
                        if (!string.IsNullOrEmpty(pc))
                        {
                            pclass = pc;
                        }
                    }
                    if (nozzleProperties.ContainsKey("Facing"))
                    {
                        string f = nozzleProperties["Facing"];
                        if (!string.IsNullOrEmpty(f))
                        {
                            facing = f;
                        }
                    }
                    if (nozzleProperties.ContainsKey("EndType"))
                    {
                        string et = nozzleProperties["EndType"];
                        if (!string.IsNullOrEmpty(et))
                        {
                            endtype = et;
                        }
                    }
                }
            // The first catalog row matching size, end type, class and facing supplies the size
            // record id.
            var parts = NozzleInfo.SelectFromNozzleCatalog(UIWrapper.GetRepository(), "StraightNozzle", (ValueType)defaultnd, 
                endtype, pclass, facing);
            if (parts.Length != 0)
            {
                nozzlepartindex = ((PnPAbstractRow)parts[0])["SizeRecordId"].ToString();
            }
            else
            {
                //let us find one from db, pipe specific first
                List<PnPSortItem> sortitems = new List<PnPSortItem>(1);
                // Fallback when nothing matches: the smallest straight nozzle in the repository,
                // sorted ascending by size. If none exists, the index stays empty.
                sortitems.Add(new PnPSortItem("Size", System.ComponentModel.ListSortDirection.Ascending));
                Part part = UIWrapper.GetRepository().SelectParts("Nozzle", "PartSubType='StraightNozzle'", sortitems).NextPart();
                if (part != null)
                {
                    nozzlepartindex = part["SizeRecordId"].ToString();
                }
            }
            // The part is set before the parameter values below, so that its calculations cannot
            // overwrite them.
            UIWrapper.m_EquipmentHelper.SetNozzlePart(equipType, newnozzle, nozzlepartindex);
            // FormattedParameterInfo wraps the raw parameter so values can be given as formatted
            // text like "1'".
            param = newnozzle.Parameters["L"];
            if (param != null)
            {
                FormattedParameterInfo lengthparam = new FormattedParameterInfo(param);
                lengthparam.Value = "1'";
            }
            //set the value after all the calculation has been run against the nozzle
            //otherwise, it might be overwritten.
            UIWrapper.m_selectedNozzle = newnozzle;

            //We can set the values here, then 
            //we need to build the overrule
            if (bFabEquipment)
            {
                // Seeds the distance parameter that goes with the location mode: R for radial and
                // tangential, H for center from top.
                NozzleLocation nloc = (NozzleLocation)newnozzle.LocationIndex;
                switch (nloc)
                {
                    case NozzleLocation.Radial: //from center
                    case NozzleLocation.Tangential:
                        param = newnozzle.Parameters["R"];
                        if (param != null)
                        {
                            FormattedParameterInfo radialparam = new FormattedParameterInfo(param);
                            radialparam.Value = "6\"";
                        }
                        break;
                    case NozzleLocation.CenterFromTop: // from top
                        param = newnozzle.Parameters["H"];
                        if (param != null)
                        {
                            FormattedParameterInfo fparam = new FormattedParameterInfo(param);
                            fparam.Value = "1'";
                        }
                        break;
                }
            }
            else if (bImportedEquipment)
            {
                // If markNozzle marks a nozzle, the method stops here, before the nozzle is added
                // to the equipment or tagged.
                bool bMarkOne = false;
                UIWrapper.markNozzle(equipType, ref bMarkOne);
                if (bMarkOne)
                {
                    return;
                }
            }

            //set the nozzle properties
            if (nozzleProperties != null && nozzleProperties.Count > 0)
            {
                // Remembers, ignoring case, which caller keys matched an existing port property,
                // so the second loop only appends the rest.
                Dictionary<string, bool> hookedDict = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);

                foreach (var property in newnozzle.PortProperties)
                {
                    if (nozzleProperties.ContainsKey(property.Name))
                    {
                        hookedDict[property.Name] = true;
                        // The five catalog keys were already used for the part search, so they are
                        // recorded as matched but not copied as values.
                        if (string.Compare(property.Name, "NominalDiameter", StringComparison.OrdinalIgnoreCase) != 0
                           && string.Compare(property.Name, "NominalUnit", StringComparison.OrdinalIgnoreCase) != 0
                           && string.Compare(property.Name, "PressureClass", StringComparison.OrdinalIgnoreCase) != 0
                           && string.Compare(property.Name, "Facing", StringComparison.OrdinalIgnoreCase) != 0 
                           && string.Compare(property.Name, "EndType", StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            property.Value = nozzleProperties[property.Name];
                        }
                    }
                }
                //from this part, the new mapping is hooked up only.
                foreach (var item in nozzleProperties)
                {
                    // Unmatched keys become new port properties, so caller data with no existing
                    // field is kept on the nozzle.
                    if (!hookedDict.ContainsKey(item.Key))
                    {
                        PropertyInfo pi = new PropertyInfo();
                        pi.Name = item.Key;
                        pi.Value = item.Value;
                        newnozzle.PortProperties.Add(pi);
                    }
                }
            }
            // Added before applyChanges, so the written equipment includes the new nozzle.
            equipType.Nozzles.Add(newnozzle);

            UIWrapper.applyChanges(m_equipment.EquipmentObjectId, equipType);
            // The data-link id is built from the equipment object and the nozzle index, which ties
            // the tag to this nozzle.
            PpObjectId objectid = dataLinksMngr.MakeAcPpObjectId(m_equipment.EquipmentObjectId, idx);
            newnozzle.MakeNozzleTag(dataLinksMngr, objectid, true);

            // The new nozzle is last in the list, so Count - 1 makes it the current nozzle for the
            // edit session that follows.
            m_equipment.NozzleAdded(equipType.Nozzles.Count - 1);
        }
    }
}
