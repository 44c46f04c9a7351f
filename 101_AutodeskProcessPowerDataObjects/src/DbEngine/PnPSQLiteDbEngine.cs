using System.Xml.Linq;

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    /// <summary>
    /// The local engine (the one links name as the SQLite engine): the database is one file, named
    /// by the link's "Data Source", holding the content as XML. While the database is open the
    /// engine keeps the file open, so others may read it but not take it.
    /// </summary>
    public class PnPSQLiteDbEngine : PnPDbEngine
    {
        private FileStream m_file;

        public PnPSQLiteDbEngine(PnPDatabaseLink link)
            : base(link)
        {
        }

        public string FileName
        {
            get { return Link.GetParameter(PnPDatabaseLink.DataSourceParam) as string; }
        }

        public override bool Exists()
        {
            return !string.IsNullOrEmpty(FileName) && File.Exists(FileName);
        }

        public override void Connect()
        {
            if (m_file != null)
                return;
            try
            {
                m_file = new FileStream(FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                throw new PnPException(PnPCompletionStatus.PNPC_E_CANT_OPEN_DB, ex.Message, ex);
            }
        }

        public override void Disconnect()
        {
            if (m_file != null)
            {
                m_file.Dispose();
                m_file = null;
            }
        }

        public override XDocument Read()
        {
            Connect();
            m_file.Position = 0;
            XDocument content = XDocument.Load(m_file);
            if (content.Root == null || content.Root.Name != PnPDatabaseXml.RootElement)
                throw new PnPException(PnPCompletionStatus.InvalidDatabase, FileName + " is not a database file.");
            return content;
        }

        public override void Write(XDocument content)
        {
            Connect();
            m_file.SetLength(0);
            content.Save(m_file);
            m_file.Flush();
        }

        public override void Drop()
        {
            Disconnect();
            File.Delete(FileName);
        }
    }
}
