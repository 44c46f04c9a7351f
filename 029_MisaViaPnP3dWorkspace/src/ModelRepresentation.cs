/*
 * Drives a ribbon split button whose current entry follows the model representation stored in the
 * "ModelRepresentation" environment value, and which is enabled only for piping drawings in model
 * space. After Initialized, it refreshes its enabled state and current entry when TILEMODE
 * changes, when a document becomes current, or when a drawing is added to the current Plant
 * project. In piping documents it also refreshes the current entry after the PLANTSTEELSETREP
 * command. The environment letter is mapped to one of four command buttons in Items, found by
 * their menu macro ids.
 */
using System.Windows.Controls;
using System.Windows;
using System;
using Autodesk.Windows;
using Autodesk.AutoCAD.Publishing;
using System.Windows.Controls.Primitives;
using Autodesk.AutoCAD.UI;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.P3dUtils;
using Autodesk.ProcessPower.P3dUtils.Commands;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnP3dPreferenceManagement;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.AutoCAD.OleAutomation;
using Autodesk.ProcessPower.ProjectManager;
using System.Collections;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Text;
using Autodesk.ProcessPower.PnP3dObjectsUI;
using Autodesk.AutoCAD.Geometry;
using System.Security.Policy;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// This class represents a split button that is used to change the model representation.
    /// </summary>
    public class ModelRepresentation : RibbonSplitButton
    {
        /// <summary>
        /// Menu macro ids of the four representation buttons; FindButton matches them
        /// case-insensitively.
        /// </summary>
        const string lineModel = "STRUCT_0032";
        const string symbolModel = "STRUCT_0034";
        const string outlineModel = "STRUCT_0036";
        const string shapeModel = "STRUCT_0038";
        /// <summary>
        /// Name of the environment value read by acedGetEnv and set by acedSetEnv.
        /// </summary>
        const string MRState = "ModelRepresentation";

        /// <summary>
        /// Becomes true on the first Idle event, once the project subscriptions are made.
        /// </summary>
        private bool m_bAdded = false;
        /// <summary>
        /// Constructor method
        /// </summary>
        public ModelRepresentation()
        {
            MinWidth = 110;
            Initialized += new EventHandler(ModelRepresentation_Initialized);
        }
        /// <summary>
        /// Initialized event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ModelRepresentation_Initialized(object sender, EventArgs e)
        {
            // The first refresh happens here, before any of the event handlers below are attached.
            UpdateItemState();
            UpdateCurrentItem();
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(AcadApp_Idle);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent += new DocumentCollectionEventHandler(DocumentManager_DocumentBecameCurrent);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new SystemVariableChangedEventHandler(AcadApp_SystemVariableChanged);
            DropDownOpened += new EventHandler<EventArgs>(ModelRepresentation_DropDownOpened);
            DropDownClosed += new EventHandler<EventArgs>(ModelRepresentation_DropDownClosed);
        }
        /// <summary>
        /// Store the dropdown open state.
        /// </summary>
        private bool m_bDropDown = false;

        /// <summary>
        /// When this control dropdown expanded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ModelRepresentation_DropDownOpened(object sender, EventArgs e)
        {
            // Read by Document_CommandEnded, which leaves Current alone while the list is open.
            m_bDropDown = true;
        }

        /// <summary>
        /// When this control dropdown closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ModelRepresentation_DropDownClosed(object sender, EventArgs e)
        {
            m_bDropDown = false;
        }
        /// <summary>
        /// Update current item caption
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AcadApp_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            // TILEMODE switches between model and paper space, which decides whether the button is
            // enabled; the change is ignored when no document is open.
            if (string.Compare(e.Name, "Tilemode", StringComparison.OrdinalIgnoreCase) != 0 || Utils.IsZeroDoc())
                return;
            UpdateItemState();
            UpdateCurrentItem();
        }

        void AcadApp_Idle(object sender, EventArgs e)
        {
            // The flag limits these subscriptions to one, however many Idle events arrive.
            if(!m_bAdded)
            {
                AddDrawingAddedEventHandler();
                // Projects opened later also get a DrawingEndAdd handler through this event.
                PlantApplication.CurrentProjectOpenedEvent += new PlantApplication.CurrentProjectOpenedEventHandler(PlantApplication_CurrentProjectOpenedEvent);
                m_bAdded = true;
            }
        }

        void PlantApplication_CurrentProjectOpenedEvent()
        {
            AddDrawingAddedEventHandler();
        }

        void AddDrawingAddedEventHandler()
        {
            PlantProject curPrj = PlantApplication.CurrentProject;
            // With no project open there is nothing to hook; the project-open handler calls this
            // again once one opens.
            if (curPrj == null)
                return;
            curPrj.DrawingEndAdd += new DrawingEndAddEventHandler(curPrj_DrawingEndAdd);
        }

        void curPrj_DrawingEndAdd(object sender, DrawingEndAddEventArgs args)
        {
            // An add that did not complete changes nothing.
            if (!args.Added)
                return;

            UpdateItemState();
            UpdateCurrentItem();
        }

        /// <summary>
        /// Update current item caption when active document changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DocumentManager_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document == null)
                return;

            // In piping drawings, a CommandEnded handler is attached at most once per document,
            // and the "CommandEndedAdded" key in UserData marks that it is there.
            if(Utils.IsCurrentDrawingPiping())
            {
                bool isAdded = false;
                Hashtable ht = e.Document.UserData;
                if (ht == null)
                    ht = new Hashtable();
                else if (ht.ContainsKey("CommandEndedAdded"))
                    isAdded = true;

                if (!isAdded)
                {
                    e.Document.CommandEnded += Document_CommandEnded;
                    ht.Add("CommandEndedAdded", true);
                }
            }
            // The refresh runs for every document, because a non-piping one must disable the
            // button.
            UpdateItemState();
            UpdateCurrentItem();
        }

        /// <summary>
        /// Update current item caption when command ended
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Document_CommandEnded(object sender, CommandEventArgs e)
        {
            // Reacts only to PLANTSTEELSETREP, matched case-insensitively, and only while the
            // dropdown is closed, so Current is not changed under an open list.
            if(!m_bDropDown
                && (string.Compare(e.GlobalCommandName, "PLANTSTEELSETREP", StringComparison.OrdinalIgnoreCase) == 0))
            {
                UpdateCurrentItem();
            }
        }

        /// <summary>
        /// Update combo item state according to current document type (piping or not)
        /// </summary>
        private void UpdateItemState()
        {
            // The button is disabled outside piping drawings and in paper space, judged from the
            // active document's database.
            if (!Utils.IsCurrentDrawingPiping() || Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.IsPaperSpace(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database))
            {
                SetItemState(false);
                return;
            }

            SetItemState(true);
        }

        /// <summary>
        /// Set combo item state
        /// </summary>
        /// <param name="state">enabled(true) or disabled(false)</param>
        private void SetItemState(bool state)
        {
            IsEnabled = state;
        }

        /// <summary>
        /// Update current item caption
        /// </summary>
        private void UpdateCurrentItem()
        {
            // Nothing can be selected without buttons or without an open document.
            if (Items == null || Items.Count == 0 || Utils.IsZeroDoc())
                return;

            StringBuilder MR = new StringBuilder();
            CommonUIUtils.acedGetEnv(MRState, MR);
            // An unset value is initialised to "L" and this call returns without selecting; the
            // next refresh reads "L" and picks the line-model button.
            if (string.IsNullOrEmpty(MR.ToString()))
            {
                CommonUIUtils.acedSetEnv(MRState, "L");
                return;
            }
            RibbonCommandButton btn = MapEnvValueToBtn(MR.ToString());
            if (btn != null)
            {
                // Current is assigned only when its id differs from the button's macro id, so an
                // unchanged choice is not set again.
                if (Current == null || string.Compare(Current.Id, btn.MenuMacroId, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    Current = btn as RibbonItem;
                }
            }

        }

        private RibbonCommandButton MapEnvValueToBtn(string MR)
        {
            // Example: "s" or "S" selects the STRUCT_0034 button, and an unknown letter falls back
            // to the line-model button.
            if (string.Compare(MR, "L", StringComparison.OrdinalIgnoreCase) == 0)
                return FindButton(lineModel);
            if (string.Compare(MR, "S", StringComparison.OrdinalIgnoreCase) == 0)
                return FindButton(symbolModel);
            if (string.Compare(MR, "O", StringComparison.OrdinalIgnoreCase) == 0)
                return FindButton(outlineModel);
            if (string.Compare(MR, "H", StringComparison.OrdinalIgnoreCase) == 0)
                return FindButton(shapeModel);
            return FindButton(lineModel);
        }

        /// <summary>
        /// Find the button object by the macro id
        /// </summary>
        /// <param name="macroId"></param>
        /// <returns></returns>
        private RibbonCommandButton FindButton(string macroId)
        {           
            // Only RibbonCommandButton items with a non-empty macro id are compared; the first
            // case-insensitive match is returned, or null when none matches.
            foreach (RibbonItem item in Items)
            {
                RibbonCommandButton commandButton = item as RibbonCommandButton;
                if (commandButton != null)
                {
                    string btnMacroId = commandButton.MenuMacroId;
                    if (!string.IsNullOrEmpty(btnMacroId))
                    {
                        if (string.Compare(macroId, btnMacroId, StringComparison.OrdinalIgnoreCase) == 0)
                            return commandButton;
                    }
                }
            }
                
            return null;
        }
    }
}
