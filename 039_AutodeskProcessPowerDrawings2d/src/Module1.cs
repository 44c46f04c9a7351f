using Autodesk.AutoCAD.DatabaseServices;

/// <summary>
/// Module functions of the Drawings2d assembly (080's Module1 holds the others; joined, both are partial).
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Opens the Xrecord stored under 'name' in the named objects dictionary, creating it when 'openMode' is
    /// ForWrite. Starts a transaction in 'transaction' when it is null, which the caller commits.
    /// </summary>
    internal static Xrecord GetXrecord(Database database, string name, OpenMode openMode, ref Transaction transaction)
    {
        if (transaction == null)
            transaction = database.TransactionManager.StartTransaction();
        DBDictionary namedObjects = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
        if (namedObjects.Contains(name))
            return transaction.GetObject(namedObjects.GetAt(name), openMode) as Xrecord;
        if (openMode != OpenMode.ForWrite)
            return null;
        namedObjects.UpgradeOpen();
        Xrecord xrecord = new Xrecord();
        namedObjects.SetAt(name, xrecord);
        transaction.AddNewlyCreatedDBObject(xrecord, true);
        return xrecord;
    }
}
