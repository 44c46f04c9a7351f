using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    /// <summary>The external database settings of the current project: its data sources and the mappings to them.</summary>
    public static partial class XDBUtils
    {
        /// <summary>The file the project's external database definitions are kept in (Current.def in the project folder); empty without a project.</summary>
        public static string GetXDBDefFilePath()
        {
            var project = PlantApplication.CurrentProject;
            return project == null || string.IsNullOrEmpty(project.ProjectFolderPath) ? string.Empty : Path.Combine(project.ProjectFolderPath, "Current.def");
        }

        /// <summary>The manager's data sources as the panel lists them; bCheckConnection: each is tried (with no user) and flagged when it can't be reached.</summary>
        public static List<DataSourceItem> GetDataSources(PnPXDbReferenceManager mgr, bool bCheckConnection)
        {
            if (mgr == null || mgr.Datasources == null)
                return null;
            List<DataSourceItem> items = new List<DataSourceItem>();
            foreach (PnPXDbDatasource ds in mgr.Datasources)
            {
                bool isConnectable = true;
                if (bCheckConnection)
                {
                    try
                    {
                        ds.Connect(string.Empty, string.Empty);
                    }
                    catch
                    {
                        isConnectable = false;
                    }
                }
                items.Add(new DataSourceItem() { Name = ds.Name, ConnectionString = ds.ConnectionString, IsConnectable = isConnectable });
            }
            return items;
        }

        /// <summary>Removes the manager's mappings (references) to the data source.</summary>
        public static void RemoveMappings(string dataSourceName, PnPXDbReferenceManager mgr)
        {
            if (mgr == null || mgr.References == null || string.IsNullOrEmpty(dataSourceName))
                return;
            foreach (PnPXDbReference reference in mgr.References.Where(r => r.Referenced != null &&
                string.Compare(r.Referenced.DatasourceName, dataSourceName, StringComparison.OrdinalIgnoreCase) == 0).ToList())
            {
                mgr.References.Remove(reference);
            }
        }

        /// <summary>A name for a data source from its connection string: its catalog, else its data source's file name; null when it names neither.</summary>
        public static string GetDataSourceName(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return null;
            OleDbConnectionStringBuilder builder;
            try
            {
                builder = new OleDbConnectionStringBuilder(connectionString);
            }
            catch (ArgumentException)
            {
                return null;
            }
            object catalog;
            if (builder.TryGetValue("Initial Catalog", out catalog) && !string.IsNullOrEmpty(Convert.ToString(catalog)))
                return Convert.ToString(catalog);
            string dataSource = builder.DataSource;
            return string.IsNullOrEmpty(dataSource) ? null : Path.GetFileNameWithoutExtension(dataSource.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
