/*
 * Runs a project-wide validation rule by calling the subclass's SubEvaluate on the drawing
 * manager. Any exception the rule throws, including DLException, is written as text to the active
 * document's command line and then swallowed. The exception is PnIDProgressCancelException, which
 * is rethrown so that a user cancel stops the whole run.
 */
using System;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Validation;

using AutoDocument = Autodesk.AutoCAD.ApplicationServices.Document;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
   public abstract class ProjectRule : ValidationRule
   {
      public abstract void SubEvaluate(IAcPpValidationDrawingManager drawings);

      public ProjectRule(string description, string guid, string name) : base(description, guid, name) { }

      public virtual void Evaluate(IAcPpValidationDrawingManager drawings)
      {
         AutoDocument activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
         // Editor is null when no document is active, and errors are then dropped silently.
         var Editor = activeDoc == null ? null : activeDoc.Editor;
         try
         {
            SubEvaluate(drawings);
         }
         catch (DLException dlex)
         {
            if (Editor != null)
            {
               Editor.WriteMessage(dlex.ToString());
            }
         }
         catch (PnIDProgressCancelException)
         {
            // This catch must stay ahead of the general Exception catch, or a cancel would be
            // swallowed and validation would carry on.
            throw;
         }
         catch (Exception ex)
         {
            if (Editor != null)
            {
               Editor.WriteMessage(ex.ToString());
            }
         }
      }
   }
}
