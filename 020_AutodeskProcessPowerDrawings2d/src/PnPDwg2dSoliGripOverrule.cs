using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>
    /// Grip editing of the ortho cube: while started for a box, a grip edit of the box (its sizes shown with the
    /// elevation prefix) ends with OnGripsDone, telling whether the box changed.
    /// </summary>
    public class PnPDwg2dSoliGripOverrule
    {
        public delegate void GripsDoneEventHandler(object sender, bool bChanged);

        public event GripsDoneEventHandler OnGripsDone;

        public ObjectId BoxId { get; private set; } = ObjectId.Null;

        public string ElevationPrefix { get; private set; }

        public bool IsStarted => !BoxId.IsNull;

        public void StartOverrule(ObjectId boxId, string elevationPrefix)
        {
            BoxId = boxId;
            ElevationPrefix = elevationPrefix;
        }

        public void StopOverrule()
        {
            BoxId = ObjectId.Null;
        }

        /// <summary>Ends a grip edit of the box.</summary>
        public void GripsDone(bool bChanged)
        {
            if (IsStarted)
                OnGripsDone?.Invoke(this, bChanged);
        }
    }
}
