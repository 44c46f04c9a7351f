using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// Undo steps: WriteStartMark names the start of a step; Undo(marker) reverts back to the last mark of that
    /// name, Undo(count) reverts that many steps, DiscardUndo(marker) forgets the records back to that mark
    /// (their changes stay). What the source reports while an undo reverts is kept (while redo recording is on)
    /// as one redo step, which Redo reverts in turn.
    /// </summary>
    public partial class PnPUndoRecorder
    {
        private readonly List<KeyValuePair<int, string>> m_marks = new List<KeyValuePair<int, string>>();
        private readonly List<List<PnPDatabaseOperation>> m_redoSteps = new List<List<PnPDatabaseOperation>>();
        private List<PnPDatabaseOperation> m_redoStep;
        private bool m_redoRecording = true;

        public bool IsRedoStackEmpty
        {
            get { return m_redoSteps.Count == 0; }
        }

        /// <summary>Turns recording on or off (the source stays subscribed); returns whether it was on.</summary>
        public bool EnableRecording(bool enable)
        {
            bool wasRecording = IsRecording;
            IsRecording = enable;
            return wasRecording;
        }

        /// <summary>Turns keeping redo steps on or off; returns whether it was on.</summary>
        public bool EnableRedoRecording(bool enable)
        {
            bool wasOn = m_redoRecording;
            m_redoRecording = enable;
            return wasOn;
        }

        /// <summary>Starts a named undo step; a new step drops the redo steps.</summary>
        public void WriteStartMark(string name)
        {
            m_marks.Add(new KeyValuePair<int, string>(m_operations.Count, name));
            m_redoSteps.Clear();
        }

        /// <summary>Reverts back to the last mark of that name (nothing without one).</summary>
        public void Undo(string marker)
        {
            int mark = m_marks.FindLastIndex(m => m.Value == marker);
            if (mark >= 0)
                RevertTo(m_marks[mark].Key);
        }

        /// <summary>Reverts the last steps (back to the last mark, or one operation when no mark is left).</summary>
        public void Undo(int count)
        {
            for (int i = 0; i < count && m_operations.Count > 0; i++)
            {
                int mark = m_marks.FindLastIndex(m => m.Key < m_operations.Count);
                RevertTo(mark >= 0 ? m_marks[mark].Key : m_operations.Count - 1);
            }
        }

        /// <summary>Forgets the records back to the last mark of that name, and that mark; their changes stay.</summary>
        public void DiscardUndo(string marker)
        {
            int mark = m_marks.FindLastIndex(m => m.Value == marker);
            if (mark < 0)
                return;
            m_operations.RemoveRange(m_marks[mark].Key, m_operations.Count - m_marks[mark].Key);
            m_marks.RemoveRange(mark, m_marks.Count - mark);
        }

        /// <summary>Reverts the last redo step (what the last undo's reverting reported), recorded as a new undo step.</summary>
        public void Redo()
        {
            if (m_redoSteps.Count == 0)
                return;
            List<PnPDatabaseOperation> step = m_redoSteps[m_redoSteps.Count - 1];
            m_redoSteps.RemoveAt(m_redoSteps.Count - 1);
            m_marks.Add(new KeyValuePair<int, string>(m_operations.Count, "Redo"));
            foreach (PnPDatabaseOperation operation in Enumerable.Reverse(step))
                operation.Revert();
        }

        /// <summary>Reverts the records from that position on, last first, and drops them and the marks they start.</summary>
        private void RevertTo(int position)
        {
            List<PnPDatabaseOperation> reverted = m_operations.GetRange(position, m_operations.Count - position);
            m_operations.RemoveRange(position, reverted.Count);
            m_marks.RemoveAll(m => m.Key >= position);
            bool recording = IsRecording;
            IsRecording = false;
            m_redoStep = m_redoRecording ? new List<PnPDatabaseOperation>() : null;
            try
            {
                foreach (PnPDatabaseOperation operation in Enumerable.Reverse(reverted))
                    operation.Revert();
            }
            finally
            {
                IsRecording = recording;
                if (m_redoStep != null && m_redoStep.Count > 0)
                    m_redoSteps.Add(m_redoStep);
                m_redoStep = null;
            }
        }
    }
}
