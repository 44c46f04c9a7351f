/*
 * Converts each .mdb database named on the command line into delimited text files under a
 * SpecMigration folder in the user's temp path. Main wipes and recreates that folder, then opens a
 * tab-separated log. For each argument it checks the path and extension and opens an OLE DB
 * connection through the ACE 12 provider. It calls the file a spec or a catalog by which lookup
 * table can be queried, and checks that the first part table has CLASS_NAME. It then writes every
 * listed part table to its own file; specs also get branch and branch-token tables. Each argument
 * adds one log row, and a failure moves on to the next argument.
 */
using System.Collections.Specialized;
using System.Data.OleDb;
using System.Globalization;
using System.Text;

namespace Autodesk.ProcessPower.PnP3dAPtoCSVConverter;

internal class Program
{
    private const string PROVIDER_12 = "Microsoft.ACE.OLEDB.12.0";

    private static void Main(string[] args)
    {
        try
        {
            // Invariant culture makes the ToString calls on database values, and the culture-based
            // comparisons in CsvReader, give the same text on every machine.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            // With no arguments, the outer catch swallows this before the temp folder is touched,
            // and no log is written.
            if (args.Count() <= 0)
            {
                throw new Exception("No File passed in.");
            }
            // Deletes any previous run's output. An empty result means the folder could not be
            // rebuilt, and the run ends silently.
            if (string.IsNullOrEmpty(CreateTempDirectory()))
            {
                throw new Exception();
            }

            // The log is tab-separated UTF-8 in the temp folder, written under the header from
            // WriteLogFileHeaderRow.
            var logWriter = new CsvFileWriter(GetLogFilePath(), true);
            logWriter.Open();
            WriteLogFileHeaderRow(ref logWriter);

            // parsing Migrated specification file names.
            for (var i = 0; i < args.Count(); i++)
            {
                string specFilePath = args[i];

                // Every row starts with the file path. Success adds True/False, the output folder
                // and SUCCESS. Failure adds ERROR, ERROR and the message, so the Status column
                // then holds the message.
                var operationStatus = new StringCollection();
                operationStatus.Add(specFilePath);

                // Null until the file type is known, and stays null if the file is never opened or
                // identified.
                bool? isSpecFile = null;

                try
                {
                    if (string.IsNullOrEmpty(specFilePath))
                    {
                        throw new Exception(Resources.IDS_ERROR_INVALIDFILEPATH);
                    }
                    // check file exists or not
                    if (!File.Exists(specFilePath))
                    {
                        throw new Exception(Resources.IDS_ERROR_DOESNOTEXIST);
                    }
                    // check file type is valid or not.
                    if (string.Compare(Path.GetExtension(specFilePath), ".mdb", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        throw new Exception(Resources.IDS_ERROR_INVALIDFILETYPE);
                    }

                    // handling exception while opening the connection.
                    OleDbConnection oleDbConnection_AutoPlant = null;
                    var bProviderInstalled = false;
                    // Null means failure. The flag separates a missing ACE 12 provider from a file
                    // that the provider could not open.
                    oleDbConnection_AutoPlant = Connect(specFilePath, ref bProviderInstalled);
                    // if the connection is failed then we have to check the reason whether the provider is not installed or
                    // connection is failed beacuse of the file is locked/opened in other process
                    if (oleDbConnection_AutoPlant is null)
                    {
                        if (bProviderInstalled)
                        {
                            throw new Exception(Resources.IDS_ERROR_CANNOTOPENFILE);
                        }
                        else
                        {
                            throw new Exception(Resources.IDS_ERROR_PROVIDERMUSTINSTALL);
                        }
                    }

                    // identifing whether file is specfile or catalog file
                    isSpecFile = IsValidAutoPlantFile(ref oleDbConnection_AutoPlant);
                    // Check whether it is valid catalog/specfile or not.
                    if (isSpecFile is null)
                    {
                        throw new Exception(Resources.IDS_ERROR_CANNOTDETERFILETYPE);
                    }

                    // check whether it is supported file or not
                    if (!IsSupportedAutoPlantFile(ref oleDbConnection_AutoPlant, isSpecFile ?? false))
                    {
                        throw new Exception(Resources.IDS_ERROR_UNSUPPORTEDVERSION);
                    }

                    // create new/existing p3d spec/catalog folder
                    string p3dFilePath = CreateSpecOrCatalogFolder(i.ToString());
                    if (string.IsNullOrEmpty(p3dFilePath))
                    {
                        throw new Exception(string.Format(Resources.IDS_ERROR_CANNOTFINDTEMPLOC, GetTempDirectory()));
                    }

                    // perform conversion
                    var bResult = false;
                    if (isSpecFile == true)
                    {
                        // An exception from a part table migration reaches the catch below and
                        // logs this file as an error.
                        bResult = ConvertSpec(ref oleDbConnection_AutoPlant, p3dFilePath);
                    }
                    else if (isSpecFile == false)
                    {
                        bResult = ConvertCatalog(ref oleDbConnection_AutoPlant, p3dFilePath);
                    }
                    if (bResult == false)
                    {
                        throw new Exception(Resources.IDS_ERROR_CONVERSIONFAILED);
                    }

                    operationStatus.Add(isSpecFile.ToString());
                    operationStatus.Add(p3dFilePath);
                    operationStatus.Add(Helper.ErrorType_Success);
                    logWriter.WriteProperties(operationStatus);
                }
                catch (Exception exception)
                {
                    operationStatus.Add(Helper.ErrorType_Error);
                    operationStatus.Add(Helper.ErrorType_Error);
                    operationStatus.Add(exception.Message);
                    logWriter.WriteProperties(operationStatus);
                }
            }
            // Reached only when the loop finishes. Exceptions outside the per-file try end the
            // program silently.
            logWriter.Close();
        }
        catch (Exception)
        {
        }
    }

    private static void AddTextToReport(FileStream fs, string value)
    {
        byte[] info = new UTF8Encoding(true).GetBytes(value);
        fs.Write(info, 0, info.Length);
    }

    /// <summary>
    /// Only the exact ACE 12 provider name is accepted; other ACE versions in the list do not
    /// count. If the provider is listed but Open throws, for example on a locked file, this returns
    /// null with the flag true.
    /// </summary>
    private static OleDbConnection Connect(string dbname, ref bool bProviderInstalled)
    {
        bProviderInstalled = false;
        try
        {
            var connection = new OleDbConnection();
            var builder = new OleDbConnectionStringBuilder();
            List<string> providers = GetProviders();
            if (providers is not null && providers.Contains(PROVIDER_12))
            {
                bProviderInstalled = true;
                builder.Provider = PROVIDER_12;
            }
            else
            {
                return null;
            }
            builder.DataSource = dbname;
            connection.ConnectionString = builder.ConnectionString;
            connection.Open();
            return connection;
        }
        catch (Exception)
        {
        }
        return null;
    }

    private static List<string> GetProviders()
    {
        // Each enumerator row names one provider in its SOURCES_NAME column. The kept names are
        // matched case-sensitively and sorted.
        OleDbDataReader reader = OleDbEnumerator.GetRootEnumerator();
        var providers = new List<string>();
        while (reader.Read())
        {
            for (var i = 0; i < reader.FieldCount; i++)
            {
                if (reader.GetName(i) == "SOURCES_NAME")
                {
                    string name = reader.GetValue(i).ToString();
                    if (name.IndexOf("Microsoft.ACE.OLEDB", StringComparison.Ordinal) >= 0)
                    {
                        providers.Add(name);
                    }
                }
            }
        }
        reader.Close();
        providers.Sort();
        return providers;
    }

    /// <summary>
    /// Sets reader to null when there is no connection or the query throws, for example on a
    /// missing table. IsValidAutoPlantFile relies on that null to tell whether a table exists.
    /// </summary>
    private static void RunQuery(ref OleDbConnection OleDbConnection_AP, out OleDbDataReader reader, string Query)
    {
        reader = null;
        try
        {
            if (OleDbConnection_AP is null)
            {
                return;
            }
            OleDbCommand command = OleDbConnection_AP.CreateCommand();
            command.CommandText = Query;
            reader = command.ExecuteReader();
            command.Dispose();
        }
        catch (Exception)
        {
        }
    }

    private static string QuoteTableName(string tableName)
    {
        // Bracket-quotes a name for SQL and doubles any closing bracket, so a]b becomes [a]]b].
        return "[" + tableName.Replace("]", "]]") + "]";
    }

    private static bool? IsValidAutoPlantFile(ref OleDbConnection OLDBConnection)
    {
        bool? isSpec = null;
        var query = new StringBuilder(1024);
        // Spec is tried first, so a file holding both lookup tables counts as a spec.
        query.Append("select SpecTableName from SpecTables");
        OleDbDataReader reader = null;
        RunQuery(ref OLDBConnection, out reader, query.ToString());
        if (reader is not null)
        {
            isSpec = true;
            return isSpec;
        }

        query.Remove(0, query.Length);
        query.Append("select CatalogTableName from CatalogTables");
        RunQuery(ref OLDBConnection, out reader, query.ToString());
        if (reader is not null)
        {
            isSpec = false;
            return isSpec;
        }
        return isSpec;
    }

    private static bool IsSupportedAutoPlantFile(ref OleDbConnection OLDBConnection_AP, bool bSpec)
    {
        // Looks only at the first listed part table, and passes when its columns include
        // CLASS_NAME in any case.
        StringCollection tableNames = FetchPartTableNames(ref OLDBConnection_AP, bSpec);
        if (tableNames is null || tableNames.Count <= 0)
        {
            return false;
        }

        var query = new StringBuilder(1024);
        query.Append(string.Format("SELECT * FROM {0}", QuoteTableName(tableNames[0])));
        OleDbDataReader reader = null;
        RunQuery(ref OLDBConnection_AP, out reader, query.ToString());
        reader.GetSchemaTable();
        for (var i = 0; i < reader.FieldCount; i++)
        {
            if (string.Compare(reader.GetName(i), Helper.AP_Prop_ClassName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
        }
        return false;
    }

    private static bool ConvertSpec(ref OleDbConnection OleDbConnection_AP, string SpecDirectory)
    {
        StringCollection tableNames = FetchPartTableNames(ref OleDbConnection_AP, true);
        if (tableNames is null || tableNames.Count <= 0)
        {
            return false;
        }
        // Part table failures are not caught here, so one bad table stops the conversion and the
        // file is logged as an error.
        foreach (string tableName in tableNames)
        {
            MigratePartTable(ref OleDbConnection_AP, tableName, SpecDirectory);
        }
        // Branch table failures are ignored, so a spec without them still converts. The tokens
        // table is written only if MigrateBranchTable did not throw.
        try
        {
            MigrateBranchTable(ref OleDbConnection_AP, SpecDirectory);
            MigrateBranchTokensTable(ref OleDbConnection_AP, SpecDirectory);
        }
        catch
        {
        }
        return true;
    }

    private static bool ConvertCatalog(ref OleDbConnection OleDbConnection_AP, string SpecDirectory)
    {
        StringCollection tableNames = FetchPartTableNames(ref OleDbConnection_AP, false);
        if (tableNames is null || tableNames.Count <= 0)
        {
            return false;
        }
        foreach (string tableName in tableNames)
        {
            MigratePartTable(ref OleDbConnection_AP, tableName, SpecDirectory);
        }
        return true;
    }

    /// <summary>
    /// Returns names in the order the query yields them. An empty lookup table gives an empty
    /// collection, which the callers treat as failure.
    /// </summary>
    private static StringCollection FetchPartTableNames(ref OleDbConnection OleDbConnection_AP, bool bIsSpec)
    {
        var tableNames = new StringCollection();
        var query = new StringBuilder(1024);
        if (bIsSpec)
        {
            query.Append("select SpecTableName from SpecTables");
        }
        else
        {
            query.Append("select CatalogTableName from CatalogTables");
        }
        OleDbDataReader reader = null;
        RunQuery(ref OleDbConnection_AP, out reader, query.ToString());
        while (reader.Read())
        {
            if (bIsSpec)
            {
                tableNames.Add(reader["SpecTableName"].ToString());
            }
            else
            {
                tableNames.Add(reader["CatalogTableName"].ToString());
            }
        }
        reader.Close();
        reader.Dispose();
        return tableNames;
    }

    private static void MigratePartTable(ref OleDbConnection OLDBConnection, string TableName, string SpecDirectory)
    {
        string dataTablesDirectory = GetDataTablesDirectory(SpecDirectory);
        string filePath = Path.Combine(dataTablesDirectory, TableName + ".txt");
        // Rejects table names such as ..\x that would resolve outside DataTables.
        if (!IsInsideFolder(filePath, dataTablesDirectory))
        {
            throw new Exception(Resources.IDS_ERROR_CONVERSIONFAILED);
        }
        // Part tables are written tab-separated in UTF-8.
        var writer = new CsvFileWriter(filePath, true);
        writer.Open();
        Console.WriteLine(filePath);

        var query = new StringBuilder(1024);
        query.Append(string.Format("SELECT * FROM {0}", QuoteTableName(TableName)));
        OleDbDataReader reader = null;
        RunQuery(ref OLDBConnection, out reader, query.ToString());
        reader.GetSchemaTable();

        var columnNames = new StringCollection();
        var isFirstRow = true;
        while (reader.Read())
        {
            try
            {
                if (reader is null || reader.FieldCount <= 0)
                {
                    continue;
                }
                // The header is written with the first row, so a source table with no rows leaves
                // a file without one. It lists the source columns and then CLASS_NAME_DEF, so the
                // class name appears twice in each line.
                if (isFirstRow)
                {
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        columnNames.Add(reader.GetName(i));
                    }
                    columnNames.Add(Helper.P3D_Prop_ClassName);
                    writer.WriteProperties(columnNames);
                    isFirstRow = false;
                }

                var values = new StringCollection();
                foreach (string columnName in columnNames)
                {
                    string value = string.Empty;
                    if (string.Compare(columnName, Helper.P3D_Prop_ClassName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        value = reader[Helper.AP_Prop_ClassName].ToString();
                    }
                    else
                    {
                        value = reader[columnName].ToString();
                    }
                    // Carriage returns are removed and the value is trimmed. A DBNull value
                    // becomes an empty string.
                    value = value.Replace("\r", string.Empty);
                    value = value.Trim();
                    values.Add(value);
                }
                writer.WriteProperties(values);
            }
            catch (Exception)
            {
                // Any failing row closes the file and throws, ending this source file's
                // conversion.
                writer.Close();
                throw new Exception(Resources.IDS_ERROR_CONVERSIONFAILED);
            }
        }
        writer.Close();
    }

    private static void MigrateBranchTable(ref OleDbConnection OleDbConnection_AP, string SpecDirectory)
    {
        string filePath = Path.Combine(GetMiscTablesDirectory(SpecDirectory), Helper.BranchTableFileName);
        // Branch tables are written comma-separated in the system default encoding, unlike the
        // part tables.
        var writer = new CsvFileWriter(filePath, false);
        writer.Open();
        Console.WriteLine(filePath);

        var query = new StringBuilder(1024);
        query.Append("SELECT * FROM SpecBranchTable");
        OleDbDataReader reader = null;
        RunQuery(ref OleDbConnection_AP, out reader, query.ToString());

        var isFirstRow = true;
        var columnNames = new StringCollection();
        while (reader.Read())
        {
            try
            {
                if (reader is null || reader.FieldCount <= 0)
                {
                    continue;
                }
                if (isFirstRow)
                {
                    columnNames.Add(Helper.P3D_Prop_BTMainSize);
                    columnNames.Add(Helper.P3D_Prop_BTBranchSize);
                    columnNames.Add(Helper.P3D_Prop_BTToken);
                    writer.WriteProperties(columnNames);
                    isFirstRow = false;
                }

                var values = new StringCollection();
                // Copies MainSizeColumn, BranSizeRow and BranchValue into MAIN_SIZE_DEF,
                // BRANCH_SIZE_DEF and TOKEN_DEF. A row whose lookup throws is dropped, and the
                // loop goes on.
                foreach (string columnName in columnNames)
                {
                    if (string.Compare(columnName, Helper.P3D_Prop_BTMainSize, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        values.Add(reader[Helper.AP_Prop_BTMainSize].ToString());
                    }
                    else if (string.Compare(columnName, Helper.P3D_Prop_BTBranchSize, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        values.Add(reader[Helper.AP_Prop_BTBranchSize].ToString());
                    }
                    else if (string.Compare(columnName, Helper.P3D_Prop_BTToken, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        values.Add(reader[Helper.AP_Prop_BTBranchValue].ToString());
                    }
                }
                writer.WriteProperties(values);
            }
            catch (Exception)
            {
            }
        }
        writer.Close();
    }

    private static void MigrateBranchTokensTable(ref OleDbConnection OleDbConnection_AP, string SpecDirectory)
    {
        string filePath = Path.Combine(GetMiscTablesDirectory(SpecDirectory), Helper.BranchTokensTableFileName);
        var writer = new CsvFileWriter(filePath, false);
        writer.Open();
        Console.WriteLine(filePath);

        var query = new StringBuilder(1024);
        query.Append("SELECT * FROM SpecBranch_Tokens");
        OleDbDataReader reader = null;
        RunQuery(ref OleDbConnection_AP, out reader, query.ToString());

        var isFirstRow = true;
        var columnNames = new StringCollection();
        while (reader.Read())
        {
            try
            {
                if (reader is null || reader.FieldCount <= 0)
                {
                    continue;
                }
                if (isFirstRow)
                {
                    columnNames.Add(Helper.P3D_Prop_BTToken);
                    columnNames.Add(Helper.P3D_Prop_ClassName);
                    writer.WriteProperties(columnNames);
                    isFirstRow = false;
                }

                var values = new StringCollection();
                foreach (string columnName in columnNames)
                {
                    // Copies Token and CLASS_NAME into TOKEN_DEF and CLASS_NAME_DEF. A row whose
                    // lookup throws is dropped without notice.
                    if (string.Compare(columnName, Helper.P3D_Prop_BTToken, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        values.Add(reader[Helper.AP_Prop_BTToken].ToString());
                    }
                    else if (string.Compare(columnName, Helper.P3D_Prop_ClassName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        values.Add(reader[Helper.AP_Prop_ClassName].ToString());
                    }
                }
                writer.WriteProperties(values);
            }
            catch (Exception)
            {
            }
        }
        writer.Close();
    }

    private static string CreateTempDirectory()
    {
        try
        {
            string tempDirectory = GetTempDirectory();
            // The recursive delete fails if a file inside is in use, and then an empty string is
            // returned.
            if (Directory.Exists(tempDirectory))
            {
                Directory.Delete(tempDirectory, true);
            }
            Directory.CreateDirectory(tempDirectory);
            return tempDirectory;
        }
        catch (Exception)
        {
        }
        return string.Empty;
    }

    private static string CreateSpecOrCatalogFolder(string FolderName)
    {
        try
        {
            string folderPath = Path.Combine(GetTempDirectory(), FolderName);
            // Only deletes an existing folder. The folder is created later, together with its
            // DataTables or MiscTables subfolder, because CreateDirectory also makes missing
            // parents.
            if (Directory.Exists(folderPath))
            {
                Directory.Delete(folderPath, true);
            }
            return folderPath;
        }
        catch
        {
        }
        return string.Empty;
    }

    private static string GetTempDirectory()
    {
        return Path.Combine(Path.GetTempPath(), Helper.TemporaryFolderName);
    }

    private static string GetDataTablesDirectory(string BaseFolderPath)
    {
        string folderPath = Path.Combine(BaseFolderPath, Helper.DataTablesFolderName);
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }
        return folderPath;
    }

    private static string GetMiscTablesDirectory(string BaseFolderPath)
    {
        string folderPath = Path.Combine(BaseFolderPath, Helper.MiscTablesFolderName);
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }
        return folderPath;
    }

    private static bool IsInsideFolder(string path, string folder)
    {
        // The trailing separator stops a sibling such as DataTablesX from matching. For example,
        // C:\T\DataTables\..\x.txt resolves to C:\T\x.txt and returns false.
        string fullFolder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(folder)) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
    }

    private static string GetLogFilePath()
    {
        return Path.Combine(GetTempDirectory(), Helper.LogFileName);
    }

    private static void WriteLogFileHeaderRow(ref CsvFileWriter csvWriter)
    {
        // Four headings, matching the four values in every success or failure row that Main
        // writes.
        var header = new StringCollection();
        header.Add(Helper.LogFileHeader_FileName);
        header.Add(Helper.LogFileHeader_FileType);
        header.Add(Helper.LogFileHeader_FolderName);
        header.Add(Helper.LogFileHeader_Status);
        csvWriter.WriteProperties(header);
    }
}
