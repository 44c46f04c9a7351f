namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// Records the operations a data source reports while recording is on (a subclass subscribes to its
    /// source and hands each operation to WriteOperationOccurred); Undo reverts the last one through the
    /// subclass's RevertOperation.
    /// </summary>
    public partial class PnPUndoRecorder
    {
        private readonly List<PnPDatabaseOperation> m_operations = new List<PnPDatabaseOperation>();

        public bool IsRecording { get; private set; }

        public bool IsUndoStackEmpty
        {
            get { return m_operations.Count == 0; }
        }

        public virtual void StartRecording()
        {
            IsRecording = true;
        }

        public virtual void StopRecording()
        {
            IsRecording = false;
        }

        /// <summary>Reverts one operation the source reported (as its buffer holds it).</summary>
        public virtual void RevertOperation(byte[] opbuffer)
        {
            throw new NotSupportedException("This recorder cannot revert operations.");
        }

        protected void WriteOperationOccurred(PnPDatabaseOperation operation)
        {
            if (IsRecording)
                m_operations.Add(operation);
            else
                m_redoStep?.Add(operation);
        }

        /// <summary>Reverts the last recorded operation, which is not recorded again (what reverting it reports is kept for Redo).</summary>
        public void Undo()
        {
            if (m_operations.Count == 0)
                return;
            RevertTo(m_operations.Count - 1);
        }
    }

    /// <summary>One recorded operation: the buffer its source wrote, reverted through the recorder.</summary>
    public class PnPDatabaseOperation
    {
        private readonly PnPUndoRecorder m_recorder;

        public PnPDatabaseOperation(PnPUndoRecorder recorder, byte[] buffer)
        {
            m_recorder = recorder;
            Buffer = buffer;
        }

        public byte[] Buffer { get; private set; }

        public void Revert()
        {
            m_recorder.RevertOperation(Buffer);
        }
    }
}
