/*
 * Connects a validation manager's events to a progress dialog for the length of one run. The
 * constructor subscribes the dialog's handlers so it shows progress and error changes. It also
 * subscribes OnManagerEvent to the begin and end events, so each event pumps the message loop and
 * throws PnIDProgressCancelException once the dialog reports Cancel. That throw escapes through
 * ProjectRule.Evaluate and ends the run. OnBeginDrawing also brings the drawing's document to the
 * front. Dispose removes every subscription and disposes the dialog, so it should be called once
 * the run ends.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Validation;
using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
   internal class ValidationProgress : IDisposable
   {
      #region Private Members

      private bool m_isDisposed = false;
      private ValidationProgressDlg m_progressDlg;
      private AcPpValidationManager m_validationMgr;

      #endregion

      #region Constructors
      /// <summary>
      /// Creates ValidationProgress class. 
      /// </summary>
      /// <param name="validationMgr"> IAcPpValidationManager(AcPpValidationManager) manager class of validation </param>
      public ValidationProgress(AcPpValidationManager validationMgr)
      {
         m_progressDlg = new ValidationProgressDlg(validationMgr);
         // The dialog handles its own close through its OnClosed method.
         m_progressDlg.FormClosed += m_progressDlg.OnClosed;

         validationMgr.OnBeginDrawing += m_progressDlg.OnBeginDrawing;
         validationMgr.OnBeginValidation += m_progressDlg.OnBeginValidation;
         validationMgr.OnDrawingRuleItem += m_progressDlg.OnDrawingRuleItem;
         validationMgr.OnEndDrawing += m_progressDlg.OnEndDrawing;
         validationMgr.OnEndDrawingRule += m_progressDlg.OnEndDrawingRule;
         validationMgr.OnEndValidation += m_progressDlg.OnEndValidation;
         validationMgr.OnErrorAdded += m_progressDlg.OnErrorChanged;
         validationMgr.OnErrorRemoved += m_progressDlg.OnErrorChanged;
         // BeginDrawing is left out of the OnManagerEvent list below because OnBeginDrawing calls
         // OnManagerEvent itself. Adding it to the list would run the cancel check twice.
         validationMgr.OnBeginDrawing += OnBeginDrawing;

         validationMgr.OnBeginDrawingRule += OnManagerEvent;
         validationMgr.OnBeginEntity += OnManagerEvent;
         validationMgr.OnBeginSheet += OnManagerEvent;
         validationMgr.OnBeginValidation += OnManagerEvent;
         validationMgr.OnDrawingRuleItem += OnManagerEvent;
         validationMgr.OnEndDrawing += OnManagerEvent;
         validationMgr.OnEndDrawingRule += OnManagerEvent;
         validationMgr.OnEndEntity += OnManagerEvent;
         validationMgr.OnEndSheet += OnManagerEvent;
         validationMgr.OnEndValidation += OnManagerEvent;
         validationMgr.OnBeginProject += OnManagerEvent;
         validationMgr.OnBeginProjectRule += OnManagerEvent;
         validationMgr.OnEndProjectRule += OnManagerEvent;
         validationMgr.OnEndProject += OnManagerEvent;

         // Kept only so Dispose can unsubscribe from the same manager.
         m_validationMgr = validationMgr;
      }

      #endregion

      #region Destructors
      /// <summary>
      /// On this path disposing is false, so handlers stay attached and the dialog is not disposed.
      /// Only an explicit Dispose() detaches them. While the manager holds these delegates, this
      /// object stays reachable.
      /// </summary>
      ~ValidationProgress()
      {
         Dispose(false);
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      protected virtual void Dispose(bool disposing)
      {

         // The flag makes a second Dispose call do nothing.
         if (!m_isDisposed)
         {

            if (disposing)
            {
               m_validationMgr.OnBeginDrawing -= OnBeginDrawing;
               m_validationMgr.OnBeginDrawingRule -= OnManagerEvent;
               m_validationMgr.OnBeginEntity -= OnManagerEvent;
               m_validationMgr.OnBeginSheet -= OnManagerEvent;
               m_validationMgr.OnBeginValidation -= OnManagerEvent;
               m_validationMgr.OnDrawingRuleItem -= OnManagerEvent;
               m_validationMgr.OnEndDrawing -= OnManagerEvent;
               m_validationMgr.OnEndDrawingRule -= OnManagerEvent;
               m_validationMgr.OnEndEntity -= OnManagerEvent;
               m_validationMgr.OnEndSheet -= OnManagerEvent;
               m_validationMgr.OnEndValidation -= OnManagerEvent;
               m_validationMgr.OnBeginProject -= OnManagerEvent;
               m_validationMgr.OnBeginProjectRule -= OnManagerEvent;
               m_validationMgr.OnEndProjectRule -= OnManagerEvent;
               m_validationMgr.OnEndProject -= OnManagerEvent;

               m_validationMgr.OnBeginDrawing -= m_progressDlg.OnBeginDrawing;
               m_validationMgr.OnBeginValidation -= m_progressDlg.OnBeginValidation;
               m_validationMgr.OnDrawingRuleItem -= m_progressDlg.OnDrawingRuleItem;
               m_validationMgr.OnEndDrawing -= m_progressDlg.OnEndDrawing;
               m_validationMgr.OnEndDrawingRule -= m_progressDlg.OnEndDrawingRule;
               m_validationMgr.OnEndValidation -= m_progressDlg.OnEndValidation;
               m_validationMgr.OnErrorAdded -= m_progressDlg.OnErrorChanged;
               m_validationMgr.OnErrorRemoved -= m_progressDlg.OnErrorChanged;
               // The dialog is disposed only after all of its handlers are detached, so no later
               // manager event reaches a disposed form.
               m_progressDlg.Dispose();
            }
            m_isDisposed = true;
         }
      }
      #endregion

      #region Private Methods
      /// <summary>
      /// The cancel check runs first, so a cancelled run stops before switching documents or
      /// clearing highlights.
      /// </summary>
      private void OnBeginDrawing(object? sender, AcPpValidationManagerDrawingEventArgs e)
      {
         OnManagerEvent(sender, e);
         Database db = e.Drawing;
         if (db == null)
            return;

         var docMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
         // When document activation is turned off, the drawing is validated without being brought
         // to the front.
         if (!docMgr.DocumentActivationEnabled)
            return;

         // The result is null when no open document owns this database, and nothing is activated
         // then.
         var openDoc = docMgr.GetDocument(db);
         if (openDoc == null)
            return;

         if (!openDoc.IsActive)
            docMgr.MdiActiveDocument = openDoc;

         // Runs whenever an owning document was found, even if it was already active. Highlights
         // left from earlier drawings are cleared before this drawing's errors are shown.
         ValidationUtils.UnHighlightAllInActiveDoc();
      }

      private void OnManagerEvent(object? sender, EventArgs e)
      {
         // Validation runs synchronously on the UI thread. Without DoEvents the dialog could not
         // process a Cancel click, and DialogResult would never change during the run.
         Application.DoEvents();
         // The throw happens inside the manager's event call and unwinds through the manager back
         // to ProjectRule.Evaluate, which rethrows it.
         if (m_progressDlg.DialogResult == DialogResult.Cancel)
            throw new PnIDProgressCancelException();
      }
      #endregion
   }
}
