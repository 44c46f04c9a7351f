namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Specify the type of database
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// Listed first, so eNone is the default value, 0.
        /// </summary>
        eNone,
        eSqlite,
        eSqlExpress
    }
    /// <summary>
    /// Used to indicate what operation is taking place in the status dialog
    /// </summary>
    public enum OperationType
    {
        UploadingProject,
        DownloadingProject,
        CreatingDatabase
    }
}
