namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>A note of a spec for a group of its parts (a class).</summary>
    public class SpecNote
    {
        public SpecNote(string groupName, string note)
        {
            GroupName = groupName;
            Note = note;
        }

        public string GroupName { get; private set; }
        public string Note { get; set; }
    }

    /// <summary>A spec's notes by group name (compared without case).</summary>
    public class SpecNotes
    {
        private readonly Dictionary<string, SpecNote> m_notes = new Dictionary<string, SpecNote>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string groupName)
        {
            return groupName != null && m_notes.ContainsKey(groupName);
        }

        public SpecNote this[string groupName]
        {
            get { return m_notes[groupName]; }
        }

        public void Add(SpecNote note)
        {
            m_notes[note.GroupName] = note;
        }

        public bool Remove(string groupName)
        {
            return groupName != null && m_notes.Remove(groupName);
        }
    }
}
