using System.Xml.Linq;

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    /// <summary>
    /// Keeps a database's content where its link points. The database itself works in memory and
    /// hands its content (the accepted tables, rows and relationships as one XML document) to the
    /// engine to read on open and to write when changes are accepted.
    /// </summary>
    public abstract partial class PnPDbEngine
    {
        private PnPDatabaseLink m_link;

        protected PnPDbEngine(PnPDatabaseLink link)
        {
            m_link = link;
        }

        public PnPDatabaseLink Link
        {
            get { return m_link; }
        }

        /// <summary>
        /// True when the database the link names is there.
        /// </summary>
        public abstract bool Exists();

        public abstract XDocument Read();

        public abstract void Write(XDocument content);

        /// <summary>
        /// Removes the database from where it lives.
        /// </summary>
        public abstract void Drop();

        public virtual void Connect()
        {
        }

        public virtual void Disconnect()
        {
        }

        internal static PnPDbEngine Create(PnPDatabaseLink link)
        {
            string engine = string.IsNullOrEmpty(link.DatabaseEngine) ? PnPDatabase.SQLiteEngineClass : link.DatabaseEngine;
            return (PnPDbEngine)Activator.CreateInstance(PnPDatabase.ResolveEngineType(engine), link);
        }
    }
}
