/*
 * Serves as the callback object for the duplex ISO service connection and holds the service
 * process, the client and a timer. OnTimeCallback handles timer ticks: a Job passed as state goes
 * to OnJobComplete, and any other state stops and releases the timer. IsAnyDwgGenerated checks a
 * job item's output list with a case-insensitive ".dwg" test. The current job id is static, so all
 * instances share it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Autodesk.ProcessPower.Iso.Common;

public partial class IsoClientCallback : IIsoServiceCallback
{
    /// <summary>
    /// Static, so GetCurrentJobId returns the same value on every instance.
    /// </summary>
    public static string currentJobId_;

    public Process IsoServiceProcess;

    public IsoServiceClient IsoServiceClient;

    public bool _bProcessTaken;

    public bool _bIsoSrvClientTaken;

    public Timer _timer;

    private static object padlockProcess = new object();

    private static object padlockSrvClient = new object();

    public void OnTimeCallback(object state)
    {
        Timer timer = null;
        Job job = null;
        Type typeFromHandle = typeof(Job);
        // This is an exact type match, so a state derived from Job takes the else branch.
        if (state.GetType() == typeFromHandle)
        {
            job = (Job)state;
            OnJobComplete(job);
        }
        else
        {
            timer = _timer;
            if (timer != null)
            {
                // Stops further ticks before disposal, and clearing the field afterwards keeps a
                // later call from disposing it twice.
                timer.Change(-1, -1);
                ((IDisposable)_timer).Dispose();
                _timer = null;
            }
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool CheckDwgFileExtension(string file)
    {
        string extension = Path.GetExtension(file);
        string dwgExtension = ".dwg";
        // Matches "A.DWG", but "a.dwg.bak" yields ".bak" and fails.
        return string.Compare(extension, dwgExtension, ignoreCase: true) == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsAnyDwgGenerated(JobItem item)
    {
        bool generated = false;
        string[] array = null;
        // A null item or a null file list gives false.
        if (item != null && item.GeneratedFiles != null)
        {
            Predicate<string> match = CheckDwgFileExtension;
            array = Array.FindAll(item.GeneratedFiles, match);
            generated = ((array != null && array.Length > 0) ? true : false);
        }
        GC.KeepAlive(this);
        return generated;
    }

    public virtual void UpdatePCFUploadStatus(int status, int successCount)
    {
        Module1.yf(status, successCount);
        GC.KeepAlive(this);
    }

    public virtual string GetAccessToken()
    {
        return string.Empty;
    }

    public virtual string GetCurrentJobId()
    {
        return currentJobId_;
    }

    public IsoClientCallback()
    {
        _bProcessTaken = false;
        _bIsoSrvClientTaken = false;
    }
}
