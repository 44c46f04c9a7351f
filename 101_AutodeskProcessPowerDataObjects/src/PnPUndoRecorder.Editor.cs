namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPUndoRecorder
    {
        /// <summary>Turns recording on or off (the source stays subscribed); returns whether it was on.</summary>
        public bool EnableRecording(bool enable)
        {
            bool wasRecording = IsRecording;
            IsRecording = enable;
            return wasRecording;
        }

        /// <summary>Drops the recorded operations, so nothing before this can be undone.</summary>
        public void DiscardUndo()
        {
            m_operations.Clear();
        }
    }
}
