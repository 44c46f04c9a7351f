namespace Autodesk.ProcessPower.DataObjects.Expression
{
    /// <summary>
    /// A property name as the expression parser reads it: a plain name (a letter or underscore, then letters, digits
    /// or underscores) as it is, any other name double-quoted (a quote inside doubled). A quoted name is taken as it is.
    /// </summary>
    public class PnPIdent
    {
        private readonly string m_name;

        public PnPIdent(string name)
        {
            m_name = name ?? string.Empty;
        }

        public override string ToString()
        {
            bool plain = m_name.Length > 0 && (char.IsLetter(m_name[0]) || m_name[0] == '_') && m_name.All(c => char.IsLetterOrDigit(c) || c == '_');
            bool quoted = m_name.Length > 1 && m_name[0] == '"' && m_name[m_name.Length - 1] == '"';
            return plain || quoted ? m_name : "\"" + m_name.Replace("\"", "\"\"") + "\"";
        }
    }
}
