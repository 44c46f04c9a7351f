using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;

using Autodesk.ProcessPower.DataLinks;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Validation;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// Class that will handle executing various validation actions
    /// </summary>
    class Actions
    {
        /// <summary>
        /// This method is called from the window to execute the given action
        /// </summary>
        /// <param name="dlm"> DataLinksManager object that is passed in for CrossDrawing</param>
        /// <param name="nActionCode"> Action that needs to be executed </param>
        /// <param name="oError"> ValidationError Object that needs to be checked against </param>
        /// <returns> boolean if successful, </returns>
        public static bool Execute(DataLinksManager dlm, ValidationAction.ActionCode nActionCode, ValidationError oError)
        {
            // Codes not listed below return false. kUnassigned and kIgnore count as success
            // without touching the drawing.
            bool bRetVal = false;
            switch (nActionCode)
            {
                case ValidationAction.ActionCode.kClassify: bRetVal = ClassifyEntity(oError.ObjectId); break;
                case ValidationAction.ActionCode.kErase: bRetVal = EraseEntity(dlm, oError.ObjectId); break;
                case ValidationAction.ActionCode.kFix: bRetVal = FixError(dlm, oError); break;
                case ValidationAction.ActionCode.kUnassigned: bRetVal = true; break;
                case ValidationAction.ActionCode.kIgnore: bRetVal = true; break;
            }

            return bRetVal;
        }

        /// <summary>
        /// Classify an entity in current drawing 
        /// </summary>
        /// <param name="PpObjectId">PpObjectId passed in for CrossDrawing</param>
        /// <returns>boolean to confirm the success or failure of the operation</returns>
        private static  bool ClassifyEntity(PpObjectId PpObjectId)
        {
            return false;
        }

        /// <summary>
        /// Erases an entity from the drawing
        /// </summary>
        /// <param name="oDataLinksManager">fully initialized DataLinks Manager, required for crossdrawing</param>
        /// <param name="PpObjId">PpObjectId required for crossdrawing</param>
        /// <returns></returns>
        private static  bool EraseEntity(DataLinksManager oDataLinksManager, PpObjectId PpObjId)
        {
            // With no DataLinksManager nothing is erased and the result is still true. Any caught
            // exception turns the result to false.
            bool retval = true;
            if (oDataLinksManager != null)
            {
                try
                {
                    // The object may live in a drawing other than the active one, so its database
                    // comes from the PpObjectId and not from the active document.
                    Database oDatabase = oDataLinksManager.GetDrawing(PpObjId);
                    ObjectId acObjId = oDataLinksManager.MakeAcDbObjectId(PpObjId);

                    using (Transaction acTransaction = oDatabase.TransactionManager.StartTransaction())
                    {
                        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

                        // Before the erase, the entity is dropped from the active document's
                        // pickfirst selection so that selection never holds an erased id. The
                        // other preselected ids stay selected.
                        PromptSelectionResult psr = ed.SelectImplied();
                        // When nothing is preselected the status is not OK and the selection is
                        // left alone.
                        if (psr.Status == PromptStatus.OK && psr.Value != null)
                        {
                            SelectionSet selSet = psr.Value;
                            List<ObjectId> ids = new List<ObjectId>();
                            foreach (ObjectId id in selSet.GetObjectIds())
                            {
                                if (!id.Equals(acObjId))
                                {
                                    ids.Add(id);
                                }
                            }

                            ObjectId[] selIds = ids.ToArray();
                            ed.SetImpliedSelection(selIds);
                        }

                        //Erase the entity
                        acTransaction.GetObject(acObjId, OpenMode.ForWrite).Erase();

                        //commit the transaction
                        acTransaction.Commit();
                    }

                    // Redraws after the commit so the erased entity disappears from the screen.
                    Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
                }
                catch (Autodesk.AutoCAD.Runtime.Exception excep)
                {
                    // Only a locked-layer failure writes a message to the command line; other
                    // runtime errors fail without a message.
                    if (excep.ErrorStatus == Autodesk.AutoCAD.Runtime.ErrorStatus.IsLocked)
                    {
                        //get the document editor
                        Editor oEditor = Application.DocumentManager.MdiActiveDocument.Editor;

                        oEditor.WriteMessage("\n");
                        oEditor.WriteMessage(Autodesk.ProcessPower.PnIDDwgValidation.LocalResources.IDS_WARNING_LOCKEDLAYER);
                        oEditor.WriteMessage("\n");
                    }

                    retval = false;
                }
                catch (Autodesk.ProcessPower.DataLinks.DLException)
                {
                    retval = false;
                }
                catch (System.Exception)
                {
                    retval = false;
                }
            }

            return retval;
        }

        //Fix error uses a FixAction and annotation to fix a certain set of errors
        private static  bool FixError(DataLinksManager dlm, ValidationError oError)
        {
            // Inheriting one property from the parent line is the only fix. An empty
            // FixErrorInheritProperty means there is nothing to fix, and the result is false.
            bool retval = false;
            string FixProperty = oError.FixErrorInheritProperty;

            //Fix just inherits the property from parent line
            if (FixProperty.Length > 0)
                retval = InheritLineProperty(dlm, oError, FixProperty);

            return retval;
        } //end FixError


        /// <summary>
        /// Fix the Invalid Piping Specification by Inheriting from Parent Line.
        /// </summary>
        private static bool InheritLineProperty(DataLinksManager oDataLinksManager, ValidationError oError, string strProperty)
        {
            // Reads the single property from the error's object and writes the same value onto
            // every issue object. Returns true whenever no exception is thrown.
            StringCollection properties = new StringCollection();
            StringCollection values = null;

            properties.Add(strProperty);

            //Get Required Properties from the Parent Pipe
            values = oDataLinksManager.GetProperties(oError.ObjectId, properties, true);

            //Set Required Properties on the specified symbol
            foreach (PpObjectId objid in oError.IssueObjectIds)
                oDataLinksManager.SetProperties(objid, properties, values);

            return true;
        } //end InheritLineProperty
    } //end class
} //end namespace
