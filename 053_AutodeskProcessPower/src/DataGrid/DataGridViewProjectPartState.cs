using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// This class encapsulates the state of the Data grid view for a project part
    /// </summary>
    internal class DataGridViewProjectPartState
    {
        #region Constructors
        /// <summary>
        /// Construct a data grid state for a project part
        /// </summary>
        /// <param name="projectname">The name of the project</param>
        /// <param name="partname">The name of the part</param>
        public DataGridViewProjectPartState(string projectname, string partname)
        {
            // Inits
            m_changeNodes = new Hashtable();
            // Null means the settings file has not been read yet; GetUserColumnOrder loads it
            // lazily on first use.
            m_ColumnPersist = null;

            // Save the project and part names
            m_projectname = projectname;
            m_partname = partname;

			m_pnpViewStatus = new Dictionary<string, Hashtable>();
			m_userHiddenColumns = new Dictionary<string, Hashtable>();
        }
		#endregion

		#region Pubilc Attributes
		/// <summary>
        /// Get the project name
        /// </summary>
        public string ProjectName
        {
            get	{ return m_projectname;	}
        }
        
        /// <summary>
        /// Get the part name
        /// </summary>
        public string PartName
        {
            get { return m_partname; }
        }

		/// <summary>
		/// Each mode id gets its own table, created empty on first request, so callers never
		/// receive null.
		/// </summary>
		public Hashtable GetDataViewState( string modeId )
		{
			if( ! m_pnpViewStatus.ContainsKey( modeId ) )
				m_pnpViewStatus.Add( modeId, new Hashtable() );
			return m_pnpViewStatus[ modeId ];
		}

		/// <summary>
		/// Same lazy per-mode creation as GetDataViewState, kept in a separate dictionary.
		/// </summary>
		public Hashtable GetHiddenColumnsState( string modeId )
		{
			if( ! m_userHiddenColumns.ContainsKey( modeId ) )
				m_userHiddenColumns.Add( modeId, new Hashtable() );

			return m_userHiddenColumns[ modeId ];
		}
        /// <summary>
        /// Gets the column order the user wants, loading it from its file on first use
        /// </summary>
        public PnPDataGridColumnPersist GetUserColumnOrder()
        {
            // If we haven't looked in the special file yet
            // do the work to see if there is any persist information and stuff it in the hash table
            if ( m_ColumnPersist == null )
                DeserializeColumnOrder();
			return m_ColumnPersist;
        }

        /// <summary>
        /// Gets whether the column order chanted for a pnp object type
        /// The status has to be reset explicity once it has been used
        /// </summary>
        /// <param name="nodename"></param>
        /// <returns></returns>
        public bool GetColumnOrderChangedStatus(string nodename)
        {
            if ( nodename == null )
                return false;
            // Unknown nodes and null report unchanged; the flag stays set until a caller clears it
            // explicitly.
            return m_changeNodes.Contains( nodename ) && (bool)m_changeNodes[ nodename ];
        }
        
        /// <summary>
        /// Set column order changed status
        /// </summary>
        /// <param name="nodename"></param>
        /// <param name="status"></param>
        public void SetColumnOrderChangedStatus(string nodename, bool status)
        {
            if ( nodename == null )
                return;
            // Adds or overwrites, so repeated calls for one node never throw on a duplicate key.
            if ( m_changeNodes.Contains( nodename ) )
                m_changeNodes[ nodename ] = status;
            else
                m_changeNodes.Add( nodename, status );
        }
        #endregion

        #region Private Helper Methods
        /// Deserialize the PersistedColumnOrder in its own file
        private void DeserializeColumnOrder()
        {
            // A missing or unreadable file is swallowed and replaced by an empty order, so
            // m_ColumnPersist is never null after this runs.
            string fileName = "n/a";
            try 
            {
                // Get where settings are saved
                fileName = GetPersisiFileName();

                // Has to exist already -- of course
                m_ColumnPersist = PnPDataGridColumnPersist.FromXmlFile(fileName);
            }
            catch { }
            // If we didn't find the column persist class try creating one
            if ( m_ColumnPersist == null )
                m_ColumnPersist = new PnPDataGridColumnPersist();
        }

		/// <summary>
		/// Writes only when the order has been loaded or created; the target directory is created
		/// on demand and write errors are swallowed.
		/// </summary>
		public void SerializeColumnOrder()
		{
			try 
			{
				if(m_ColumnPersist != null)
				{
					// Get where settings are saved
					string fileName = GetPersisiFileName();
					string dirName = Path.GetDirectoryName( fileName );
					// Force creation of this directory under Roamable root support folder    
					if ( !Directory.Exists( dirName ) )
						Directory.CreateDirectory( dirName );

					// Stream file to it    
					m_ColumnPersist.ToXmlFile( fileName );
				}
			}
			catch( Exception )
			{
			}
		}

        /// <summary>
        /// Return the name of the serialized 
        /// </summary>
        /// <returns></returns>
        private string GetPersisiFileName()
        {
            // Get where settings are saved
            string persistFilename = string.Empty;

            // With no current host services the path stays empty, and the read and write that
            // follow fail inside their catch blocks.
            if (HostApplicationServices.Current != null)
            {
                persistFilename = HostApplicationServices.Current.RoamableRootFolder;
                // One file per project and part, e.g. project "P1", part "Piping" gives
                // "<root>Support\PnPProjects\P1.Piping.dms"; the root is assumed to end with a
                // separator.
                persistFilename = string.Format("{0}Support\\PnPProjects\\{1}.{2}.dms", persistFilename, ProjectName, PartName);
            }
            return persistFilename;
        }
        #endregion

        #region Private Fields
        private string m_projectname;                               // The name of the project
        private string m_partname;                                  // THe name of the part
        private Hashtable m_changeNodes;                            // Holds whether or not a column order has changed
        private PnPDataGridColumnPersist m_ColumnPersist;           // The column order user wants
		private Dictionary<string, Hashtable> m_pnpViewStatus;		// Holds PnPDataGridView status
		private Dictionary<string, Hashtable> m_userHiddenColumns;	// Holds the hidden columns status
        #endregion
    }
}
