/*
 * Places and updates Ortho bill-of-materials tables in drawing templates, with every command run
 * through RunImp, which takes the active document, checks that a project is open and turns
 * exceptions into command-line text. Placing requires a .dwt document and makes paper space active
 * for the duration. It then gets the BOM configuration from the drawing or else from the project,
 * lets the user pick a table type, places new tables and erases the old ones of that type.
 * Updating walks every paper-space layout block and refreshes its tables, reporting AutoCAD errors
 * per layout and moving on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text;
using System.ComponentModel;

// AutoCAD
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

// C3D project utility
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.Utilities;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PnIDObjectsMgd;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.Drawings2d;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public static class PlantOrthoBOMTemplateCommand
    {
        private static class CommandTools
        {
            /// <summary>
            /// Strings are looked up by id through this manager, keyed on the outer class type.
            /// </summary>
            private static System.Resources.ResourceManager m_rm = new System.Resources.ResourceManager(typeof(PlantOrthoBOMTemplateCommand));

            /// <summary>
            /// Carries a message meant for the user, which RunImp writes out; inside CommandTools
            /// this name hides System.Exception, so a bare Exception here means this type.
            /// </summary>
            public class Exception : System.Exception
            {
                public Exception(string message) : base(message) { }
            }

            public static void EraseObjects(IList<ObjectId> objects, bool openErased, bool forceOpenOnLockedLayers)
            {
                // A null or empty list is a no-op, which also guards the objects[0] access below.
                if (objects == null || objects.Count == 0)
                {
                    return;
                }

                // One transaction from the first id's database opens every id, so all ids must
                // belong to that database.
                var database = objects[0].Database;
                using (var tr = database.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (var id in objects)
                    {
                        // forceOpenOnLockedLayers lets callers erase entities on locked layers;
                        // the IsErased check leaves an already erased object as it is.
                        var dbObject = tr.GetObject(id, OpenMode.ForWrite, openErased, forceOpenOnLockedLayers);
                        if (!dbObject.IsErased)
                        {
                            dbObject.Erase();
                        }
                    }

                    tr.Commit();
                }
            }

            /// <summary>
            /// Layout block ids are collected inside a read-only transaction and the visitor is
            /// called only after it closes, so the visitor can open those records in its own
            /// transactions.
            /// </summary>
            public static void ForEachLayoutBTR(Database db, Func<ObjectId, bool> visitor)
            {
                List<ObjectId> layoutBtrIds = new List<ObjectId>();

                using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary layoutDict = tr.GetObject(db.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                    foreach (DBDictionaryEntry e in layoutDict)
                    {
                        Layout layout = tr.GetObject(e.Value, OpenMode.ForRead) as Layout;
                        BlockTableRecord btr = tr.GetObject(layout.BlockTableRecordId, OpenMode.ForRead) as BlockTableRecord;

                        // The layout dictionary also lists the Model layout; this test keeps only
                        // paper-space layout blocks, so model space is never visited.
                        if (SymbolUtilityServices.IsBlockLayoutName(btr.Name))
                        {
                            layoutBtrIds.Add(btr.ObjectId);
                        }
                    }
                }

                // Every collected id is visited; the visitor's bool result is not consulted.
                layoutBtrIds.ForEach(id =>
                {
                    visitor(id);
                });
            }

            public static OrthoProject GetOrthoProjectPart()
            {
                var orthoPart = PlantApplication.ProjectPart("Ortho") as OrthoProject;
                if (orthoPart == null)
                    throw new Exception(GetString("IDS_PLANTORTHOBOMTEMPLATE_NO_ORTHO_PROJECT_PART"));
                return orthoPart;
            }

            public static string GetString(string id)
            {
                return m_rm.GetString(id);
            }

            /// <summary>
            /// Classification is by file extension only, via HasDwtExtension.
            /// </summary>
            public static bool IsTemplateDocName(string name)
            {
                return PathUtilities.HasDwtExtension(name);
            }

            public static void RequireCurrentProject()
            {
                if (PlantApplication.CurrentProject == null)
                    throw new Exception(GetString("IDS_PLANTORTHOBOMTEMPLATE_NO_CURRENT_PROJECT"));
            }

            /// <summary>
            /// Throws with the document name formatted into the message unless the name has a .dwt
            /// extension.
            /// </summary>
            public static void RequireTemplateDocument(Document doc)
            {
                string name = doc.Name;
                if (IsTemplateDocName(name))
                    return;

                throw new Exception(String.Format(GetString("IDS_PLANTORTHOBOMTEMPLATE_NOT_TEMPLATE_DOCUMENT"), name));
            }

            public static void WriteMessage(Document doc, string message)
            {
                // The leading newline keeps the message off the current prompt line.
                doc.Editor.WriteMessage(string.Format("\n{0}", message));
            }
        }

        /// <summary>
        /// Chooses the BOM configuration for a command: the drawing's stored copy when it has a
        /// definition, otherwise the project configuration. OrthoConfigFilePath is the document
        /// name in the first case and the project config file in the second. Dispose does nothing;
        /// using only scopes the lifetime.
        /// </summary>
        private class ConfigTool : IDisposable
        {
            public ConfigTool(Document doc,bool bSaveToDb)
            {
                Database db = doc.Database;
                OrthoBOMConfig = PlantOrthoBOM.ReadConfigFromDwg(db);
                OrthoConfigFilePath = doc.Name;
                // A stored config without a definition counts as absent and falls back to the
                // project.
                if (OrthoBOMConfig == null || OrthoBOMConfig.orthoConfigDefinition == null)
                {
                    OrthoBOMConfig = PlantOrthoBOM.GetProjectConfig();
                    OrthoConfigFilePath = PlantOrthoBOM.GetProjectConfigFile();
                    if (OrthoBOMConfig == null || OrthoBOMConfig.orthoConfigDefinition == null)
                    {
                        // This is a plain System.Exception, which RunImp reports by its message.
                        throw new System.Exception("Unable to read config file.");
                    }

                    // Only the fallback path writes to the drawing, so a config read from the
                    // drawing is never rewritten.
                    if (bSaveToDb)
                    {
                        PlantOrthoBOM.WriteConfigToDwg(OrthoBOMConfig, db);
                    }
                }
            }

            public PlantOrthoBOMConfig OrthoBOMConfig
            {
                get;
                set;
            }

            /// <summary>
            /// Non-null right after construction succeeds, because the constructor throws
            /// otherwise.
            /// </summary>
            public Autodesk.ProcessPower.Iso.Config.IsoConfigDefinition OrthoConfigDefnition
            {
                get
                {
                    return OrthoBOMConfig.orthoConfigDefinition;
                }
            }

            public string OrthoConfigFilePath
            {
                get;
                set;
            }

            public void Dispose() { }
        }

        public static void RunPlaceTemplate()
        {
            RunImp(
                (doc) =>
                {
                    CommandTools.RequireTemplateDocument(doc);
                    // If model space was active it is restored when this block ends, including on
                    // an exception.
                    using (new PaperSpaceSwitcher())
                    {
                        using (var configTool = new ConfigTool(doc,bSaveToDb:true))
                        {
                            Autodesk.ProcessPower.Iso.Data.TableType tableType;
                            if(! PlantOrthoBOM.SelectBOMType(configTool.OrthoConfigDefnition, out tableType))
                            {
                                // Selection is canceled.
                                return;
                            }
                            ObjectId paperSpaceId = SymbolUtilityServices.GetBlockPaperSpaceId(doc.Database);
                            Dictionary<Autodesk.ProcessPower.Iso.Data.TableType, List<ObjectId>> dictExistingTables = new Dictionary<Autodesk.ProcessPower.Iso.Data.TableType, List<ObjectId>>();
                            // GetExistingTables groups the paper-space tables by type into
                            // dictExistingTables; only the selected type's group is used, and
                            // TryGetValue leaves the list null when that type has none.
                            List<ObjectId> exisitngPaperSpaceTables = PlantOrthoBOM.GetExistingTables(paperSpaceId,dictExistingTables, configTool.OrthoConfigDefnition);
                            exisitngPaperSpaceTables = null;

                            dictExistingTables.TryGetValue(tableType,out exisitngPaperSpaceTables);
                            // An existing table of the chosen type on a locked layer stops the
                            // command before anything is placed, so the drawing is unchanged in
                            // that case.
                            if(exisitngPaperSpaceTables!=null && exisitngPaperSpaceTables.Count > 0 && 
                                PlantOrthoBOM.HasEntityOnLockedLayer(exisitngPaperSpaceTables))
                            {
                                doc.Editor.WriteMessage(string.Format("\n{0}", CommandTools.GetString("IDS_PLANTORTHOBOMTEMPLATE_PLACETEMPLATE_EXISTING_ON_LOCKED_LAYER")));
                                return;
                            }
                            List<ObjectId> newTables= PlantOrthoBOM.PlaceBOMTemplateCore(tableType,
                                doc, configTool.OrthoBOMConfig, bTemplate:true);
                            // Erasing happens only when new tables were placed and old ones of the
                            // same type exist.
                            if (newTables== null || newTables.Count == 0 || exisitngPaperSpaceTables == null || exisitngPaperSpaceTables.Count == 0)
                                return;

                            // The catch takes any exception type; the flag carries the failure out
                            // so the cleanup of new tables runs outside it.
                            var faultedDeletion = false;
                            try
                            {
                                CommandTools.EraseObjects(exisitngPaperSpaceTables,openErased:false,forceOpenOnLockedLayers:true); // Remove existing BOM tables from paperspace.
                            }
                            catch
                            {
                                doc.Editor.WriteMessage(string.Format("\n{0}", CommandTools.GetString("IDS_PLANTORTHOBOMTEMPLATE_FAILED_TO_REMOVE_EXISTING_TABLE")));
                                faultedDeletion = true;
                            }

                            if (faultedDeletion)
                            {
                                CommandTools.EraseObjects(newTables, openErased: false, forceOpenOnLockedLayers: true);// Remove the new tables so that things look consistent from a user's persepective.
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Unlike placement, this neither requires a .dwt document nor switches spaces, and
        /// bSaveToDb false leaves the drawing's stored config untouched.
        /// </summary>
        public static void RunUpdateTemplate()
        {
            RunImp(
                (doc) =>
                {
                    Database db = doc.Database;
                    using (var configTool = new ConfigTool(doc,bSaveToDb:false))
                    {
                        CommandTools.WriteMessage(doc, String.Format("Updating all paper-space layouts with configuration stored in {0}",
                            configTool.OrthoConfigFilePath));
                        PlantOrthoBOMTemplateCommand.RunUpdateTemplateCore(db, configTool.OrthoBOMConfig, bTemplate: true);
                    }
                });
        }

        /// <summary>
        /// Only AutoCAD runtime exceptions are caught per layout and reported, so later layouts
        /// still update; other exception types leave the walk.
        /// </summary>
        public static void RunUpdateTemplateCore(Database db, PlantOrthoBOMConfig config, bool bTemplate)
        {
            CommandTools.ForEachLayoutBTR(db, (btrId) =>
            {
                try
                {
                    PlantOrthoBOM.UpdateTemplates(btrId, config, bTemplate);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    // Only the database is passed in, so errors go to the active document; with
                    // none active the error is dropped.
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    if (doc != null)
                    {
                        doc.Editor.WriteMessage("\n" + string.Format(LocalResources.IDS_PLANTORTHOBOM_PLACEBOM_DRAWINGERROROCCURRED, ex.Message));
                    }
                }
                return true;
            });
        }

        /// <summary>
        /// Makes paper space active for its lifetime and records whether it switched, so Dispose
        /// returns to model space only if model space was active at construction.
        /// </summary>
        private class PaperSpaceSwitcher : IDisposable
        {
            private bool m_restoreModelSpace = false;

            public PaperSpaceSwitcher()
            {
                // Already in paper space: nothing to switch and nothing to restore.
                if (!UIUtils.IsMSpaceActive())
                    return;

                var outcome = CommonUIUtils.acedPspace();
                // A failed switch throws from the constructor, so the using block never gets an
                // object and no Dispose runs.
                if (outcome != ErrorStatus.OK)
                    throw new CommandTools.Exception(
                        string.Format(CommandTools.GetString("IDS_PLANTORTHOBOMTEMPLATE_FAILED_PAPER_SPACE_SWITCH"), outcome.ToString()));
                m_restoreModelSpace = true;
            }

            public void Dispose()
            {
                if (!m_restoreModelSpace)
                    return;

                // A failed switch back is not raised as an exception here, so an exception already
                // leaving the using block is not replaced.
                var outcome = CommonUIUtils.acedMspace();
                if (outcome != ErrorStatus.OK)
                {
                    string.Format(CommandTools.GetString("IDS_PLANTORTHOBOMTEMPLATE_FAILED_MODEL_SPACE_SWITCH"), outcome.ToString());
                }
            }
        }

        /// <summary>
        /// Fetches the active document, checks that a current project exists, then runs the command
        /// body; a missing project, a non-template document or a failed paper-space switch each end
        /// the command with one line of text.
        /// </summary>
        private static void RunImp(Action<Document> docAction)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            try
            {
                CommandTools.RequireCurrentProject();
                docAction(doc);
            }
            catch (CommandTools.Exception x)
            {
                // CommandTools.Exception messages reach the command line; any other exception
                // message is reported below.
                CommandTools.WriteMessage(doc, x.Message);
            }
            catch (System.Exception x)
            {
                // Without an active document there is nowhere to write, so the message is dropped.
                if (doc != null)
                    CommandTools.WriteMessage(doc, x.Message);
            }
        }
    } // class PlantOrthoBOMTemplateCommand
} // namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
