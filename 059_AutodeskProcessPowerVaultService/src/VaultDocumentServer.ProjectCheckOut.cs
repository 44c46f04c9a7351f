using System.Data;
using System.IO;
using System.Xml.Serialization;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Microsoft.Data.SqlClient;
using File = Autodesk.Connectivity.WebServices.File;
using Folder = Autodesk.Connectivity.WebServices.Folder;
using ByteArray = Autodesk.Connectivity.WebServices.ByteArray;
using CheckoutFileOptions = Autodesk.Connectivity.WebServices.CheckoutFileOptions;
using PnPProjectPartFactory = Autodesk.ProcessPower.ProjectManager.PnPProjectPartFactory;
using PnPProjectPartFactoryRegistry = Autodesk.ProcessPower.PlantInstance.PnPProjectPartFactoryRegistry;
using FileExistsChecker = Autodesk.ProcessPower.Common.FileExistsChecker;

namespace Autodesk.ProcessPower.VaultService
{
	/// <summary>
	/// Provides implementation of <see cref="DocumentServer"/> methods to operate with Autodesk
	/// Vault server.
	/// </summary>
	public partial class VaultDocumentServer : DocumentServer, IDisposable
	{
		/// <summary>
		/// Download project from Vault
		/// </summary>
		/// <param name="docprj">Vault representation of plant project</param>
		/// <param name="localpath">Local path to download project items to</param>
		/// <param name="bShallow">Flag indicating whether all project items need to be downloaded</param>
		/// <returns>PlantProject</returns>
		public PlantProject DownloadProject( DocProject docprj, string localpath, bool bShallow, CancellationToken ct = default ( CancellationToken ) )
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotConnected, null );
			if( string.IsNullOrEmpty( localpath ) )
				throw new System.NullReferenceException( "Empty or null local path" );
			ThrowIfNoPermissions( PermissionsToBrowse );

			if( ct.IsCancellationRequested ) throw new OperationCanceledException( "UserCancelled" );

			// Downloads only into a folder that is missing or empty. Existing content is never
			// merged.
			if( Directory.Exists( localpath ) && !IsDirectoryEmpty( localpath ) )
				throw new DocumentServiceException( ErrorCode.ProjectFolderNotEmpty, null );
			
			// Drops the cached file list so the project folder and file lookups that follow read
			// current server state.
			ExpireFileCache();
			if( !( GetProjectFolder() is VaultDocFolder ) )
				throw new DocumentServiceException( ErrorCode.ProjectFolderNotSpecified, null );

			PlantProject pplant = null;
			try
			{
				//within try block because of the possibility of Access Denied exception 
				Directory.CreateDirectory( localpath );
				this.LocalPath = localpath;
				string localprjxmlpath = string.Empty;

				// 0. If cancelled
				if( ct.IsCancellationRequested ) throw new OperationCanceledException( "UserCancelled" );

				// 1. Project.XML
				localprjxmlpath = Path.Combine( localpath, PlantProject.ProjectFileName );
				DownloadLatestDocVersion( "Project.Xml", localprjxmlpath );
				if( ct.IsCancellationRequested ) throw new OperationCanceledException( "UserCancelled" );

				pplant = PlantProject.LoadProjectPartial( localprjxmlpath );
				pplant.DocumentService = this;
				if( ct.IsCancellationRequested ) throw new OperationCanceledException( "UserCancelled" );

				// 2. Project files and folders
				pplant.DownloadFilesContentFromDocumentServer( this );

				// 3. Project projectparts
				foreach( string partname in pplant.ProjectParts.Names )
				{
					if( ct.IsCancellationRequested ) throw new OperationCanceledException( "UserCancelled" );

					//---3.1 download database files that are used as links
					bool bShadow = true;
					// Tries the shadow master-database link first; if that file does not show up
					// locally within 3 seconds, the second pass downloads the non-shadow link
					// instead. When neither appears, the loop just ends and the part is processed
					// anyway.
					for( int i = 0; i < 2; i++ )
					{
						string sMDB = GetMasterDatabaseLinkFileName( partname, bShadow );
						string linkFilePath = GetMasterDatabaseLinkPath( partname, bShadow );
						DownloadLatestDocVersion( sMDB, linkFilePath );
						if( FileExistsChecker.FileExists( linkFilePath, 3000 ) ) //wait no more than 3 seconds 
							break;
						bShadow = false;
					}
					if( ct.IsCancellationRequested ) throw new OperationCanceledException( "UserCancelled" );

					//----3.2 download the database files
					string sProjFile = pplant.ProjectParts.GetPartRelativePath( partname );
					if( !string.IsNullOrEmpty( sProjFile ) )
					{
						string partpath = Path.Combine( localpath, sProjFile );
						DownloadLatestDocVersion( sProjFile, partpath );
						
						Project p = null;
						PnPProjectPartFactory fact = PnPProjectPartFactoryRegistry.GetFactory( partname );
						if( fact != null )
							p = fact.CreateInstance();
						if( p != null )
						{
							if( ct.IsCancellationRequested ) throw new OperationCanceledException( "UserCancelled" );

							// Setting the owner before Load keeps the part from loading its
							// project parts file again on its own.
							p.OwnerPlantProject = pplant; //to avoid expansive operations like loading projectparts.xml 
							if( p.Load( partpath, false ) )
							{
								pplant.ProjectParts[partname] = p;
								//---3.3 reopen local database with ReadWrite access
								if( ct.IsCancellationRequested ) throw new OperationCanceledException( "UserCancelled" );

								if( !bShallow )
								{
									// Full download only: opens the server master database through
									// its link and copies it into a local SQLite cache under the
									// project folder. A shallow download skips the copy and points
									// DataCacheFile at the shadow link.
									using( PnPDatabase db = PnPDatabase.Open( GetMasterDatabaseLink( partname ), false, false, true ) )
									{
										string sPath = Path.Combine( LocalPath, p.DataCacheFileRelativePath );
										PnPDatabaseLink dblink = new PnPDatabaseLink() { DatabaseEngine = PnPDatabase.SQLiteEngineClass };
										dblink.Add( DataSource, sPath );
										NotifyDocOperationProgessDownloaded( GetMasterDatabaseLinkFileName( partname, false ) );
										using( PnPDatabase localDb = PnPDatabase.CreateCopy( dblink, db ) )
										{
											// The checkout-state column has to exist before
											// AcceptChanges. Otherwise the copied rows are
											// committed without it, and adding it later would show
											// up as pending changes.
											AddCheckOutStateColumn( localDb ); //add the checkoutstate column before any changes are accepted
											localDb.AcceptChanges();
											localDb.Close();
											NotifyDocOperationProgessDownloaded( sPath );
										}
										p.DataCacheFile = sPath;
									}
								}
								else
									p.DataCacheFile = GetMasterDatabaseLinkPath( partname, true );
								if( ct.IsCancellationRequested ) throw new OperationCanceledException( "UserCancelled" );

								CommonFileArea.Area.ClearUnresolvedPaths();
								DataLinksManager dlm = p.DataLinksManager;

								// 4. Project files and folders
								p.DownloadFromDocumentServer( this, false );
							}
						}
					}
				}
				if( ct.IsCancellationRequested ) throw new OperationCanceledException( "UserCancelled" );

				// 5. Anchor
				string anchorpath = Path.Combine( localpath, MetadataAnchor );
				// The anchor is downloaded last. A copy that fails earlier therefore has no anchor
				// and is not treated as downloaded, since DisableProjectUnconditional also marks a
				// project un-downloaded by removing the anchor.
				DownloadLatestDocVersion( MetadataAnchor, anchorpath );


				// 6. Update projectpart file paths to local paths
				pplant.Close();
				pplant = PlantProject.LoadProject( localprjxmlpath, true );
				pplant.DocumentService = this;
				ProjectName = pplant.Name;
			}
			catch( Exception e )
            {
				try
				{
					CleanDirectory(localpath);
				}
				catch { }
                HandleError(e, ErrorCode.DownloadProjectFailed);
            }
			// Returns null if HandleError returns instead of throwing.
			return pplant;
		}

		/// <summary>
		/// Retrieve URI of project style folder
		/// </summary>
		/// <param name="style">Drawing style name</param>
		/// <returns></returns>
		/// <remarks>
		/// Always throw exception
		/// </remarks>
		public string GetProjectStyleFolderURN( string style )
		{
			throw new DocumentServiceException( ErrorCode.NotSupported, null );
		}

		/// <summary>
		/// Download ISO drawing style from project
		/// </summary>
		/// <param name="docprj">Target Vault project</param>
		/// <param name="localpath">Local path to place style file to</param>
		/// <returns></returns>
		/// <remarks>
		/// Always throw exception
		/// </remarks>
		public string DownloadIsoStyles( DocProject docprj, string localpath )
		{
			throw new DocumentServiceException( ErrorCode.NotSupported, null );
		}

		/// <summary>
		/// Disable project opening and deletes all project links
		/// </summary>
		/// <param name="project">Project object to disable</param>
		public void DisableProject( PlantProject project )
		{
			// Refuses while the project settings, or any DWG or MISC file of a part, are checked
			// out by this user; removing links then would orphan those checkouts.
			if( ProjectCheckedOutByMe( project ) )
				throw new DocumentServiceException( ErrorCode.ProjectIsCheckedOut, null );

			//--- Validate Project Part for Files checked Out by me
			foreach( Project p in project.ProjectParts )
				if( HasLocallyCheckedOutItems( p.GetProjectItemsByType( "DWG" ) ) ||
						HasLocallyCheckedOutItems( p.GetProjectItemsByType( "MISC" ) ) )
						throw new DocumentServiceException( ErrorCode.ProjectIsCheckedOut, null );

			DisableProjectUnconditional( project );
		}

		/// <summary>
		/// Checks local workspace to check if requirements for working with documents server workspace exists.
		/// </summary>
		/// <param name="bCheckPermissions">Boolean flag identifying whether to check permissions.</param>
		/// <returns>true, if workspace validated successfully.</returns>
		/// <remarks>
		/// For non-vault server will always return true.
		/// </remarks>
		public bool ValidateLocalWorkspace( bool bCheckPermissions )
		{
			return true;
		}

		/// <summary>
		/// Check if specified project part have items checked out.
		/// </summary>
		/// <param name="items"></param>
		/// <returns></returns>
		private bool HasLocallyCheckedOutItems( List<PnPProjectItem> items )
		{
			if( items != null )
				foreach( PnPProjectItem item in items )
				{
					if( CheckedOutByMe( item as PnPProjectFile ) )
						return true;
				}
			return false;
		}

		/// <summary>
		/// Deletes project links unconditionally. Called by user or when failed to checkout a project.
		/// </summary>
		/// <param name="project">Project object to delete links for.</param>
		private void DisableProjectUnconditional( PlantProject project )
		{
			// Vault columns and project variables are removed from every part database first.
			// After that the files are made writable and the master and shadow databases are
			// deleted.
			foreach( Project projpart in project.ProjectParts )
			{
				PnPDatabase db = projpart.DataLinksManager.GetPnPDatabase();
				if( db != null )
				{
					RemoveVaultColumns( db );
					RemoveProjectVariables( db );
					db.AcceptChanges();
				}
			}
			foreach( Project projpart in project.ProjectParts )
			{
				SetProjectFilesReadOnly( projpart, false );
				string dbpath = GetMasterDatabaseLinkPath( projpart.PartName , false ); //delete master database
				if( System.IO.File.Exists( dbpath ) )
					DeleteFileForced( dbpath );
				dbpath = GetMasterDatabaseLinkPath( projpart.PartName , true ); //delete master shadow database
				if( System.IO.File.Exists( dbpath ) )
					DeleteFileForced( dbpath );
			}
			//to mark project as un-downloaded, we need to remove anchor file
			string anchor = System.IO.Path.Combine( project.ProjectFolderPath, MetadataAnchor );
			if( System.IO.File.Exists( anchor ) )
				DeleteFileForced( anchor );
		}

		/// <summary>
		/// Check if local project is up to date
		/// </summary>
		/// <param name="prj">Project to check</param>
		/// <returns>True if local project is the same as on the server</returns>
		public override bool IsLocalProjectTheSame( PlantProject prj, bool bRefresh = false )
		{
			return IsLocalFileTheSame( prj, MetadataAnchor, bRefresh );
		}

		/// <summary>
		/// Mark local project as modified
		/// </summary>
		/// <param name="prj">Project to mark</param>
		public void LocalProjectModified( PlantProject prj )
		{
			if( !ProjectCheckedOutByMe( prj ) )
				throw new DocumentServiceException( ErrorCode.ProjectIsNotLocallyCheckedOut, null );

			// Writing the current time changes the local anchor, so a later comparison with the
			// server anchor reports the local project as different.
			System.IO.File.WriteAllText( Path.Combine( prj.ProjectFolderPath, MetadataAnchor ), DateTime.Now.ToString() );
		}

		/// <summary>
		/// Checkout project
		/// </summary>
		/// <param name="prj">Project to checkout</param>
		/// <returns>Vault project</returns>
		public DocProject CheckOutProject( PlantProject prj )
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotLoggedIn, null );
			ThrowIfNoPermissions( PermissionsToEditProjectSettings );

			File checkedout = null;
			var wsmgr = ServiceManager;
			string plock = null;
			using( ExpireCache expirecache = new ExpireCache( this ) )
			{
				ExpireFileCache();
				try
				{
					string localanchor = Path.Combine( prj.ProjectFolderPath, MetadataAnchor );

					GetProjectFolder();
					var df = GetDocFile( MetadataAnchor ) as VaultDocFile;
					//check that server is OnSite
					if( !IsMetadataOnSite( prj, df ) )
						throw new DocumentServiceException( ErrorCode.ProjectNotOnSite, null );

					// The comparison runs before the checkout, because checking out rewrites the
					// local anchor with server content. If the copy was stale, the metadata is
					// downloaded afterwards.
					bool bSame = IsLocalProjectTheSame( prj );

					// actually check out the file
					ByteArray contents;
					checkedout = CheckoutFile( df.File.Id, CheckoutFileOptions.Master, Environment.MachineName, localanchor, "Editing project settings", true, out contents );
					WriteBytesToFile( localanchor, contents );
					if( !bSame )
						DownloadProjectMetadata( prj );

					// The lock file holds the id of the checked-out anchor version and is kept
					// read-only. When offline, ProjectCheckedOutByType treats its existence alone
					// as "checked out by me".
					plock = Path.Combine( prj.ProjectFolderPath, PLOCK );
					//if file is deleted remotely other user on same machine will overide it
					DeleteFileForced( plock );

					System.IO.File.WriteAllText( plock, checkedout.Id.ToString() );
					SetFileReadOnly( plock, true );

					return MakeVaultDocProject( checkedout, GetProjectFolder() as VaultDocFolder );
				}
				catch( Exception e )
				{
					// Rolls back a partial checkout: the server checkout is undone and any lock
					// file written is deleted before the error is reported.
					if( checkedout != null )
					{
						ByteArray bytes = null;
						UndoCheckoutFile( checkedout.MasterId, false, out bytes );
					}
					if( plock != null )
						DeleteFileForced( plock );
					HandleError( e, ErrorCode.CheckOutFailed );
				}
			}

			// Reached only when HandleError does not throw.
			return null;
		}

		/// <summary>
		/// Simple CheckOutProject. Checks out project,  but does not compares and backups anchor data
		/// </summary>
		internal void CheckOutProject_Light( PlantProject prj )
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotLoggedIn, null );
			ThrowIfNoPermissions( PermissionsToCheckOutCheckInFile );

			File checkedout = null;
			var wsmgr = ServiceManager;
			string plock = null;
			try
			{
				string localanchor = Path.Combine( prj.ProjectFolderPath, MetadataAnchor );

				// Unlike CheckOutProject, there is no on-site check, no anchor comparison and no
				// metadata download. Only the anchor is checked out and the lock file written.
				File anchorFile = GetMetadataAnchorFile( prj );
				if( anchorFile == null ) //File not on Server
					throw new DocumentServiceException( ErrorCode.ProjectNotFound, null );
	            	
				ByteArray contents;
				checkedout = CheckoutFile( anchorFile.Id, CheckoutFileOptions.Master, Environment.MachineName, localanchor, "Checking out project", true, out contents );
				WriteBytesToFile( localanchor, contents );

				plock = Path.Combine( prj.ProjectFolderPath, PLOCK );
				//if file is deleted remotely other user on same machine will overide it
				DeleteFileForced( plock );
				System.IO.File.WriteAllText( plock, checkedout.Id.ToString() );
				SetFileReadOnly( plock, true );
			}
			catch( Exception e )
			{
				if( checkedout != null )
				{
					ByteArray bytes = null;
					UndoCheckoutFile( checkedout.MasterId, false, out bytes );
				}
				if( plock != null )
					DeleteFileForced( plock );
				HandleError( e, ErrorCode.CheckOutFailed );
			}
		}

		/// <summary>
		/// Checkin project.
		/// </summary>
		/// <param name="prj">Project to checkin</param>
		/// <param name="comments">Checkin comment</param>
		/// <param name="handler">Progress handler</param>
		public void CheckInProject( PlantProject prj, string comments, MetadataSyncHandler handler )
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotLoggedIn, null );
			ThrowIfNoPermissions( PermissionsToEditProjectSettings );

			using( ExpireCache expirecache = new ExpireCache( this ) )
			{
				try
				{
					SubmitProjectMetadata( prj, comments, handler, false );
					// The lock file is removed only after the metadata was submitted. If
					// submission fails the lock stays and the project still reads as checked out
					// by me offline.
					DeleteFileForced( Path.Combine( prj.ProjectFolderPath, PLOCK ) );
				}
				catch( Exception e )
				{
					HandleError( e, ErrorCode.CheckOutFailed );
				}
			}
		}

		/// <summary>
		/// Undo project checkout
		/// </summary>
		/// <param name="prj">Project to undo checkout</param>
		/// <param name="handler">Progress handler</param>
		public void UndoCheckOutProject( PlantProject prj, MetadataSyncHandler handler, bool bAdmin = false )
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotLoggedIn, null );
			ThrowIfNoPermissions( PermissionsToEditProjectSettings );

			if( !ProjectCheckedOutByMe( prj ) )
				throw new DocumentServiceException( ErrorCode.ProjectIsNotLocallyCheckedOut, null );

			try
			{
				using( ExpireCache expirecache = new ExpireCache( this ) )
				{
					// Metadata is restored from the server before the anchor checkout is undone,
					// while the anchor is still checked out here.
					DownloadProjectMetadata( prj, handler ); //we need to restore the original state of anchor at local copy
					UndoCheckOutProjectAnchor( prj );
					DeleteFileForced( Path.Combine( prj.ProjectFolderPath, PLOCK ) );
				}
			}
			catch( Exception e )
			{
				HandleError( e );
            }
		}

		/// <summary>
		/// Simple CheckOutProject. Un-Checks-out project,  but does not compares and restore anchor data
		/// </summary>
		internal void UndoCheckOutProject_Light( PlantProject prj )
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotLoggedIn, null );
			ThrowIfNoPermissions( PermissionsToCheckOutCheckInFile );
			try
			{
				string localanchor = Path.Combine( prj.ProjectFolderPath, MetadataAnchor );

				File anchorFile = GetMetadataAnchorFile( prj );
				if( anchorFile == null ) //File not on Server
					throw new DocumentServiceException( ErrorCode.ProjectNotFound, null );
				
	            ByteArray contents;
				File f = UndoCheckoutFile( anchorFile.MasterId, true, out contents );
				WriteBytesToFile( localanchor, contents );
				// The anchor's write time is set to the server modification date so later
				// same-file checks match the server version.
				SetLastWriteTimeForced( localanchor, f.ModDate );

				DeleteFileForced( Path.Combine( prj.ProjectFolderPath, PLOCK ) );
			}
			catch( Exception e )
			{
				HandleError( e );
			}
		}

		/// <summary>
		/// Fix project database
		/// </summary>
		/// <param name="prj">Target project</param>
		/// <remarks>
		/// This function will check for item deletes and adds 
		/// that was not properly commited into a project transaction.
		/// </remarks>
		public void ReconcileProjectDatabase( PlantProject prj ) 
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotLoggedIn, null );
			ThrowIfNoPermissions( PermissionsToManageProjectStructure );

			using( ExpireCache expirecache = new ExpireCache( this ) )
			{
				try
				{
					string localanchor = Path.Combine( prj.ProjectFolderPath, MetadataAnchor );

					File anchorFile = GetMetadataAnchorFile( prj );
					if( anchorFile == null )
						throw new DocumentServiceException( ErrorCode.ProjectNotFound, null );

					// Reconciling is refused while the project is checked out, since it rewrites
					// file ids in the local database.
					if( anchorFile.CheckedOut )
						throw new DocumentServiceException( ErrorCode.ProjectIsCheckedOut, null );

					SetAnchorVariableForPlantProject( prj, anchorFile.Id );

					//update file info from server
					foreach( Project projPart in prj.ProjectParts )
					{
						foreach( PnPProjectFile file in projPart.ProjectFiles )
						{
							// Files without a stored master id, read as -1, were never added to
							// the server and are skipped.
							long prevmasterid = GetLongProjectItemProperty( file, GetProjectItemPartName( file ), false, VaultFileMasterId, -1 );
							if( prevmasterid < 0 )
								continue;
							File currentFile = ServiceManager.DocumentService.GetLatestFileByMasterId( prevmasterid );

							long prevversid = GetLongProjectItemProperty( file, GetProjectItemPartName( file ), true, VaultFileId, -1 );
							// Ids are refreshed only when the server holds a newer version that is
							// not checked out. The checkout state is reset to Undefined.
							if( prevversid != currentFile.Id )
							{
								if( !currentFile.CheckedOut )
								{
									SetFileIdsForProjectItem(
										file,
										projPart.PartName,
										currentFile.MasterId,
										currentFile.Id,
										null,
										CheckOutState.Undefined,
										currentFile.Cloaked,
										null,
										true, true );
								}
							}
						}
					}
				}
				catch( Exception e )
				{
					HandleError( e );
				}
			}
		}

		/// <summary>
		/// Get a document project info for specified project
		/// </summary>
		/// <param name="prj">Project to get a document project for</param>
		/// <returns>Vault document project (null if no vault backup project exists)</returns>
		public DocProject GetDocProject( PlantProject prj )
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotLoggedIn, null );
			ThrowIfNoPermissions( PermissionsToBrowse );

			try
			{
				VaultDocFile df = GetDocFile( MetadataAnchor ) as VaultDocFile;
				if( df != null )
					return MakeVaultDocProject( df.File, GetProjectFolder() as VaultDocFolder );
			}
			catch( Exception e )
			{
				HandleError( e );
			}

			return null;
		}

		/// <summary>
		/// Get a document project info for specified path
		/// </summary>
		/// <param name="path">Path to get a document project for</param>
		/// <returns>Vault document project (null if no vault backup project exists)</returns>
		public DocProject GetDocProject( string path )
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotLoggedIn, null );
			ThrowIfNoPermissions( PermissionsToBrowse );

			using( Timer tm = new Timer( string.Format( "GetDocProject ('{0}')", path ) ) )
			{
				try
				{
					string anchorpath = string.Format( "{0}/{1}", path, MetadataAnchor );
					var folder = ServiceManager.DocumentService.GetFolderByPath(path); 
					if( folder != null )
					{
						var files = ServiceManager.DocumentService.FindLatestFilesByPaths(new[] { anchorpath });
						// FindLatestFilesByPaths gives one entry per path. An id of zero or less
						// is read as the anchor not existing in that folder.
						if( files != null && files[0] != null && files[0].Id > 0 )
						{
							return MakeVaultDocProject( files[0], MakeVaultDocFolder( folder ) );
						}
					}
				}
				catch {}
			}
			return null;
		}

		/// <summary>
		/// Get folder size
		/// </summary>
		/// <param name="prj">Project to get a size for</param>
		/// <returns></returns>
		public long GetProjectSize( DocProject prj )
		{
			if( prj == null )
				return 0;

			using( Timer tm = new Timer( "GetProjectSize" ) )
			{
				VaultFileCache cache = null;
				try
				{
					// The existing cache is reused only when it is built and covers the same
					// project folder, compared without regard to case. Otherwise a new one is
					// built for that folder.
					if( m_projectFolder != null &&
						string.Compare( m_projectFolder.Path, prj.ProjectFolder.Path, StringComparison.OrdinalIgnoreCase ) == 0 &&
						m_fileCache != null && m_fileCache.Built )
					{
						cache = m_fileCache;
					} else {
						VaultDocFolder vaultfolder = prj.ProjectFolder as VaultDocFolder;
						cache = new VaultFileCache( this );
						cache.Build( vaultfolder.Folder );
					}
				}
				catch( Exception e ) {
					HandleError( e );
				}
				// If building failed and HandleError returned, cache may be null here.
				return cache.FilesSize;
			}
		}

		/// <summary>
		/// Gets vault project version
		/// </summary>
		/// <param name="plantProj"></param>
		/// <returns>Project version</returns>
		public override Tuple<string, string> GetProjectVersion( PlantProject plantProj )
		{
			VaultDocFile docF = GetDocFile( "Project.xml" ) as VaultDocFile;
			System.Xml.XmlDocument projectXml = GetProjectXml( plantProj, docF, false );
			string ver = GetDocElement( projectXml, "ProjectVersion" );
			string verMinor = GetDocElement( projectXml, "ProjectVersionMinor" );
			return Tuple.Create( ver, verMinor );
		}
			
		/// <summary>
		/// Find out whether specified project is checked out by me 
		/// </summary>
		/// <param name="prj">Project to check</param>
		/// <returns>True if checked out</returns>
		public bool ProjectCheckedOutByMe( PlantProject prj )
		{
			return ProjectCheckedOutByType( prj ) == CheckOutByStatus.Me;
		}

		/// <summary>
		/// Find out whether specified project is checked out by me 
		/// </summary>
		/// <param name="prj">Project to check</param>
		/// <returns>Eenumerator value</returns>
		public CheckOutByStatus ProjectCheckedOutByType( PlantProject prj )
		{
			if( m_login != null )
			{
				ThrowIfNoPermissions( PermissionsToBrowse );

				VaultDocProject vprj = GetDocProject( prj ) as VaultDocProject;
				// Checked out on another machine counts as AnotherMachine. On this machine, a
				// different local anchor path means another user or workspace holds it.
				if( vprj == null || !vprj.CheckedOut )
					return CheckOutByStatus.No;
				else if( string.Compare( vprj.CheckOutMachine, Environment.MachineName, StringComparison.OrdinalIgnoreCase ) != 0 )
					return CheckOutByStatus.AnotherMachine;
				else
				{
					string locAnchor = Path.Combine( prj.ProjectFolderPath, MetadataAnchor );
					if( string.Compare( vprj.CheckOutLocalSpec, locAnchor, StringComparison.OrdinalIgnoreCase ) != 0 )
						return CheckOutByStatus.AnotherUser;
					else
						return CheckOutByStatus.Me;
				}
			}

			// Offline, the checkout state comes only from the local lock file.
			return System.IO.File.Exists( Path.Combine( prj.ProjectFolderPath, VaultDocumentServer.PLOCK ) ) ?
					CheckOutByStatus.Me :
					CheckOutByStatus.No;
		}

		/// <summary>
		/// Get differences between the server and the local project
		/// </summary>
		/// <param name="prj"></param>
		/// <returns>Project Differences</returns>
		public override ProjectDifferences GetToLocalDiffs( Project prj )
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotLoggedIn, null );
			try
			{
				ThrowIfNoPermissions( PermissionsToBrowse );
				PnPSyncAgent syncAgent = PrepareToLocalSyncAgent(prj, null, null, false, false, false, false );
				syncAgent.CollectConflicts();
				return (syncAgent.ConflictResolver as ToLocalConflictResolver).GetDiffs( syncAgent.Conflicts ); 
			}
			catch( Exception e )
			{
				HandleError( e );
			}
			return new ProjectDifferences();
		}

		/// <summary>
		/// checks if project parts are out of sync
		/// </summary>
		/// <param name="plantprj"></param>
		/// <returns></returns>
		public bool IsLocalPlantProjectOutOfSync( PlantProject plantprj )
		{
			foreach( Project prj in plantprj.ProjectParts )
				if( IsLocalProjectOutOfSync( prj ) )
					return true;
			return false;
		}

		/// <summary>
		/// Check if local project is out of sync with server
		/// </summary>
		/// <param name="prj">Current project</param>
		/// <returns>True if project is out of date</returns>
		public bool IsLocalProjectOutOfSync( Project prj )
		{
			if( m_login == null )
				throw new DocumentServiceException( ErrorCode.NotLoggedIn, null );
			try
			{
				ThrowIfNoPermissions( PermissionsToBrowse );
				PnPSyncAgent syncAgent = PrepareToLocalSyncAgent( prj, null, null, false, false, false, true );
				syncAgent.CollectConflicts();
				// Any difference counts as out of sync except for project files. Files never added
				// to the server, files checked out by me, and files whose local row is missing or
				// has pending changes are skipped, so they do not falsely report the project as
				// out of date.
				for( int i = 0; i < syncAgent.Conflicts.Count; i++ )
				{
					var conflict = syncAgent.Conflicts[i];
					if( conflict.ConflictType != PnPSyncConflictType.RowAreEqual )
					{
						// A conflict without a client id has no local row, so the item exists only
						// on the server.
						if( conflict.ClientSyncId == null )
							return true;
						PnPSyncDbId id = conflict.ClientSyncId as PnPSyncDbId;
						Autodesk.ProcessPower.ProjectManager.PnPProjectItem item = prj.GetProjectItem( id.RowId );
						// WasAddedToServer flag is not stored in the DB as it was not an existing attribute 
						// and to avoid migration of the DB's found logic to avoid false marking as out of date
						if( item is PnPProjectFile )
						{
							PnPProjectFile pcf = item as PnPProjectFile;
							if( !WasAddedToServer( pcf ) || CheckedOutByMe( pcf ) )
								continue;
							PnPRow row = prj.DataLinksManager.GetPnPDatabase().GetRow( pcf.Id );
							if( row == null || row.RowState != DataRowState.Unchanged )
								continue;
							return true;
						}
						else if( item is PnPProjectFolder )
							return true;
					}
				}
				
			}
			catch( Exception e )
			{
				HandleError( e );
			}

			return false;
		}


		#region LogIn

		/// <summary>
		/// Create a vault login object
		/// </summary>
		/// <returns>Login object</returns>
		public override DocLogIn LogIn()
		{
			InitializeVaultClientFramework();
			VaultDocLogIn li = new VaultDocLogIn();
			li.Open();
			return li;
		}

		/// <summary>
		/// Check whether we are already logged in
		/// </summary>
		/// <returns>True if Logged in</returns>
		public bool IsLoggedIn()
		{
			throw new DocumentServiceException( ErrorCode.NotSupported, null );
		}

		/// <summary>
		/// Login to specified document server service
		/// </summary>
		/// <param name="url">The location of document server service</param>
		public void SignIn( string url )
		{
			SignIn( null, url );
		}

		#endregion
	}
}
