/*
 * Provides the entry points for creating, modifying, converting and typing equipment, for nozzle
 * editing, and for command-line and line-list variants. All of them work through shared static
 * state on UIWrapper. The dialogs are kept in static fields, built and initialized once, then
 * re-initialized before each showing. Most commands run inside a UIWrapperCleaner scope, which
 * marks an equipment command active on entry and resets that state on exit. After an OK result,
 * the selected type's tag is read before insertion or change, then passed to
 * P3dTagInvokeUtil.checkTag together with the resulting CurrentEquipmentId.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dEquipmentUI;
using Autodesk.ProcessPower.PnP3dPipeRoutingUI;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    /// <summary>
    /// Cleaner class for the wrapped UI commands, used together with
    /// the using statement to guarantee proper reset of UI wrapper state
    /// </summary>
    public class UIWrapperCleaner : IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UIWrapperCleaner()
        {
            // Entering a using block sets the flag. Because Dispose runs even when the wrapped
            // body throws, the flags below are reset on every exit path.
            UIWrapper.IsEquipmentCommandActive = true;
        }

        /// <summary>
        /// Resets UI wrapper state the default values
        /// </summary>
        public void Dispose()
        {
            UIWrapper.IsEquipmentCommandActive = false;
            UIWrapper.IsContextMenuCall = false;
            // Returning to ObjectId.Null means the next command cannot read the equipment id this
            // one left behind.
            UIWrapper.CurrentEquipmentId = ObjectId.Null;
        }
    }

    public class Commands
    {
        /// <summary>
        /// Each dialog is created lazily on first use and then reused by every later command, so
        /// any state a dialog holds carries over from one call to the next.
        /// </summary>
        public static CreateEquipmentDlg createDlg = null;
        public static ModifyEquipmentDlg modifyDlg = null;
        public static SelectEquipmentTypeDlg selectTypeDlg = null;

        #region Equipment Create/Modify UI command

        public static void eqCreateUI()
        {
            CreateEquipmentDlg dlg;
            // The loop body runs exactly once, because the break follows the using block
            // unconditionally.
            while (true)
            {
                using (UIWrapperCleaner cleanup = new UIWrapperCleaner())
                {
                    // Initialize runs only right after construction; every later call relies on
                    // ReInitialize to bring the cached dialog up to date.
                    if (createDlg == null)
                    {
                        createDlg = new CreateEquipmentDlg();
                        createDlg.Initialize();
                    }

                    dlg = createDlg;
                    dlg.HideWarning();
                    dlg.ReInitialize();
                    dlg.RefreshSnapshotMenu();

                    if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg) ==
                        System.Windows.Forms.DialogResult.OK)
                    {
                        // The tag is read before insertEquipment, so checkTag receives the tag as
                        // it was before insertion alongside CurrentEquipmentId as it stands
                        // afterwards.
                        string oldTag = UIWrapper.m_selectedType.EquipmentTag;
                        UIWrapper.insertEquipment();
                        P3dTagInvokeUtil.checkTag(UIWrapper.CurrentEquipmentId, oldTag);
                    }
                    else
                    {
                        // On cancel, OnTypeChanged reloads the selected type's saved settings and
                        // overwrites and clears the dirty flag, so edits the user abandoned do not
                        // remain in the cached dialog.
                        dlg.OnTypeChanged();
                    }
                }
                break;
            }
        }

        /// <summary>
        /// A negative tabIndexToActivate leaves the tab selection as it is. eqModifyUI passes -1,
        /// and eqConvertUI passes 0 to open the first tab.
        /// </summary>
        protected static void eqModifyUIEx(int tabIndexToActivate)
        {
            ModifyEquipmentDlg dlg;
            using (UIWrapperCleaner cleanup = new UIWrapperCleaner())
            {
                if (modifyDlg == null)
                {
                    modifyDlg = new ModifyEquipmentDlg();
                    modifyDlg.Initialize();
                }

                UIWrapper.m_snapshotBlock = null;
                dlg = modifyDlg;
                dlg.HideWarning();
                dlg.OnTypeChanged();
                dlg.RefreshSnapshotMenu();

                if (tabIndexToActivate >= 0)
                {
                    dlg.ActivateTab(tabIndexToActivate);
                }

                dlg.SetButtonStatus();

                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg) ==
                    System.Windows.Forms.DialogResult.OK)
                {
                    string oldTag = UIWrapper.m_selectedType.EquipmentTag;
                    UIWrapper.applyChanges(false);
                    P3dTagInvokeUtil.checkTag(UIWrapper.CurrentEquipmentId, oldTag);
                }
            }
        }

        public static void eqModifyUI()
        {
            eqModifyUIEx(-1);
        }

        public static void eqConvertUI()
        {
            eqModifyUIEx(0);
        }
        #endregion

        #region Equipment type selection
        /// <summary>
        /// Function to prompt user for new equipment type selection
        /// </summary>
        public static void eqSelectType()
        {
            // The type tree is built on first use only; later calls refresh the existing dialog
            // instead.
            if (selectTypeDlg == null)
            {
                selectTypeDlg = new SelectEquipmentTypeDlg();
                selectTypeDlg.InitializeTree();
            }
            else
            {
                selectTypeDlg.ReInitialize();
            }
            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(selectTypeDlg) ==
                System.Windows.Forms.DialogResult.OK)
            {
                // OK stores a new equipment object built from the chosen type. Cancel stores null,
                // so callers can tell the two outcomes apart by checking m_selectedType.
                UIWrapper.m_selectedType = UIWrapper.m_EquipmentHelper.NewImportedProjectEquipment(selectTypeDlg.SelectedType);
            }
            else
            {
                UIWrapper.m_selectedType = null;
            }
        }

        /// <summary>
        /// Recursive function to retrieve all type table display names and real names into the same order
        /// </summary>
        /// <param name="tab">The inital type table</param>
        /// <param name="names">equipment class table real name collection</param>
        /// <param name="displayNames">equipment class table display name collection</param>
        protected static void GetDerivedTables(PnPTable tab, StringCollection names, StringCollection displayNames)
        {
            // This is a depth-first walk in which each derived table is added and then its own
            // descendants, and the root table itself is never added. For example, if Equipment
            // derives A and B and A derives A1, names becomes A, A1, B. Both collections gain one
            // entry per table, so index i refers to the same table in each. A null table ends that
            // branch.
            if (tab != null)
            {
                foreach (string s in tab.DerivedTables)
                {
                    names.Add(s);
                    displayNames.Add(Autodesk.ProcessPower.PnP3dCommonUIMgd.DisplayNames.FindTableName(s)); // Based on s, find out the corresponding table display name.
                    GetDerivedTables(tab.Database.Tables[s], names, displayNames);
                }
            }
        }

        /// <summary>
        /// Command line function to prompt user for new equipment type selection
        /// </summary>
        public static void eqSelectTypeCLI()
        {
            // m_selectedType is reset first, so it stays null on every path that does not end in a
            // chosen keyword.
            UIWrapper.m_selectedType = null;

            var internalNames = new StringCollection();
            var displayNames = new StringCollection();
            // If the Piping project part or its database is missing, no names are collected, no
            // prompt is shown, and m_selectedType stays null.
            Autodesk.ProcessPower.ProjectManager.Project MEPProj = PlantApplication.ProjectPart("Piping");
            if (null != MEPProj)
            {
                PnPDatabase MEP = MEPProj.DataLinksManager.GetPnPDatabase();
                if (null != MEP)
                    GetDerivedTables(MEP.Tables["Equipment"], internalNames, displayNames);
            }

            if (internalNames.Count > 0)
            {
                var names = new List<string>();

                PromptKeywordOptions pko = new PromptKeywordOptions(Properties.Resources.IDS_TLTP_EQUCLASSSEL);
                pko.AllowNone = false;

                for (int i = 0; i < internalNames.Count; i++)
                {
                    // Keywords cannot contain spaces, so both names are stripped of spaces and
                    // uppercased; for example, "Heat Exchanger" becomes "HEATEXCHANGER". The names
                    // list runs parallel to internalNames, which lets the keyword result be mapped
                    // back to the original name, spaces included.
                    string s = internalNames[i].Replace(" ", "").ToUpper(CultureInfo.CurrentUICulture);
                    string displayName = displayNames[i].Replace(" ", "").ToUpper(CultureInfo.CurrentUICulture);
                    pko.Keywords.Add(s, displayName);
                    names.Add(s);
                }

                PromptResult pr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.
                    Editor.GetKeywords(pko);
                if (pr.Status == PromptStatus.OK)
                {
                    // IndexOf returns the first match, so if two table names become identical
                    // after stripping and uppercasing, the earlier table is chosen.
                    int idx = names.IndexOf(pr.StringResult);
                    UIWrapper.m_selectedType = UIWrapper.m_EquipmentHelper.NewImportedProjectEquipment(internalNames[idx]);
                }
            }
        }

        #endregion

        #region Nozzle commands
        public static void eqEditNozzleMenu()
        {
            // The edit menu opens at the current mouse cursor position. It is shown again for as
            // long as RunEditMenu returns true, and LogCIP is called once after the loop ends.
            NozzleEditCmd edtCmd = new NozzleEditCmd(UIWrapper.CurrentEquipmentId, UIWrapper.m_currentPortIndex, false);
            edtCmd.MenuPosition = Cursor.Position;
            while (edtCmd.RunEditMenu())
            {
            }
            edtCmd.LogCIP();

        }
        /// <summary>
        /// Invoke Equipment Nozzle editor
        /// </summary>
        public static void eqEditNozzle()
        {
            using (UIWrapperCleaner cleanup = new UIWrapperCleaner())
            {
                NozzleEditCmd edtCmd = new NozzleEditCmd(UIWrapper.CurrentEquipmentId, UIWrapper.m_currentPortIndex, false);
                edtCmd.Run();
            }
        }

        /// <summary>
        /// Invoke Equipment Nozzle creator
        /// </summary>
        public static void eqAddNozzle()
        {
            using (UIWrapperCleaner cleanup = new UIWrapperCleaner())
            {
                // The pending overrides are taken and the shared property is cleared before the
                // command runs, so they apply to this add only and not to a later one.
                Dictionary<string, string> overrides = UIWrapper.NozzlePropertyOverwrites;
                UIWrapper.NozzlePropertyOverwrites = null;
                NozzleEditCmd edtCmd = new NozzleEditCmd(UIWrapper.CurrentEquipmentId, UIWrapper.m_currentPortIndex, true);
                edtCmd.RunAddNozzle(overrides);
            }
        }
        #endregion

        #region CLI Commands
        /// <summary>
        /// Command line function of Equipment Create / Modify UI
        /// </summary>
        public static void eqCreateModifyCLI()
        {
            using (UIWrapperCleaner cleanup = new UIWrapperCleaner())
            {
                EquipmentCLI equipCLI = new EquipmentCLI();
                equipCLI.Run();
            }
        }

        /// <summary>
        /// Each CLI command builds a fresh EquipmentCLI and calls one entry: Run, Create or Modify.
        /// </summary>
        public static void eqCreateCLI()
        {
            using (UIWrapperCleaner cleanup = new UIWrapperCleaner())
            {
                EquipmentCLI equipCLI = new EquipmentCLI();
                equipCLI.Create();
            }
        }

        public static void eqModifyCLI()
        {
            using (UIWrapperCleaner cleanup = new UIWrapperCleaner())
            {
                EquipmentCLI equipCLI = new EquipmentCLI();
                equipCLI.Modify();
            }
        }
        #endregion

        #region Import from line list 

        /// <summary>
        /// Returns ObjectId.Null when the dialog is cancelled; otherwise it returns
        /// CurrentEquipmentId after insertion. eqpTypes lets ReInitialize preselect a type whose
        /// PartType matches one of the names.
        /// </summary>
        public static ObjectId eqCreateUIFromLineList(StringCollection eqpTypes, Dictionary<string, string> eqpProperties, 
            Dictionary<int, Dictionary<string, string>> nozzleProperties)
        {
            using (UIWrapperCleaner cleanup = new UIWrapperCleaner())
            {
                if (createDlg == null)
                {
                    createDlg = new CreateEquipmentDlg();
                    createDlg.Initialize();
                }
                
                // The overwrites must be set before ReInitialize, because ReInitialize, either
                // directly or through OnTypeChanged, applies them to the selected type.
                createDlg.MappedProperties = eqpProperties;
                createDlg.NozzleProperties = nozzleProperties;
                ObjectId eqID = ObjectId.Null;

                CreateEquipmentDlg dlg = createDlg;
                dlg.HideWarning();
                dlg.ReInitialize(eqpTypes);
                dlg.RefreshSnapshotMenu();

                System.Windows.Forms.DialogResult result =
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg);

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // Insertion and tag checking run while the active document is locked, and the
                    // lock is released when the using block ends.
                    using (DocumentLock doc =
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.
                        LockDocument())
                    {
                        string oldTag = UIWrapper.m_selectedType.EquipmentTag;
                        UIWrapper.insertEquipment();
                        P3dTagInvokeUtil.checkTag(UIWrapper.CurrentEquipmentId, oldTag);
                        eqID = UIWrapper.CurrentEquipmentId;
                    }
                }

                // clear custom writes
                createDlg.MappedProperties = null;
                createDlg.NozzleProperties = null;
                // ClearOverwrites writes the cached original property values and nozzles back into
                // the selected type, so imported values do not leak into the next use of the
                // cached dialog.
                createDlg.ClearOverwrites();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // Settings are saved only on OK, and only after the overwrites have been
                    // restored, so the values saved are the type's own rather than the imported
                    // ones.
                    UIWrapper.SaveSettings(UIWrapper.m_selectedType);
                }
                else
                {
                    dlg.OnTypeChanged();
                }

                return eqID;
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds help topic ids for the equipment dialogs and their tabs.
    /// </summary>
    class HelpHookup
    {
        public const string PnP3D_TOPIC_ID_CREATE_EQUIPMENT_BTN = "CreateEquipmentDialog";
        public const string PnP3D_TOPIC_ID_CREATE_EQUIPMENT_ET_BTN = "CreateEquipmentDialogEquipmentTab";
        public const string PnP3D_TOPIC_ID_CREATE_EQUIPMENT_NT_BTN = "CreateEquipmentDialogNozzlesTab";
        public const string PnP3D_TOPIC_ID_CREATE_EQUIPMENT_DT_BTN = "CreateEquipmentDialogDataTab";

        public const string PnP3D_TOPIC_ID_MODIFY_EQUIPMENT_BTN = "ModifyEquipmentDialog";
        public const string PnP3D_TOPIC_ID_MODIFY_EQUIPMENT_ET_BTN = "ModifyEquipmentDialogEquipmentTab";
        public const string PnP3D_TOPIC_ID_MODIFY_EQUIPMENT_NT_BTN = "ModifyEquipmentDialogNozzlesTab";
        public const string PnP3D_TOPIC_ID_MODIFY_EQUIPMENT_DT_BTN = "ModifyEquipmentDialogDataTab";

        public const string PNP3D_TOPIC_ID_SELECTPARTDIALOG_KEY = "SelectPartDialog";
        public const string PNP3D_TOPIC_ID_CONVERTTOEQUIPMENTDIALOG_KEY = "ConvertToEquipmentDialog";
        public const string PNP3D_TOPIC_ID_NOZZLESCHANGETYPEINCANVASDIALOG = "AddOrEditNozzlesChangeTypeInCanvasDialog";
        public const string PNP3D_TOPIC_ID_NOZZLESCHANGELOCATIONINCANVASDIALOG = "AddOrEditNozzlesChangeLocationInCanvasDialog";

        public static void InvokeHelp(string topicID)
        {
            // The global:: prefix is needed because, inside this namespace, an unqualified
            // HelpHookup would resolve to this class rather than to
            // Autodesk.ProcessPower.HelpHookup.
            global::Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID);
        }
    }
}
