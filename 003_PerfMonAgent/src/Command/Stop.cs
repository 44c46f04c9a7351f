/*
 * Asks a running monitor to finish by setting the named manual-reset event AcPerfMonAgent<pid>
 * that Monitor.Invoke waits on; args[1] must hold a nonzero process id, otherwise kNoConfig is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PerfMonAgent.Utility;

namespace PerfMonAgent.Command
{
    class Stop : ICommand
    {
        public virtual int Invoke(Dictionary<int, object> args)
        {
            int processId = 0;
            try
            {
                processId = (int)args[1];
            }
            catch (Exception e)
            {
                Logging.ReportException(e);
            }

            if (processId == 0)
            {
                Logging.TraceMessage("Stop aborted, processId is 0");
                return (int)ReturnCode.kNoConfig;
            }

            Logging.TraceMessage("Stopping monitor process, processId is " + processId.ToString());

            // Create an EventWaitHandle object.
            // The object is signaled when a user chooses to abort the capture
            string syncConstant = string.Format("AcPerfMonAgent{0}", processId);
            var abortSignalEvent = new EventWaitHandle(false, EventResetMode.ManualReset, syncConstant);
            // Setting it makes the monitor's WaitAny return 0, which the monitor treats as the
            // choice to send data.
            abortSignalEvent.Set();

            return (int)ReturnCode.kOk;
        }

    }
}
