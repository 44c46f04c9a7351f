/*
 * Runs a progress dialog on its own STA thread and passes progress calls to it through that
 * window's dispatcher. The constructor registers this object with the parent view and with
 * Commands.OrthoView, and Dispose clears both. Show has to run before Start, SetCurrentStep or
 * Dispose can reach a window, because until then ProgressDialog is null and those calls do
 * nothing. When the user cancels, the dialog's Cancel event sets Cancelled here, and nothing else
 * in this class acts on it. OnViewUpToDate and OnMissingModels each answer from one bit of the
 * PlantOrthoSkipUpdate system variable.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Threading;




namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
  public class OrthoProgress : IDisposable
  {
    //-------------------------------------------------------------------------
    public nint Handle { get; set; } = IntPtr.Zero;

    //-------------------------------------------------------------------------
    private PlantOrthoView ParentView { get; set; }

    //-------------------------------------------------------------------------
    private OrthoProgressDialog ProgressDialog { get; set; }

    //-------------------------------------------------------------------------
    public bool Cancelled { get; set; }

    //-------------------------------------------------------------------------
    public OrthoProgress(PlantOrthoView parent)
    {
      // The parent view and the static Commands.OrthoView both point back at this object until
      // Dispose clears them.
      ParentView = parent;
      Commands.OrthoView = parent;
      parent.ProgressDialog = this;
    }

    //-------------------------------------------------------------------------
    public virtual void Show()
    {
      if (ProgressDialog == null)
      {
        // RunDialog ends in ShowDialog, which blocks, so this thread stays alive until the window
        // closes through End.
        var thread = new Thread(RunDialog);
        // Set the apartment state to STA for this thread
        thread.SetApartmentState(ApartmentState.STA);
        // RunDialog is static, so the instance is passed in as the thread argument.
        thread.Start(this);
        // wait for it to show
        while (ProgressDialog == null)
          Thread.Sleep(200);
      }
    }

    //-------------------------------------------------------------------------
    public virtual void Cancel()
    {
      Cancelled = true;
    }

    //-------------------------------------------------------------------------
    private static void RunDialog(object obj)
    {
      OrthoProgress prog = obj as OrthoProgress;

      // Create a new OrthoProgressDialog instance
      OrthoProgressDialog form = new();

      // Ensure the handle
      WindowInteropHelper helper = new(form);
      // EnsureHandle creates the HWND before the window is shown. Handle is set before
      // ProgressDialog, so Handle is already valid when Show's wait loop ends.
      prog.Handle = helper.EnsureHandle();

      // Assign the new instance to prog.ProgressDialog
      prog.ProgressDialog = form;

      // The subscription is made before ShowDialog blocks. The handler then runs on the dialog
      // thread, not on the caller's thread.
      form.Cancel += prog.Cancel;
      form.ShowDialog();
    }

    //-------------------------------------------------------------------------
    public virtual void Dispose()
    {
      Commands.OrthoView = null;
      if (ParentView != null)
        ParentView.ProgressDialog = null;
      if (ProgressDialog != null)
      {
        // The window belongs to the dialog thread, so End is queued on its dispatcher. BeginInvoke
        // does not wait, so Dispose returns before the window has closed.
        ProgressDialog.Dispatcher.BeginInvoke(
            new Action(() => { ProgressDialog.End(); }), Array.Empty<object>());
      }
    }

    //-------------------------------------------------------------------------
    public virtual void Start(string viewName, bool bUpdate)
    {
      if (ProgressDialog != null)
      {
        // Queued asynchronously in the same way as SetCurrentStep, so calls reach the window in
        // the order they were made.
        ProgressDialog.Dispatcher.BeginInvoke(
            new Action(() => { ProgressDialog.Start(viewName, bUpdate); }), Array.Empty<object>());
      }
    }

    //-------------------------------------------------------------------------
    public virtual void SetCurrentStep(int idx)
    {
      if (ProgressDialog != null)
      {
        ProgressDialog.Dispatcher.BeginInvoke(
            new Action(() => {
              ProgressDialog.SetCurrentStep(idx); 
            }), Array.Empty<object>());
      }
    }

    //-------------------------------------------------------------------------
    public virtual void Failed()
    {
    }

    //-------------------------------------------------------------------------
    public virtual bool OnViewUpToDate()
    {
      bool bResult = true;
      try
      {
        // The unboxing cast to short throws if the variable is missing or of another type. The
        // empty catch then keeps the default of true.
        int skipFlags = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantOrthoSkipUpdate");
        // Bit 0x01 set makes this false. For example, a value of 3 gives false here and false in
        // OnMissingModels, while a value of 2 gives true here and false there.
        bResult = (skipFlags & 0x01) == 0;
      }
      catch { }
      return bResult;
    }

    //-------------------------------------------------------------------------
    public virtual bool OnMissingModels(IEnumerable<string> missingModels)
    {
      bool bResult = true;
      try
      {
        int skipFlags = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantOrthoSkipUpdate");
        // Bit 0x02 set makes this false. Any failure to read the variable leaves the result at
        // true.
        bResult = (skipFlags & 0x02) == 0;
      }
      catch { }
      return bResult;
    }

    //-------------------------------------------------------------------------
    public virtual int OnProxyNotice(IEnumerable<string> missingApps)
    {
      // The list of missing applications is not used. The result comes entirely from
      // UIUtils.ProxyShow.
      return UIUtils.ProxyShow();
    }

    //-------------------------------------------------------------------------
    public virtual bool ShowDownloadProgress()
    {
      return true;
    }
  }
}
