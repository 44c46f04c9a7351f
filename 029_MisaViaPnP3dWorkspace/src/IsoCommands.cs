/*
 * Ribbon commands and ribbon state for isometric drawing editing. The six command classes each
 * cancel any running command and queue a PLANTISOADDINFO or PLANTISOADDREFDIM command once the
 * shared IsoCommand check passes. IsoAreaData follows three system variables: ISOAREAVISIBILITY
 * toggles area display, ISOTBEDITOR starts and ends an editing session, and BLOCKEDITOR, together
 * with draw-area notifications, drives IsEnabled. During a session it hooks the document's
 * database and editor events and the application Idle event. Pending-change flags and static
 * object ids are consumed on idle, where most updates run with the ObjectModified handler detached
 * and then reattached.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Runtime;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using System.Windows;
using System.Windows.Controls;
using MisaVia.PnP3dWorkspace.Properties;
using PnPCommonUI;
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// Ribbon command that queues the add-info command with the _A option; the other command
    /// classes below follow the same guard-then-queue pattern and differ only in the string sent.
    /// </summary>
    public class FlowArrowCmd : IsoCommand
    {
        public override void Execute(object parameter)
        {
            // Without an active drawing there is nothing to send the command to, so the call does
            // nothing.
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;
            Editor ed = doc.Editor;

            if (ed == null)
            {
                return;
            }
            // The base-class check decides whether iso info commands may run now; when it fails,
            // nothing is queued.
            if (!CanIsoInfoCmdsBeExectued(ed))
            {
                return;
            }
            // The two leading \x03 characters cancel any command in progress before the new one
            // starts, and the trailing newline submits it. The document is activated and the
            // command is not echoed at the command line.
            doc.SendStringToExecute("\x03\x03_.PLANTISOADDINFO _A\n", true, false, false);
        }
    }
    /// <summary>
    /// Queues the add-info command with the _I option after the same null and permission checks.
    /// </summary>
    public class InsulationSymbolCmd : IsoCommand
    {
        public override void Execute(object parameter)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;
            Editor ed = doc.Editor;

            if (ed == null)
            {
                return;
            }
            if (!CanIsoInfoCmdsBeExectued(ed))
            {
                return;
            }
            doc.SendStringToExecute("\x03\x03_.PLANTISOADDINFO _I\n", true, false, false);
        }
    }
    /// <summary>
    /// Queues the add-info command with the _L option.
    /// </summary>
    public class LocationPointCmd : IsoCommand
    {
        public override void Execute(object parameter)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;
            Editor ed = doc.Editor;

            if (ed == null)
            {
                return;
            }
            if (!CanIsoInfoCmdsBeExectued(ed))
            {
                return;
            }
            doc.SendStringToExecute("\x03\x03_.PLANTISOADDINFO _L\n", true, false, false);
        }
    }
    /// <summary>
    /// Queues the add-info command with the _S option.
    /// </summary>
    public class StartpointCmd : IsoCommand
    {
        public override void Execute(object parameter)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;
            Editor ed = doc.Editor;

            if (ed == null)
            {
                return;
            }
            if (!CanIsoInfoCmdsBeExectued(ed))
            {
                return;
            }
            doc.SendStringToExecute("\x03\x03_.PLANTISOADDINFO _S\n", true, false, false);
        }
    }
    /// <summary>
    /// Queues the add-info command with the _B option.
    /// </summary>
    public class BreakpointCmd : IsoCommand
    {
        public override void Execute(object parameter)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;
            Editor ed = doc.Editor;

            if (ed == null)
            {
                return;
            }
            if (!CanIsoInfoCmdsBeExectued(ed))
            {
                return;
            }
            doc.SendStringToExecute("\x03\x03_.PLANTISOADDINFO _B\n", true, false, false);
        }
    }
    /// <summary>
    /// Unlike the add-info commands, this queues PLANTISOADDREFDIM, which takes no option letter.
    /// </summary>
    public class ReferenceDimensionCmd : IsoCommand
    {
        public override void Execute(object parameter)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;
            Editor ed = doc.Editor;

            if (ed == null)
            {
                return;
            }
            if (!CanIsoInfoCmdsBeExectued(ed))
            {
                return;
            }
            doc.SendStringToExecute("\x03\x03_.PLANTISOADDREFDIM\n", true, false, false);
        }
    }

    public partial class IsoAreaData : IsoData
    {
        /// <summary>
        /// Mirrors ISOAREAVISIBILITY as last applied. The visibility handler compares against it,
        /// so it reacts only when the value crosses between off and on.
        /// </summary>
        private bool mIsVisible = false;
        /// <summary>
        /// True while an ISOTBEDITOR session is active, that is, after Initialize has run and the
        /// overrules have been registered.
        /// </summary>
        private bool mIsChecked = false;
        /// <summary>
        /// Guards the document, editor and Idle subscriptions so they are attached only once per
        /// session.
        /// </summary>
        private bool mIsAdded = false;
        /// <summary>
        /// Pending-change flags. Each one is acted on in AcadApp_Idle only together with a non-null
        /// id in the matching static field, and both are cleared once handled.
        /// </summary>
        private bool mIsDrawAreaModified = false;
        private bool mIsNoDrawAreaModified = false;
        /// <summary>
        /// Tracks whether Database_ObjectModified is currently attached, so the detach and attach
        /// pairs around updates stay balanced.
        /// </summary>
        private bool mIsDbMofidifiedReactorAdded = false;
        private bool mIsNorthArrowModified = false;
        private bool mIsTableAreaModified = false;
        private bool mIsTableModified = false;
        /// <summary>
        /// When set, the next idle pass with no command in progress only clears it and does no
        /// other work.
        /// </summary>
        private bool m_bIsTableStyleModified = false;
        /// <summary>
        /// These pending ids are static, so every IsoAreaData instance shares them, while the
        /// matching flags belong to each instance.
        /// </summary>
        private static ObjectId modifiedDrawAreaId = ObjectId.Null;
        private static ObjectId modifiedNoDrawAreaId = ObjectId.Null;
        private static ObjectId modifiedNorthArrowId = ObjectId.Null;
        private static ObjectId modifiedTableAreaId = ObjectId.Null;
        private static ObjectId modifiedTableId = ObjectId.Null;
        /// <summary>
        /// True once a tooltip window has been created for the hovered area. It blocks a second
        /// window until the rollover leaves.
        /// </summary>
        private bool mIsTooltipShowed = false;

        /// <summary>
        /// Three-second delay before a created tooltip is shown. editor_Rollover starts it and
        /// timer_Elapsed stops it.
        /// </summary>
        System.Timers.Timer timer = null;
        TooltipWindow window = null;
        /// <summary>
        /// Ensures timer_Elapsed is attached to the timer at most once.
        /// </summary>
        bool m_IsTimerAdded = false;

        /// <summary>
        /// Static overrules shared across instances; AddEraseOverrule creates them and
        /// RemoveEraseOverrule disposes them.
        /// </summary>
        public static IsoHatchOverrule m_eraseOverrule = null;
        public static IsoBlockRefereceEraseOverrule m_brEraseOverrule = null;

        /// <summary>
        /// Sets the initial visibility from ISOAREAVISIBILITY, where any value of 1 or more counts
        /// as visible. It then subscribes to the three system variables and the draw-area
        /// notification. The timer is created but not started.
        /// </summary>
        public IsoAreaData()
        {
            if ((short)AcadApp.UIBindings.SystemVariables["ISOAREAVISIBILITY"].Value >= 1)
            {
                SetImages(true);
            }
            else
            {
                SetImages(false);
            }
            AcadApp.UIBindings.SystemVariables["ISOAREAVISIBILITY"].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(IsoAreaVisibility_PropertyChanged);
            AcadApp.UIBindings.SystemVariables["ISOTBEDITOR"].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(IsoTBEditor_PropertyChanged);
            AcadApp.UIBindings.SystemVariables["BLOCKEDITOR"].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(IsoBEditor_PropertyChanged);
            Autodesk.ProcessPower.PnP3dIsoUI.Commands.drawAreaToRibbon += Commands_drawAreaToRibbon;
            timer = new System.Timers.Timer(3000);            
        }
        /// <summary>
        /// Writes the backing field directly and always raises IsEnabled, bypassing the setter's
        /// change check, so listeners are notified even when the value is unchanged.
        /// </summary>
        private void Commands_drawAreaToRibbon(object sender, Autodesk.ProcessPower.PnP3dIsoUI.IsoDrawAreaEventArgs args)
        {
            mIsEnabled = args.DoesDrawAreaExist;
            NotifyPropertyChanged("IsEnabled");
        }
        private void IsoBEditor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // While the block editor is open the commands are disabled; on exit, the enabled state
            // follows whether a draw area exists.
            if ((short)AcadApp.UIBindings.SystemVariables["BLOCKEDITOR"].Value >= 1)
            {
                mIsEnabled = false;
            }
            else
            {
                mIsEnabled = Autodesk.ProcessPower.PnP3dIsoUI.Commands.m_doesDrawAreaExist;
            }
            NotifyPropertyChanged("IsEnabled");
        }
        /// <summary>
        /// Acts only on a real transition. For example, going from 0 to 1 while mIsVisible is false
        /// switches to visible, but a repeated 1 does nothing.
        /// </summary>
        private void IsoAreaVisibility_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((short)AcadApp.UIBindings.SystemVariables["ISOAREAVISIBILITY"].Value >= 1)
            {
                if (!mIsVisible)
                {
                    SetImages(true);
                    NotifyPropertyChanged("IAVImage");
                    NotifyPropertyChanged("IAVLargeImage");
                    // The ObjectModified handler is detached while the draw area is redrawn, so
                    // edits made by UpdateDrawAreaWithVisibility are not delivered to
                    // Database_ObjectModified.
                    if (mIsDbMofidifiedReactorAdded)
                    {
                        AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified -= Database_ObjectModified;
                        mIsDbMofidifiedReactorAdded = false;
                    }
                    ISOUIUtils.UpdateDrawAreaWithVisibility(true);
                    // Reattached afterwards whether or not it had been attached before.
                    if (!mIsDbMofidifiedReactorAdded)
                    {
                        AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified += Database_ObjectModified;
                        mIsDbMofidifiedReactorAdded = true;
                    }
                }
            }
            else
            {
                // Mirror of the branch above, for hiding the areas.
                if (mIsVisible)
                {
                    SetImages(false);
                    NotifyPropertyChanged("IAVImage");
                    NotifyPropertyChanged("IAVLargeImage");
                    if (mIsDbMofidifiedReactorAdded)
                    {
                        AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified -= Database_ObjectModified;
                        mIsDbMofidifiedReactorAdded = false;
                    }
                    ISOUIUtils.UpdateDrawAreaWithVisibility(false);
                    if (!mIsDbMofidifiedReactorAdded)
                    {
                        AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified += Database_ObjectModified;
                        mIsDbMofidifiedReactorAdded = true;
                    }
                }
            }
        }
        /// <summary>
        /// Entering the title-block editor (value 1 or more) starts a session once. Leaving it
        /// writes attributes, ends the controller and tears down the session.
        /// </summary>
        private void IsoTBEditor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((short)AcadApp.UIBindings.SystemVariables["ISOTBEDITOR"].Value >= 1)
            {
                if (!mIsChecked)
                {
                    // Initialize hooks events and loads engine data first; then IsEnabled is
                    // re-announced and the erase overrules are registered.
                    Initialize();
                    NotifyPropertyChanged("IsEnabled");
                    AddEraseOverrule();
                    mIsChecked = true;
                }
            }
            else
            {
                if (mIsChecked)
                {
                    // Attributes are written and the controller is terminated before any handlers
                    // are removed.
                    ISOUIUtils.WriteAttributes();
                    ISOUIUtils.TerminateController();
                    // Handlers are removed from the document found by the stored title-block
                    // drawing name, not from the active document. If that document is not found,
                    // mIsChecked stays true and the teardown is attempted again on the next
                    // change.
                    Autodesk.AutoCAD.ApplicationServices.Document doc = ISOUIUtils.FindIsoTBDocument(Autodesk.ProcessPower.PnP3dIsoUI.Commands.m_strTBDwgName);
                    if (doc != null)
                    {
                        if (mIsAdded)
                        {
                            doc.Database.ObjectModified -= Database_ObjectModified;
                            mIsDbMofidifiedReactorAdded = false;
                            doc.Editor.SelectionAdded -= Editor_SelectionAdded;
                            doc.Editor.Rollover -= editor_Rollover;
                            AcadApp.Idle -= AcadApp_Idle;
                            mIsAdded = false;
                        }
                        RemoveEraseOverrule();
                        mIsChecked = false;
                    }
                }
            }
        }
        /// <summary>
        /// Runs on each application idle pass and applies every pending change whose flag and id
        /// are both set.
        /// </summary>
        void AcadApp_Idle(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
            {
                return;
            }

            // A table style change consumes one idle pass. When no command is running, the flag is
            // cleared and this pass returns without applying other pending changes.
            if (m_bIsTableStyleModified && string.IsNullOrEmpty(doc.CommandInProgress))
            {
                m_bIsTableStyleModified = false;
                return;
            }

            // If the pickfirst selection contains any hatch, processing is postponed. The flags
            // stay set, so the work is retried on a later idle pass.
            PromptSelectionResult selResult = doc.Editor.SelectImplied();
            if (selResult.Status == PromptStatus.OK && selResult.Value.Count > 0)
            {
                foreach (SelectedObject selObj in selResult.Value)
                {
                    if (selObj.ObjectId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Hatch))))
                    {
                        return;
                    }
                }
            }

            if (mIsDrawAreaModified && (modifiedDrawAreaId != ObjectId.Null))
            {
                // Snapshot of the no-draw areas taken before UpdateDrawArea runs. It is then
                // passed to UpdateNoDrawAreas, so they are updated from the list as it was before
                // the draw-area update.
                List<AreaData> areaData = new List<AreaData>();
                foreach (AreaData tempNoDrawArea in Autodesk.ProcessPower.PnP3dIsoUI.Commands.NoDrawAreas)
                {
                    areaData.Add(tempNoDrawArea);
                }
                // The update blocks detach the ObjectModified handler first and reattach it
                // afterwards, so changes made by the update itself are not delivered to
                // Database_ObjectModified.
                AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified -= Database_ObjectModified;
                mIsDbMofidifiedReactorAdded = false;
                AreaData data = ISOUIUtils.UpdateDrawArea(modifiedDrawAreaId);
                // When the returned id is null, Commands.DrawArea keeps its previous value.
                if (data.m_AreaId != ObjectId.Null)
                {
                    Autodesk.ProcessPower.PnP3dIsoUI.Commands.DrawArea = data;
                }

                if (areaData != null && areaData.Count > 0)
                {
                    ISOUIUtils.UpdateNoDrawAreas(areaData);
                }

                AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified += Database_ObjectModified;
                mIsDbMofidifiedReactorAdded = true;

                modifiedDrawAreaId = ObjectId.Null;
                mIsDrawAreaModified = false;
            }
            if (mIsNoDrawAreaModified && (modifiedNoDrawAreaId != ObjectId.Null))
            {
                AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified -= Database_ObjectModified;
                mIsDbMofidifiedReactorAdded = false;
                Autodesk.ProcessPower.PnP3dIsoUI.AreaData ndData = Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.UpdateNoDrawArea(modifiedNoDrawAreaId);
                // Only a result with a valid id is appended to Commands.NoDrawAreas.
                if (ndData.m_AreaId != ObjectId.Null)
                {
                    Autodesk.ProcessPower.PnP3dIsoUI.Commands.NoDrawAreas.Add(ndData);
                }
                AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified += Database_ObjectModified;
                mIsDbMofidifiedReactorAdded = true;

                modifiedNoDrawAreaId = ObjectId.Null;
                mIsNoDrawAreaModified = false;
            }
            // Unlike the other blocks, this one does not detach the ObjectModified handler. It
            // only re-queries the north arrow and stores the data when some is returned.
            if (mIsNorthArrowModified && (modifiedNorthArrowId != ObjectId.Null))
            {
                Autodesk.ProcessPower.PnP3dIsoUI.NorthArrowData data = null;
                Autodesk.ProcessPower.PnP3dIsoUI.Commands.m_doesNorthArrowExist = ISOUIUtils.DoesNorthArrowExist(out data);
                if (data != null)
                {
                    Autodesk.ProcessPower.PnP3dIsoUI.Commands.NAData = data;
                }

                modifiedNorthArrowId = ObjectId.Null;
                mIsNorthArrowModified = false;
            }
            if (mIsTableAreaModified && (modifiedTableAreaId != ObjectId.Null))
            {
                AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified -= Database_ObjectModified;
                mIsDbMofidifiedReactorAdded = false;
                Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.UpdateWhenTableAreaIsModified(modifiedTableAreaId);
                AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified += Database_ObjectModified;
                mIsDbMofidifiedReactorAdded = true;

                // Each block clears its flag and id after running, so a recorded change is applied
                // once.
                mIsTableAreaModified = false;
                modifiedTableAreaId = ObjectId.Null;
            }
            if (mIsTableModified && (modifiedTableId != ObjectId.Null))
            {
                AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified -= Database_ObjectModified;
                mIsDbMofidifiedReactorAdded = false;

                Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.UpdateWhenTableIsModified(modifiedTableId);

                AcadApp.DocumentManager.MdiActiveDocument.Database.ObjectModified += Database_ObjectModified;
                mIsDbMofidifiedReactorAdded = true;

                mIsTableModified = false;
                modifiedTableId = ObjectId.Null;
            }
        }
        /// <summary>
        /// Looks through the objects just added to the selection for one whose id is in
        /// Commands.HiddenlineIds and removes it by index, dropping that entity from the selection.
        /// </summary>
        private void Editor_SelectionAdded(object sender, SelectionAddedEventArgs e)
        {
            List<int> removeIndex = new List<int>();
            for (int i = 0; i < e.AddedObjects.Count; i++)
            {
                if (Commands.HiddenlineIds.Count > 0 && Commands.HiddenlineIds.Contains(e.AddedObjects[i].ObjectId))
                {
                    removeIndex.Add(i);
                    break;
                }
            }
            if (removeIndex.Count > 0)
            {
                foreach (int index in removeIndex)
                {
                    if (index >= 0)
                    {
                        e.Remove(index);
                    }
                }
            }
        }
        /// <summary>
        /// Handles cursor hover. When exactly one object is under the cursor and it is the draw
        /// area, a no-draw area or a table area, a tooltip window is created and positioned, and
        /// the timer shows it three seconds later. Hovering anything that is not a single object
        /// closes it.
        /// </summary>
        private void editor_Rollover(object sender, RolloverEventArgs e)
        {
            Autodesk.AutoCAD.DatabaseServices.FullSubentityPath path = e.Picked;
            Autodesk.AutoCAD.DatabaseServices.ObjectId[] ObjectIds = path.GetObjectIds();
            if (ObjectIds != null && ObjectIds.Length == 1)
            {
                // The Elapsed handler is attached on the first qualifying hover and detached when
                // the tooltip closes.
                if (!m_IsTimerAdded)
                {
                    timer.Elapsed += timer_Elapsed;
                    m_IsTimerAdded = true;
                }
                Autodesk.AutoCAD.DatabaseServices.ObjectId ObjectId = ObjectIds[0];
                if (ObjectId == Autodesk.ProcessPower.PnP3dIsoUI.Commands.DrawArea.m_AreaId)
                {
                    if (!mIsTooltipShowed)
                    {
                        window = new TooltipWindow(global::MisaVia.PnP3dWorkspace.Properties.Resources.IDS_ISO_DRAW_AREA_TOOLTIP);

                        System.Drawing.Point p = ISOUIUtils.PointToScreen(Autodesk.ProcessPower.PnP3dIsoUI.Commands.DrawArea.Center);
                        // Centers the window on the area's screen point; for example, a window 200
                        // wide over a center at X 500 gets Left 400.
                        window.Left = p.X - window.Width / 2;
                        window.Top = p.Y - window.Height / 2;

                        mIsTooltipShowed = true;
                        timer.Start();
                    }
                }
                else
                {
                    ObjectIdCollection noDrawAreaIds = ISOUIUtils.GetNodrawAreaIds();
                    if (noDrawAreaIds != null && noDrawAreaIds.Count > 0)
                    {
                        // The no-draw check runs before the table-area check, and both require
                        // mIsTooltipShowed to be false, so at most one window is created per
                        // hover.
                        if (noDrawAreaIds.Contains(ObjectId) && !mIsTooltipShowed)
                        {
                            window = new TooltipWindow(global::MisaVia.PnP3dWorkspace.Properties.Resources.IDS_ISO_NO_DRAW_AREA_TOOLTIP);
                            Autodesk.ProcessPower.PnP3dIsoUI.AreaData data = Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.GetNoDrawAreaFromId(ObjectId);
                            System.Drawing.Point p = ISOUIUtils.PointToScreen(data.Center);
                            window.Left = p.X - window.Width / 2;
                            window.Top = p.Y - window.Height / 2;

                            mIsTooltipShowed = true;
                            timer.Start();
                        }
                    }
                    ObjectIdCollection tableAreaIds = ISOUIUtils.GetAllTableAreaIds();
                    if (tableAreaIds != null && tableAreaIds.Count > 0)
                    {
                        if (tableAreaIds.Contains(ObjectId) && !mIsTooltipShowed)
                        {
                            window = new TooltipWindow(global::MisaVia.PnP3dWorkspace.Properties.Resources.IDS_ISO_TABLE_AREA_TOOLTIP);
                            Autodesk.ProcessPower.PnP3dIsoUI.TableArea tableArea = Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.GetTableAreaFromId(ObjectId);
                            if (tableArea != null)
                            {
                                System.Drawing.Point p = ISOUIUtils.PointToScreen(tableArea.TableAreaData.Center);
                                window.Left = p.X - window.Width / 2;
                                window.Top = p.Y - window.Height / 2;

                                timer.Start();
                                mIsTooltipShowed = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // With a tooltip showing, the Elapsed handler is detached before the window
                // closes, so a timer that is still running does not show the closed window.
                if (mIsTooltipShowed)
                {
                    if (m_IsTimerAdded)
                    {
                        timer.Elapsed -= timer_Elapsed;
                        m_IsTimerAdded = false;
                    }
                    window.Close();
                    mIsTooltipShowed = false;
                }
            }
        }
        /// <summary>
        /// Stops the timer so the three-second delay fires once. It then shows the window only if
        /// the rollover has not cleared mIsTooltipShowed in the meantime.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }
            if (window != null && mIsTooltipShowed)
            {
                window.ShowWindow();
            }
        }
        /// <summary>
        /// Clears pending flags and ids so nothing recorded before this session is applied on the
        /// first idle pass.
        /// </summary>
        void InitializeTBFlagsAndObjectIds()
        {
            mIsDrawAreaModified = false;
            mIsNoDrawAreaModified = false;
            mIsNorthArrowModified = false;
            mIsTableAreaModified = false;
            mIsTableModified = false;
            modifiedDrawAreaId = ObjectId.Null;
            modifiedNoDrawAreaId = ObjectId.Null;
            modifiedNorthArrowId = ObjectId.Null;
            modifiedTableAreaId = ObjectId.Null;
            modifiedTableId = ObjectId.Null;
        }
        /// <summary>
        /// Forces ISOAREAVISIBILITY on, then clears and reloads ISOUIUtils data from the engine.
        /// Finally it attaches the document, editor and Idle handlers to the active document, once
        /// per session.
        /// </summary>
        void Initialize()
        {
            Autodesk.ProcessPower.PnP3dCommonUIMgd.IsoOrthoUtils.SetBooleanSystemVar("ISOAREAVISIBILITY", 1);
            ISOUIUtils.ClearCache();
            m_bIsTableStyleModified = false;
            ISOUIUtils.ReadFromEngine();

            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                if (!mIsAdded)
                {
                    doc.Database.ObjectModified += Database_ObjectModified;
                    mIsDbMofidifiedReactorAdded = true;
                    doc.CommandEnded += doc_CommandEnded;
                    var ed = doc.Editor;
                    if (ed != null)
                    {
                        ed.SelectionAdded += Editor_SelectionAdded;
                        ed.Rollover += editor_Rollover;
                    }
                    // Pending state is reset before Idle is attached, so the first idle pass
                    // starts with no work queued.
                    InitializeTBFlagsAndObjectIds();
                    AcadApp.Idle += AcadApp_Idle;
                    mIsAdded = true;
                }
            }
        }
        /// <summary>
        /// Writes iso data back to the engine after each QSAVE, compared case-insensitively; other
        /// commands are ignored.
        /// </summary>
        private void doc_CommandEnded(object sender, CommandEventArgs e)
        {
            if (string.Compare(e.GlobalCommandName, "QSAVE", StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }
            // Any exception from the write is swallowed, so it does not escape the CommandEnded
            // event.
            try
            {
                ISOUIUtils.WriteToEngine();
            }
            catch
            {
                return;
            }
        }
        /// <summary>
        /// Registers the hatch and block-reference overrules only if they are not already present.
        /// Passing false to AddOverrule places each one ahead of existing overrules for that class
        /// rather than at the end.
        /// </summary>
        void AddEraseOverrule()
        {
            if (m_eraseOverrule == null)
            {
                m_eraseOverrule = new IsoHatchOverrule();
                m_eraseOverrule.SetCustomFilter();
                Overrule.AddOverrule(RXClass.GetClass(typeof(Hatch)), m_eraseOverrule, false);
            }
            if (m_brEraseOverrule == null)
            {
                m_brEraseOverrule = new IsoBlockRefereceEraseOverrule();
                m_brEraseOverrule.SetCustomFilter();
                Overrule.AddOverrule(RXClass.GetClass(typeof(BlockReference)), m_brEraseOverrule, false);
            }
            // Turns on overruling application-wide; registration alone has no effect without it.
            Overrule.Overruling = true;
        }
        /// <summary>
        /// Each overrule is removed and disposed only if it is registered for its class. The static
        /// field is then nulled so AddEraseOverrule creates a fresh one next session.
        /// </summary>
        void RemoveEraseOverrule()
        {
            if (Overrule.HasOverrule(m_eraseOverrule, RXClass.GetClass(typeof(Hatch))))
            {
                Overrule.RemoveOverrule(RXClass.GetClass(typeof(Hatch)), m_eraseOverrule);
                m_eraseOverrule.Dispose();
                m_eraseOverrule = null;
            }
            if (Overrule.HasOverrule(m_brEraseOverrule, RXClass.GetClass(typeof(BlockReference))))
            {
                Overrule.RemoveOverrule(RXClass.GetClass(typeof(BlockReference)), m_brEraseOverrule);
                m_brEraseOverrule.Dispose();
                m_brEraseOverrule = null;
            }
            // Turns overruling off application-wide, for every registered overrule.
            Overrule.Overruling = false;
        }
        /// <summary>
        /// Only records the visibility state in mIsVisible.
        /// </summary>
        private void SetImages(bool visible)
        {
            if (visible)
            {
                    mIsVisible = true;
            }
            else
            {
                    mIsVisible = false;
            }
        }

        private bool mIsEnabled = false;
        /// <summary>
        /// The setter raises a notification only when the value changes, while the handlers above
        /// write mIsEnabled directly and notify unconditionally.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return mIsEnabled;
            }
            set
            {
                if (value != mIsEnabled)
                {
                    mIsEnabled = value;
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }
    }
}
