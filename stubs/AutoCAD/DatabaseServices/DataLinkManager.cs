// Stand-in for the CAD host's data link manager (Autodesk.AutoCAD.DatabaseServices.DataLinkManager): the drawing's data
// links, kept in the named objects dictionary under ACAD_DATALINK.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed class DataLinkManager
    {
        private const string DictionaryKey = "ACAD_DATALINK";
        private readonly Database m_database;

        internal DataLinkManager(Database database) { m_database = database; }

        /// <summary>Adds a link under the next free name DataLink1, DataLink2...; needs a transaction, as the host's does.</summary>
        public ObjectId AddDataLink(DataLink dataLink)
        {
            Transaction tr = m_database.TransactionManager.TopTransaction ?? throw new Runtime.Exception(Runtime.ErrorStatus.NoActiveTransactions);
            var named = (DBDictionary)tr.GetObject(m_database.NamedObjectsDictionaryId, OpenMode.ForWrite);
            DBDictionary links;
            if (named.Contains(DictionaryKey))
                links = (DBDictionary)tr.GetObject(named.GetAt(DictionaryKey), OpenMode.ForWrite);
            else
            {
                links = new DBDictionary();
                named.SetAt(DictionaryKey, links);
                tr.AddNewlyCreatedDBObject(links, true);
            }
            int number = 1;
            while (links.Contains("DataLink" + number))
                number++;
            return links.SetAt("DataLink" + number, dataLink);
        }
    }

    public sealed partial class Database
    {
        public DataLinkManager DataLinkManager => new DataLinkManager(this);
    }
}
