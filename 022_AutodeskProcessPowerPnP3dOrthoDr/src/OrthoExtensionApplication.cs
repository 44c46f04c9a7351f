/*
 * Hooks the ortho drawing user interface into AutoCAD when the extension loads. Initialize
 * registers a context menu for block references and one for the default menu, an erase overrule
 * for viewports, a window message filter, and editor and command handlers for each ortho drawing.
 * The context menus list annotation styles. A click stores the chosen style in public static
 * fields, next to the sheet and object captured when the menu opened, and then queues the
 * PLANTORTHOMENUANNOTATE command. Several handlers keep annotation objects out of attribute
 * editing and double-click editing by removing them from selections and printing an error. The
 * overrule catches viewport erasure in ortho drawings and records the view name in Commands
 * instead of passing the erase on.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.Generic;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.PnPObjectsMgd;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dDataLinkMgr;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.ProcessPower.PnIDGUIUtil;
using System.Windows.Interop;
using Autodesk.ProcessPower.TableGenerator;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// AutoCAD calls Initialize when the assembly loads and Terminate when it unloads. Terminate
    /// releases the menus, the overrule and the application events that Initialize set up.
    /// </summary>
    public class OrthoExtensionApplication : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        private Autodesk.AutoCAD.Windows.ContextMenuExtension m_contextMenu = null;
        private Autodesk.AutoCAD.Windows.ContextMenuExtension m_defaultContextMenu = null;
        /// <summary>
        /// Shared state for placing annotations. The popup handlers fill in the sheet and the ortho
        /// object; the object stays ObjectId.Null when the default menu opened. mSubItem_Click then
        /// sets the format and the flag just before it queues the annotate command.
        /// </summary>
        public static IDwgSheet m_currentSheet = null;
        public static ObjectId m_currentOrthoObjectId = ObjectId.Null;
        public static string m_currentAnnotationFormat = string.Empty;
        public static bool m_bOkToPlaceAnnotation = false;
        /// <summary>
        /// Created in Initialize and registered for the Viewport class. Terminate disposes it and
        /// sets it back to null.
        /// </summary>
        public static OrthoViewportEraseOverrule m_eraseOverrule = null;
        /// <summary>
        /// The Win32 message number for a left mouse button double-click.
        /// PreTranslateMessageHandler tests every message against it.
        /// </summary>
        const uint WM_LBUTTONDBLCLK = 0x0203;


        /// <summary>
        /// Unsubscribing with new delegate instances works because .NET removes a handler by
        /// matching its target and method, not the delegate object. The null checks make a call
        /// before Initialize harmless.
        /// </summary>
        public void Terminate()
        {
            if (m_contextMenu != null)
            {
                m_contextMenu.Popup -= new EventHandler(m_contextMenu_Popup);
                Autodesk.AutoCAD.ApplicationServices.Application.RemoveObjectContextMenuExtension(
                    Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(BlockReference)), m_contextMenu);
            }
            if (m_defaultContextMenu != null)
            {
                m_defaultContextMenu.Popup -= new EventHandler(m_defaultContextMenu_Popup);
                Autodesk.AutoCAD.ApplicationServices.Application.RemoveDefaultContextMenuExtension(m_defaultContextMenu);
            }

            // HasOverrule guards the removal, so the overrule is only removed and disposed while
            // it is still registered on Viewport.
            if (Autodesk.AutoCAD.Runtime.Overrule.HasOverrule(m_eraseOverrule, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Viewport))))
            {
                Autodesk.AutoCAD.Runtime.Overrule.RemoveOverrule(Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Viewport)), m_eraseOverrule);
                // Turns off the global overruling switch that Initialize turned on.
                Autodesk.AutoCAD.Runtime.Overrule.Overruling = false;
                m_eraseOverrule.Dispose();
                m_eraseOverrule = null;
            }

            Autodesk.AutoCAD.ApplicationServices.Core.Application.PreTranslateMessage -= PreTranslateMessageHandler;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.QuitWillStart -= new EventHandler(AcadApp_QuitWillStart);
        }

        /// <summary>
        /// Order of setup: the two menus, the viewport overrule, the message filter and quit event,
        /// then the per-document handlers. DocumentCreated covers drawings opened later, and the
        /// loop covers drawings already open.
        /// </summary>
        public void Initialize()
        {
            // Registered on the BlockReference class, so this menu only appears when a block
            // reference is right-clicked.
            m_contextMenu = new Autodesk.AutoCAD.Windows.ContextMenuExtension();
            m_contextMenu.Title = "Plant Ortho Annotate";
            m_contextMenu.Popup += new EventHandler(m_contextMenu_Popup);
            Autodesk.AutoCAD.ApplicationServices.Application.AddObjectContextMenuExtension(
                Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(BlockReference)), m_contextMenu);

            m_defaultContextMenu = new Autodesk.AutoCAD.Windows.ContextMenuExtension();
            m_defaultContextMenu.Title = LocalResources.IDS_PlantOrthoAnnotate_Annotate;
            m_defaultContextMenu.Popup += new EventHandler(m_defaultContextMenu_Popup);
            Autodesk.AutoCAD.ApplicationServices.Application.AddDefaultContextMenuExtension(m_defaultContextMenu);

            //Create a new instance of the overrule class.
            m_eraseOverrule = new OrthoViewportEraseOverrule();
            // SetCustomFilter has to be called before AddOverrule so that AutoCAD consults
            // IsApplicable for each viewport.
            m_eraseOverrule.SetCustomFilter();
            Autodesk.AutoCAD.Runtime.Overrule.AddOverrule(Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Viewport)), m_eraseOverrule, false);
            Autodesk.AutoCAD.Runtime.Overrule.Overruling = true;

            Autodesk.AutoCAD.ApplicationServices.Core.Application.PreTranslateMessage += PreTranslateMessageHandler;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.QuitWillStart += new EventHandler(AcadApp_QuitWillStart);

            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated +=
                new DocumentCollectionEventHandler(DocumentManager_DocumentCreatedHandler);
            // Drawings already open at load time never raise DocumentCreated, so they are hooked
            // here directly.
            foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                AddDocumentEventHandlers(doc);
            }
        }

        /// <summary>
        /// Stops new documents from getting handlers once AutoCAD starts shutting down.
        /// </summary>
        void AcadApp_QuitWillStart(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated -=
                new DocumentCollectionEventHandler(DocumentManager_DocumentCreatedHandler);
        }

        /// <summary>
        /// The ortho test runs only once, when the document is hooked. A drawing that is not an
        /// ortho drawing at that moment gets none of these handlers.
        /// </summary>
        private void AddDocumentEventHandlers(Document doc)
        {
            if (InternalOrthoAnnoUtils.IsOrthoDrawing(doc.Database))
            {
                doc.Editor.PromptForEntityEnding += Editor_PromptForEntityEndingHandler;
                doc.Editor.PromptForSelectionEnding += Editor_PromptForSelectionEndingHandler;
                doc.CommandWillStart += Document_CommandWillStartHandler;
                doc.CloseWillStart += Document_CloseWillStart;
            }
        }

        private void DocumentManager_DocumentCreatedHandler(object sender, DocumentCollectionEventArgs e)
        {
            AddDocumentEventHandlers(e.Document);
        }

        /// <summary>
        /// Repeats the same IsOrthoDrawing test as AddDocumentEventHandlers, so only documents that
        /// were hooked have their handlers removed.
        /// </summary>
        void Document_CloseWillStart(object sender, EventArgs e)
        {
            Document doc = sender as Document;
            if (doc != null && InternalOrthoAnnoUtils.IsOrthoDrawing(doc.Database))
            {
                doc.Editor.PromptForEntityEnding -= Editor_PromptForEntityEndingHandler;
                doc.Editor.PromptForSelectionEnding -= Editor_PromptForSelectionEndingHandler;
                doc.CommandWillStart -= Document_CommandWillStartHandler;
                doc.CloseWillStart -= Document_CloseWillStart;
            }
        }

        /// <summary>
        /// Acts on any global command name containing DDEDIT, in any case. It only acts when
        /// exactly one preselected object is an annotation; the existing workaround comment
        /// explains why the selection is then cleared.
        /// </summary>
        void Document_CommandWillStartHandler(object sender, CommandEventArgs e)
        {
            Document doc = sender as Document;
            if (doc == null)
            {
                return;
            }
            if (e.GlobalCommandName.ToUpper().Contains("DDEDIT"))
            {
                // SelectImplied().Value is null when nothing is preselected, which is why
                // impliedCount starts at zero.
                SelectionSet impliedSet = doc.Editor.SelectImplied().Value;
                int impliedCount = 0;
                if (impliedSet != null)
                {
                    impliedCount = impliedSet.Count;
                }
                if (impliedCount == 1 && AnnotationUtils.IsAnnotation(impliedSet.GetObjectIds()[0]))
                {
                    // The ddedit command stops functioning if no object is selected before it is invoked.
                    // Setting  the selection set to null can be used to work around this issue.
                    ObjectId[] dummySS = new ObjectId[0];
                    doc.Editor.SetImpliedSelection(dummySS);
                    doc.Editor.WriteMessage(LocalResources.IDS_Error_PlantOrthoAnnotate_Edit + "\n");
                }
            }
        }

        /// <summary>
        /// Case-insensitive substring match. For example, ATTEDIT, -ATTEDIT and DDEDIT all return
        /// true, and a null command name returns false.
        /// </summary>
        private bool IsAttEditingCommand(string commandName)
        {
            if (commandName == null)
            {
                return false;
            }
            else
            {
                return (commandName.ToUpper().Contains("ATTEDIT") || commandName.ToUpper().Contains("DDEDIT"));
            }
        }

        /// <summary>
        /// During an attribute editing command, an annotation picked at a single-entity prompt is
        /// dropped from the result and an error is printed instead.
        /// </summary>
        private void Editor_PromptForEntityEndingHandler(object sender, PromptForEntityEndingEventArgs e)
        {
            Editor editor = sender as Editor;
            if (editor == null)
            {
                return;
            }
            if (IsAttEditingCommand(editor.Document.CommandInProgress) && AnnotationUtils.IsAnnotation(e.Result.ObjectId))
            {
                e.RemoveSelectedObject();
                editor.WriteMessage(LocalResources.IDS_Error_PlantOrthoAnnotate_Edit + "\n");
            }
        }

        /// <summary>
        /// Only a selection of exactly one object is checked. If a user selects two objects, one of
        /// them an annotation, nothing is removed.
        /// </summary>
        private void Editor_PromptForSelectionEndingHandler(object sender, PromptForSelectionEndingEventArgs e)
        {
            Editor editor = sender as Editor;
            if (editor == null)
            {
                return;
            }
            if (IsAttEditingCommand(editor.Document.CommandInProgress) && (e.Selection.Count == 1) &&
                AnnotationUtils.IsAnnotation(e.Selection.GetObjectIds()[0]))
            {
                e.Remove(0);
                editor.WriteMessage(LocalResources.IDS_Error_PlantOrthoAnnotate_Edit + "\n");
            }
        }

        /// <summary>
        /// Filters raw window messages so that double-clicking a preselected ortho annotation does
        /// not start an edit. Any other message, or a double-click while a command runs, is left
        /// alone.
        /// </summary>
        private void PreTranslateMessageHandler(object sender, PreTranslateMessageEventArgs e)
        {
            if (e.Message.message != WM_LBUTTONDBLCLK)
            {
                return;
            }
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            // CommandInProgress is an empty string when AutoCAD is idle, so a non-empty value
            // means a command is already running.
            if (doc.CommandInProgress.Length > 0)
            {
                return;
            }

            // The handle is cast to int for IsDrawingPane. Double-clicks outside the drawing area,
            // such as in palettes or dialogs, are not filtered.
            if (Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.IsDrawingPane((int)e.Message.hwnd))
            {
                SelectionSet impliedSet = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied().Value;
                // Only a single preselected object is examined. This uses
                // OrthoAnnotationUtils.IsOrthoAnnotationType, not the AnnotationUtils.IsAnnotation
                // test used by the editor handlers.
                if ((impliedSet == null) || (impliedSet.Count != 1))
                {
                    return;
                }
                if (OrthoAnnotationUtils.IsOrthoAnnotationType(impliedSet[0].ObjectId))
                {
                    doc.Editor.WriteMessage(LocalResources.IDS_Error_PlantOrthoAnnotate_Edit + "\n");
                    // Marking the message as handled stops AutoCAD from processing the
                    // double-click any further.
                    e.Handled = true;
                }
            }
        }


        /// <summary>
        /// AutoCAD context sensitive menu to place Annotation template
        /// </summary>
        private void m_contextMenu_Popup(object sender, EventArgs e)
        {
            // The same extension object is reused for every popup, so items from the last
            // right-click are cleared first. Every early return below therefore leaves an empty
            // menu.
            m_contextMenu.MenuItems.Clear();

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // display nothing if not a plant ortho drawing
            if (!Dwg2dDbx.IsDwg2dSheetDwg(db))
            {
                return;
            }

            SelectionSet impliedSet = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied().Value;
            // The menu is built only when exactly one object is preselected; otherwise it stays
            // empty.
            if ((impliedSet == null) || (impliedSet.Count != 1))
            {
                return;
            }
            ObjectId orthoObjectId = impliedSet[0].ObjectId;

            try
            {
                // The sheet comes from the picked object's own database, not from the active
                // document.
                IDwgSheet sheet = Dwg2dDbx.GetSheet(orthoObjectId.Database);
                if (sheet != null)
                {
                    // A block reference with no linked model object produces no menu items.
                    MdObjectId modelObjectId = sheet.GetModelObjectId(orthoObjectId);
                    if (modelObjectId.IsNull)
                    {
                        return;
                    }
                    // The static fields change only after a linked model object has been found, so
                    // an earlier return keeps the values from the last successful popup.
                    m_currentSheet = sheet;
                    m_currentOrthoObjectId = orthoObjectId;

                    string currentStandard;
                    // The second argument is false; currentStandard is filled in but not used
                    // afterwards.
                    StringCollection stylesCollection = PlantOrthoAnnotation.GetAnnotationStyles(modelObjectId, false, out currentStandard);

                    Autodesk.AutoCAD.Windows.MenuItem mRootItem = new Autodesk.AutoCAD.Windows.MenuItem(
                        LocalResources.IDS_PlantOrthoAnnotate_Annotate);
                    m_contextMenu.MenuItems.Add(mRootItem);
                    // With no styles, the Annotate root item still appears, but dimmed and with no
                    // children.
                    if ((stylesCollection == null) || (stylesCollection.Count == 0))
                    {
                        mRootItem.Enabled = false;
                        return;
                    }

                    DataLinksManager dataLinkManager = null;
                    string className = string.Empty;
                    string classNameString = string.Empty;
                    // The class name is looked up through the Piping project part's data links. If
                    // any step yields nothing, className stays empty and no header is shown.
                    Project pipingProject = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"];
                    if (pipingProject != null)
                    {
                        dataLinkManager = pipingProject.DataLinksManager;
                        if (dataLinkManager != null)
                        {
                            className = dataLinkManager.GetObjectClassname(modelObjectId.PrjObjectId);
                            if (!string.IsNullOrEmpty(className))
                            {
                                // If the scope table has no localized entry, the raw class name is
                                // shown instead.
                                if (!pipingProject.OwnerPlantProject.GetStringTableReader().FindLocalizedString(
                                    AppStringTableReader.StringTableType.ScopeTableDef, className, ref classNameString))
                                {
                                    classNameString = className;
                                }
                            }
                        }
                    }

                    // display a dimmed (disabled) header indicating the object selected
                    if (!string.IsNullOrEmpty(classNameString))
                    {
                        Autodesk.AutoCAD.Windows.MenuItem mHeader = new Autodesk.AutoCAD.Windows.MenuItem(classNameString);
                        mHeader.Enabled = false;
                        mRootItem.MenuItems.Add(mHeader);
                    }

                    // create two lists (one for styles with matching geometry)
                    StringCollection ocStyles = new StringCollection();
                    StringCollection mcgStyles = new StringCollection();
                    // Without a data links manager or a class name, geometry cannot be checked, so
                    // every style goes into the plain list.
                    if ((dataLinkManager == null) || string.IsNullOrEmpty(className))
                    {
                        ocStyles = stylesCollection;
                    }
                    else
                    {
                        // The document is locked because resolving styles and inspecting their
                        // geometry reads the drawing database from a menu event.
                        using (DocumentLock dlock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                        {
                            foreach (string styleName in stylesCollection)
                            {
                                bool entityMatchesStyle = false;
                                // A style whose lookup or geometry check throws is treated as not
                                // matching and lands in the plain list.
                                try
                                {
                                    ObjectId styleObjectId = StyleUtils.GetStyleIdFromName(styleName, true, true);
                                    if (!styleObjectId.IsNull)
                                    {
                                        entityMatchesStyle = StyleUtils.StyleContainsGeometry(styleObjectId, className, dataLinkManager);
                                    }
                                }
                                catch
                                {
                                }
                                if (entityMatchesStyle)
                                {
                                    mcgStyles.Add(styleName);
                                }
                                else
                                {
                                    ocStyles.Add(styleName);
                                }
                            }
                        }
                    }

                    // Plain styles come first, directly under the Annotate item and after the
                    // dimmed class header.
                    foreach (string styleName in ocStyles)
                    {
                        Autodesk.AutoCAD.Windows.MenuItem mSubItem = new Autodesk.AutoCAD.Windows.MenuItem(styleName);
                        mRootItem.MenuItems.Add(mSubItem);
                        mSubItem.Click += new EventHandler(mSubItem_Click);
                    }

                    // Styles whose geometry matches the selected class follow after a separator
                    // (an item with empty text) and a dimmed location header. For example, styles
                    // A and B where only B matches give: header, A, separator, location header, B.
                    if (mcgStyles.Count > 0)
                    {
                        mRootItem.MenuItems.Add(new Autodesk.AutoCAD.Windows.MenuItem(""));
                        Autodesk.AutoCAD.Windows.MenuItem mHeader = new Autodesk.AutoCAD.Windows.MenuItem(
                            LocalResources.IDS_Context_Menu_Location);
                        mHeader.Enabled = false;
                        mRootItem.MenuItems.Add(mHeader);

                        foreach (string styleName in mcgStyles)
                        {
                            mHeader = new Autodesk.AutoCAD.Windows.MenuItem(styleName);
                            mRootItem.MenuItems.Add(mHeader);
                            mHeader.Click += new EventHandler(mSubItem_Click);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// AutoCAD default context sensitive menu to place Annotation template
        /// </summary>
        private void m_defaultContextMenu_Popup(object sender, EventArgs e)
        {
            // Builds the menu shown when nothing is selected. It has a location group at the top,
            // with styles whose geometry matches their model class, and an Other section below,
            // with one submenu per model class holding the rest.
            m_defaultContextMenu.MenuItems.Clear();

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            try
            {
                // Any drawing without a sheet gets an empty default menu. Exceptions thrown while
                // building the menu are swallowed by the outer catch, which leaves whatever items
                // were already added.
                IDwgSheet sheet = Dwg2dDbx.GetSheet(db);
                if (sheet != null)
                {
                    m_currentSheet = sheet;
                    m_currentOrthoObjectId = ObjectId.Null;     // this is not associated with a particular ortho object

                    string instrumentationStr = "Instrument";
                    string pipingStr = "PipeRunComponent";
                    // Create a context menu for each modelObjectId type. We should maintain the same order.
                    Dictionary<string, string> contextMenuModelObjTypes = new Dictionary<string, string>();
                    contextMenuModelObjTypes.Add("Equipment", LocalResources.IDS_Context_Menu_Equipment);
                    contextMenuModelObjTypes.Add(instrumentationStr, LocalResources.IDS_Context_Menu_Instrumentation);
                    contextMenuModelObjTypes.Add(pipingStr, LocalResources.IDS_Context_Menu_Piping);
                    contextMenuModelObjTypes.Add("SteelStructure", LocalResources.IDS_Context_Menu_Structural);

                    // Get styles for all model classes.
                    Dictionary<string, StringCollection> stylesCollectionDic = new Dictionary<string, StringCollection>();
                    foreach (KeyValuePair<string, string> kvp in contextMenuModelObjTypes)
                    {
                        string modelClass = kvp.Key;

                        // Don't allow place the Instruments as default general annotation since they should be anchored to Tubes. Only add styles for other models.
                        bool findPartMCstyles = string.Compare(modelClass, instrumentationStr, StringComparison.Ordinal) != 0;
                        // The third argument is false only for the Instrument class, which matches
                        // the existing comment about keeping Instruments anchored. Classes that
                        // return no styles are left out of stylesCollectionDic.
                        StringCollection styles = PlantOrthoAnnotation.GetAnnotationStyles(modelClass, false, findPartMCstyles, true);
                        if (styles != null && styles.Count > 0)
                        {
                            stylesCollectionDic[modelClass] = styles;
                        }
                    }

                    // Don't display the menu if there are no styles for any model class
                    if (stylesCollectionDic.Count == 0)
                    {
                        return;
                    }

                    // Collects, per model class, the styles that did not go into the location
                    // group. These become the submenus under Other.
                    Dictionary<string, StringCollection> remainingStylesCollectionDic = new Dictionary<string, StringCollection>();
                    Autodesk.AutoCAD.Windows.MenuItem tmpMenuItem;
                    // display a dimmed (disabled) header indicating the object selected
                    tmpMenuItem = new Autodesk.AutoCAD.Windows.MenuItem(LocalResources.IDS_Context_Menu_Location);
                    tmpMenuItem.Enabled = false;
                    m_defaultContextMenu.MenuItems.Add(tmpMenuItem);

                    // Without the Piping data links manager, no geometry check runs. Every style
                    // then counts as remaining, and the location group holds only its header.
                    DataLinksManager dataLinkManager = null;
                    Project pipingProject = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"];
                    if (pipingProject != null)
                    {
                        dataLinkManager = pipingProject.DataLinksManager;
                    }
                    using (DocumentLock dlock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        // Separator rule: the first class to produce a matching style adds no
                        // separator, and each later class adds one before its first match. For
                        // example, with matches only in Piping and SteelStructure, the result is
                        // header, Piping styles, separator, SteelStructure styles.
                        bool isFirstGroup = true;
                        // Create independent menu items for styles containing graphics of the relative model type
                        foreach (KeyValuePair<string, StringCollection> kvp in stylesCollectionDic)
                        {
                            StringCollection stylesCollection = kvp.Value;
                            if (stylesCollection != null)
                            {
                                string modelClass = kvp.Key;
                                StringCollection remainingStylesCollection = new StringCollection();
                                // Set only for the Piping class, and only when the Instrument
                                // class has styles. Any Piping style also found in the Instrument
                                // list is then skipped entirely: it appears neither in the
                                // location group nor under Other.
                                StringCollection styleCheckForPipingContainsInstruments = string.Compare(modelClass, pipingStr, StringComparison.Ordinal) == 0 && stylesCollectionDic.ContainsKey(instrumentationStr) ? stylesCollectionDic[instrumentationStr] : null;
                                bool isFirstItemInGroup = true;
                                foreach (string styleName in stylesCollection)
                                {

                                    // Piping model class contains styles for Instrument model class too, but it shouldn't be there - remove it
                                    if (styleCheckForPipingContainsInstruments != null && styleCheckForPipingContainsInstruments.Contains(styleName))
                                    {
                                        continue;
                                    }

                                    bool entityMatchesStyle = false;   
                                    if (dataLinkManager != null)
                                    {
                                        try
                                        {
                                            // The style's own class is preferred. When it has
                                            // none, the model class of the current group is used
                                            // for the geometry check.
                                            string modelDefClass = StyleUtil.GetClassFromStyleType(styleName, StyleType.General, false, false);
                                            if (string.IsNullOrEmpty(modelDefClass))
                                            {
                                                modelDefClass = modelClass;
                                            }
                                            ObjectId styleObjectId = StyleUtils.GetStyleIdFromName(styleName, true, true);
                                            if (!styleObjectId.IsNull)
                                            {
                                                entityMatchesStyle = StyleUtils.StyleContainsGeometry(styleObjectId, modelDefClass, dataLinkManager);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    if (entityMatchesStyle)
                                    {
                                        if (isFirstGroup)
                                        {
                                            isFirstGroup = false;
                                            // Don't add a separator before the first group is added
                                            isFirstItemInGroup = false;
                                        }
                                        else if (isFirstItemInGroup)
                                        {
                                            // Insert a separator before the first item is added
                                            isFirstItemInGroup = false;
                                            m_defaultContextMenu.MenuItems.Add(new Autodesk.AutoCAD.Windows.MenuItem(""));
                                        }

                                        tmpMenuItem = new Autodesk.AutoCAD.Windows.MenuItem(styleName);
                                        m_defaultContextMenu.MenuItems.Add(tmpMenuItem);
                                        tmpMenuItem.Click += new EventHandler(mSubItem_Click);
                                    }
                                    else
                                    {
                                        remainingStylesCollection.Add(styleName);
                                    }
                                }

                                // A class whose styles all matched gets no entry in the remaining
                                // dictionary, so its Other submenu is disabled below.
                                if (remainingStylesCollection.Count > 0)
                                {
                                    remainingStylesCollectionDic[modelClass] = remainingStylesCollection;
                                }
                            }
                        }
                    }

                    // Add a separator
                    m_defaultContextMenu.MenuItems.Add(new Autodesk.AutoCAD.Windows.MenuItem(""));
                    // The separator and the dimmed Other header are added even when no style is
                    // left over.
                    tmpMenuItem = new Autodesk.AutoCAD.Windows.MenuItem(LocalResources.IDS_Context_Menu_Other);
                    tmpMenuItem.Enabled = false;
                    m_defaultContextMenu.MenuItems.Add(tmpMenuItem);

                    // Add the remaining submenus
                    foreach (KeyValuePair<string, string> kvp in contextMenuModelObjTypes)
                    {
                        string modelClass = kvp.Key;
                        StringCollection remainingStyles;
                        // TryGetValue leaves remainingStyles null for a class with no leftover
                        // styles, including a class that had no styles at all.
                        remainingStylesCollectionDic.TryGetValue(modelClass, out remainingStyles);

                        // Create a menu for the model type (Piping, Structual, Instrumentation, Equipment) and an item for each style
                        tmpMenuItem = new Autodesk.AutoCAD.Windows.MenuItem(kvp.Value);
                        m_defaultContextMenu.MenuItems.Add(tmpMenuItem);
                        // Every one of the four model classes gets a submenu entry, in the order
                        // of contextMenuModelObjTypes. Classes with nothing to offer are shown
                        // dimmed.
                        if (remainingStyles == null)
                        {
                            tmpMenuItem.Enabled = false;
                        }
                        else
                        {
                            // Add a submenu item
                            foreach (string styleName in remainingStyles)
                            {
                                Autodesk.AutoCAD.Windows.MenuItem tmpSubmenuItem = new Autodesk.AutoCAD.Windows.MenuItem(styleName);
                                tmpMenuItem.MenuItems.Add(tmpSubmenuItem);
                                tmpSubmenuItem.Click += new EventHandler(mSubItem_Click);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handle menu item click event
        /// set the bOkToPlace flag
        /// call command to place annotation
        /// </summary>
        private void mSubItem_Click(object sender, EventArgs e)
        {
            // Shared by all style items of both menus, so the style is identified only by the
            // clicked item's text.
            Autodesk.AutoCAD.Windows.MenuItem mSubItem = sender as Autodesk.AutoCAD.Windows.MenuItem;
            if (mSubItem == null)
            {
                return;
            }
            // These two fields are set before the command string is queued, so they hold the
            // chosen style by the time PLANTORTHOMENUANNOTATE runs.
            m_currentAnnotationFormat = mSubItem.Text;
            m_bOkToPlaceAnnotation = true;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The two cancel characters end any active command, so the annotate command starts
            // from a clean command line.
            doc.SendStringToExecute("\x03\x03", true, false, false);
            doc.SendStringToExecute("_.PLANTORTHOMENUANNOTATE\r", true, false, false);
        }
    }

    /// <summary>
    /// Erase overrule is invoked for both manual and automatic viewport erase 
    /// cases.
    ///
    /// </summary>
    public class OrthoViewportEraseOverrule : ObjectOverrule
    {
        /// <summary>
        /// Applicability test function is a required part of overrule functionality
        /// In our case it simply returns true because we are overruling Erase function for
        /// all the objects for which we have registered.
        ///
        /// </summary>
        public override bool IsApplicable(Autodesk.AutoCAD.Runtime.RXObject overruledSubject)
        {
            // Registration in Initialize is limited to the Viewport class, so returning true
            // applies the overrule to every viewport.
            return true;
        }


        /// <summary>
        /// Function checks if the overruling is necessary and implements appropriate response.
        /// In our case we check for certain condition which make this overrule 
        /// irrelevant and exit by calling the respective function in the parent class.
        /// Otherwise the appropriate action is taken.
        ///
        /// </summary>
        public override void Erase(DBObject dbObject, bool erasing)
        {
            // Every exception is swallowed. A failure after ValidateEraseContext succeeds
            // therefore ends without base.Erase being called.
            try
            {
                // Unerase requests, where erasing is false, always pass straight through to the
                // default behaviour.
                if (!erasing)
                {
                    base.Erase(dbObject, erasing);
                    return;
                }

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // While PLANTORTHODELETE is running, the overrule returns without calling
                // base.Erase, so it does not forward the viewport erase itself.
                if (doc != null && string.Compare(doc.CommandInProgress, "PLANTORTHODELETE", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return;
                }

                IDwgSheetDef dwgSheetDef;
                // For a viewport that belongs to a named view of this ortho drawing, the erase is
                // not forwarded. Its sheet and view names are stored in Commands.Settings instead.
                // Any other viewport is erased normally at the else branch.
                if (ValidateEraseContext(dbObject.Id, doc, out dwgSheetDef))
                {
                    IDwgSheet sheet = Dwg2dDbx.GetSheet(doc.Database);
                    Commands.Settings.dwgSheetName = doc.Name;

                    string viewName = sheet.GetViewName(dbObject.Id);
                    Commands.Settings.dwgViewName = viewName;

                    // The view name is queued in ErasingViewNames only when the sheet definition
                    // also knows that view. Otherwise only the Settings names are updated.
                    if (!string.IsNullOrEmpty(viewName) && dwgSheetDef != null && UIUtils.DoesViewNameExistInDwgSheet(dwgSheetDef, viewName))
                    {
                        // When user delete a view in Ortho drawing in AutoCAD, simulate force delete for this view
                        Commands.ErasingViewNames.Add(viewName);
                    }
                }
                else
                {
                    base.Erase(dbObject, erasing);
                }
            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// Returns true only when the viewport is not already effectively erased, an ortho project
        /// part is loaded, the drawing name resolves to a sheet definition, and the sheet gives the
        /// viewport a non-empty view name. dwgSheetDef may be filled in even when the result is
        /// false.
        /// </summary>
        private bool ValidateEraseContext(Autodesk.AutoCAD.DatabaseServices.ObjectId viewportId, Document doc, out IDwgSheetDef dwgSheetDef)
        {
            dwgSheetDef = null;
            // A viewport that is already effectively erased returns false, so Erase forwards it to
            // base.Erase.
            if (viewportId.IsEffectivelyErased)
            {
                return false;
            }

            if (UIUtils.OrthoProjectPart != null && UIUtils.GetDwgSheetFromOrthoDrawingName(doc.Name, out dwgSheetDef))
            {
                IDwgSheet sheet = Dwg2dDbx.GetSheet(doc.Database);
                // A viewport without a view name, such as one not created for an ortho view, is
                // not treated as an ortho view.
                if (sheet != null && !string.IsNullOrEmpty(sheet.GetViewName(viewportId)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
