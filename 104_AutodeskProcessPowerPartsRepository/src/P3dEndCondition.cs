/*
 * Holds one end condition's code, description and four routing traits as plain settable data, with
 * a list type to keep many of them. P3dEndConditionsUtils finds an entry by Name, ignoring case,
 * and reads these flags; a name it cannot find counts as having none of the traits. The
 * parameterless constructor and public setters let XmlSerializer build these objects from the
 * configuration file.
 */
namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// An end condition (end code) of pipe parts, such as BV, FL or SW, with the traits routing
    /// asks of it.
    /// </summary>
    [Serializable]
    public class P3dEndCondition
    {
        /// <summary>
        /// Text starts empty rather than null for a default-built entry; the six-argument
        /// constructor stores what it is given, null included.
        /// </summary>
        private string m_name = string.Empty;
        private string m_description = string.Empty;
        private bool m_canCutback;
        private bool m_isFlangeLike;
        private bool m_isWaferLike;
        private bool m_isLAPLike;

        /// <summary>
        /// XmlSerializer creates each entry through this constructor, then fills it through the
        /// property setters.
        /// </summary>
        public P3dEndCondition()
        {
        }

        public P3dEndCondition(string name, string description, bool canCutback, bool isFlangeLike, bool isWaferLike, bool isLAPLike)
        {
            m_name = name;
            m_description = description;
            m_canCutback = canCutback;
            m_isFlangeLike = isFlangeLike;
            m_isWaferLike = isWaferLike;
            m_isLAPLike = isLAPLike;
        }

        /// <summary>The end condition's key in mappings: its code (Name).</summary>
        public string Key => Name;

        /// <summary>
        /// Lookups match this code without case; duplicates are not rejected, and the first match
        /// wins.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        public bool CanCutback
        {
            get { return m_canCutback; }
            set { m_canCutback = value; }
        }

        public bool IsFlangeLike
        {
            get { return m_isFlangeLike; }
            set { m_isFlangeLike = value; }
        }

        public bool IsWaferLike
        {
            get { return m_isWaferLike; }
            set { m_isWaferLike = value; }
        }

        public bool IsLAPLike
        {
            get { return m_isLAPLike; }
            set { m_isLAPLike = value; }
        }
    }

    /// <summary>
    /// The list that the configuration's EndConditions property holds.
    /// </summary>
    [Serializable]
    public class P3dEndConditionCollection : List<P3dEndCondition>
    {
    }
}
