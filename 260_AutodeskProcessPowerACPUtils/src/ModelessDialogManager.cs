using System.Collections.Concurrent;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.ACPUtils
{
    /// <summary>The requests a modeless dialog sends to the command that runs it (the nozzle editor's codes).</summary>
    public enum ModelessInterrupts
    {
        eCloseNozzleDialog = 2,
        eAcceptNozzleDataentryChanges = 2,
        eDefineStartAndEnd = 3,
        eDetermineItemNumberLocation = 4,
        eRemoveAllParametersFromEntity = 5,
    }

    /// <summary>One request queued for the command: its reason code.</summary>
    public class ModelessEventBase
    {
        public ModelessEventBase(int reason)
        {
            Reason = reason;
        }

        public int Reason { get; }
    }

    /// <summary>
    /// Joins a modeless dialog to the command that runs it: the dialog (and the command itself) queue requests, the
    /// command's loop takes them in order; the point the command tracks (a nozzle's place and direction) is kept.
    /// </summary>
    public static class ModelessDialogManager
    {
        private static readonly ConcurrentQueue<ModelessEventBase> s_events = new ConcurrentQueue<ModelessEventBase>();

        public static object Dialog { get; private set; }
        public static Point3d TrackingLocation { get; private set; }
        public static Vector3d TrackingDirection { get; private set; }

        /// <summary>Makes the dialog the current one; requests still queued from before are dropped.</summary>
        public static void Associate(object dialog, object owner)
        {
            Dialog = dialog;
            ModelessEventBase dropped;
            while (s_events.TryDequeue(out dropped)) { }
        }

        public static void SendModelessInterrupt(ModelessInterrupts interrupt)
        {
            SendModelessInterrupt((int)interrupt);
        }

        public static void SendModelessInterrupt(int reason)
        {
            SendModelessInterrupt(reason, true);
        }

        /// <summary>Queues a request (wakeUp: the command is to be woken from its prompt, which the queue itself does here).</summary>
        public static void SendModelessInterrupt(int reason, bool wakeUp)
        {
            s_events.Enqueue(new ModelessEventBase(reason));
        }

        /// <summary>The oldest request not taken yet, or null.</summary>
        public static ModelessEventBase GetNextEvent(object dialog)
        {
            ModelessEventBase ev;
            return s_events.TryDequeue(out ev) ? ev : null;
        }

        public static void SetNewTrackingLocation(object dialog, Point3d location, Vector3d direction)
        {
            SetNewTrackingLocation(dialog, location, direction, false);
        }

        public static void SetNewTrackingLocation(object dialog, Point3d location, Vector3d direction, bool initial)
        {
            TrackingLocation = location;
            TrackingDirection = direction;
        }
    }
}
