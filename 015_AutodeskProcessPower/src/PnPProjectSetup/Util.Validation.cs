using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Microsoft.Data.SqlClient;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    // The members 015's project setup pages, create-project wizard and commands call.
    public partial class Util
    {
        /// <summary>
        /// Asks for a file with the framework's open dialog: filter, allowed extensions (without dots; any when empty),
        /// whether it must exist, the title and the folder it starts in. False when cancelled or the file doesn't fit.
        /// </summary>
        public static bool SelectFileUsingNETDialog(out string path, string filter, StringCollection extensions, bool mustExist, string title = null, string initialDirectory = null)
        {
            path = null;
            using (OpenFileDialog dlg = new OpenFileDialog() { Filter = filter ?? string.Empty, CheckFileExists = mustExist })
            {
                if (!string.IsNullOrEmpty(title))
                    dlg.Title = title;
                if (!string.IsNullOrEmpty(initialDirectory))
                    dlg.InitialDirectory = initialDirectory;
                if (dlg.ShowDialog() != DialogResult.OK)
                    return false;
                path = dlg.FileName;
            }
            string extension = Path.GetExtension(path).TrimStart('.');
            return extensions == null || extensions.Count == 0 || extensions.Cast<string>().Any(x => string.Equals(x.TrimStart('.'), extension, StringComparison.OrdinalIgnoreCase));
        }

        private static string SqlConnectionString(string server, string userName, string password, string database)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder() { DataSource = server, InitialCatalog = database, ConnectTimeout = 15 };
            if (string.IsNullOrEmpty(userName))
                builder.IntegratedSecurity = true;
            else
            {
                builder.UserID = userName;
                builder.Password = password;
            }
            return builder.ConnectionString;
        }

        /// <summary>Whether the SQL Server instance takes a connection with this login (Windows login when userName is empty); errMsg says why not.</summary>
        public static bool TestSQLServerConnection(string server, string userName, string password, ref string errMsg)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(SqlConnectionString(server, userName, password, "master")))
                {
                    connection.Open();
                }
                return true;
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Whether the databases can be made on the instance: none of them exists there yet. When some exist, they are
        /// named in missingDBsMsg and sameMachine is set (the instance answered, so the prefix is taken on it); when the
        /// instance can't be asked, sameMachine stays false.
        /// </summary>
        public static bool TestSQLServerDatabaseNames(string server, string userName, string password, string[] databaseNames, out bool sameMachine, ref string missingDBsMsg)
        {
            sameMachine = false;
            try
            {
                using (SqlConnection connection = new SqlConnection(SqlConnectionString(server, userName, password, "master")))
                using (SqlCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    command.CommandText = "SELECT name FROM sys.databases WHERE name IN (" + string.Join(",", databaseNames.Select((x, i) => "@p" + i)) + ")";
                    for (int i = 0; i < databaseNames.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, databaseNames[i]);
                    StringCollection existing = new StringCollection();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            existing.Add(reader.GetString(0));
                    }
                    if (existing.Count == 0)
                        return true;
                    sameMachine = true;
                    missingDBsMsg = string.Join(Environment.NewLine, existing.Cast<string>());
                    return false;
                }
            }
            catch (Exception e)
            {
                missingDBsMsg = e.Message;
                return false;
            }
        }

        /// <summary>A class or property name as the database takes it: a letter or underscore, then letters, digits and underscores.</summary>
        public static bool CheckValidCharactersForClassOrPropertyName(string name)
        {
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, @"^[\p{L}_][\p{L}\p{N}_]*$");
        }

        /// <summary>A category, selection list or file name format field name: no character a settings key or file name can't hold.</summary>
        public static bool CheckValidCharactersForCategoryOrPropertyName(string name)
        {
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.IndexOfAny(new[] { '.', '[', ']', '\'', '"', '&', '<', '>', '/', '\\' }) < 0;
        }

        /// <summary>Whether the P&amp;ID part (b2d) or the piping part already has a class of this name.</summary>
        public static bool IsExistingClassName(string name, bool b2d)
        {
            Project part = PlantApplication.ProjectPart(b2d ? "PnId" : "Piping");
            PnPDatabase db = part == null ? null : part.CacheDatabase;
            return db != null && db.Tables.Cast<PnPTable>().Any(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The data view of this id in the P&amp;ID part (b2d) or the piping part, or null.</summary>
        public static ProjectDataView GetProjectDataView(string viewId, bool b2d)
        {
            Project part = PlantApplication.ProjectPart(b2d ? "PnId" : "Piping");
            return part == null ? null : part.Views.FirstOrDefault(x => string.Equals(x.Id, viewId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
