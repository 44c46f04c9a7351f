/*
 * Holds sync-related pieces of the cloud document service. MoveFileAsync sends a cloud file to the
 * project's recycle folder and then renames it. Two IPnPSyncXlateProvider implementations tell the
 * sync engine which tables they apply to and which columns they return. Two conflict resolvers
 * built on PnPSyncDefaultConflictResolver drop or settle specific conflicts before the default
 * handling. CloudDocVersion exposes a ProjectItemInfo as a DocVersion.
 */
#nullable enable
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.MiscClient;
using Autodesk.Plant.Projects.Client;
using Autodesk.Plant.PubNub;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using static Autodesk.ProcessPower.DataLinks.DataLinksManager;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Metadata;
using Autodesk.ProcessPower.ProjectManager.ProjectDuplicationHelper;
using Autodesk.ProcessPower.ProjectManager.Utilities;
using Autodesk.ProcessPower.ServiceCache;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Threading.Tasks;
using RelationInfo = Autodesk.ProcessPower.ProjectManager.RelationInfo;

namespace Autodesk.ProcessPower.CloudService
{
	public partial class CloudDocumentService
	{
		/// <summary>
		/// Moves the file into the recycle folder and then renames it to newName. If the folder's
		/// ItemInfo is still null after a folder sync attempt, nothing happens. A Forbidden or
		/// NotFound reply on the move throws error code 33. Any other move failure adds the file to
		/// failedToMoveFiles and returns without renaming.
		/// </summary>
		private async Task MoveFileAsync(CloudDocItem cfile, string newName)
		{
			string plantprojectid = "plant." + this.cloudprj.Id;
			// The recycle folder may not be resolved yet, so its folder is synced first. A failure
			// is swallowed, and the null check below then skips the whole move.
			if (this.recycleFolder.ItemInfo == null)
			{
				try
				{
					this.DbSyncCloudFolders(this.recycleFolder.PFolder.Id);
				}
				catch
				{
				}
			}
			if (this.recycleFolder.ItemInfo != null)
			{
				try
				{
					MoveFileRequest mreq = new MoveFileRequest
					{
						PlantProjectId = plantprojectid,
						HostProjectId = this.cloudprj.ProjectId,
						FileUrn = cfile.VersionUrn,
						TargetFolderUrn = this.recycleFolder.ItemInfo.A360Link 
					};
					await this.ProjectsClient.MoveFile(mreq).ConfigureAwait(false);
				}
				catch (Exception ex)
				{
					string strPath;
					// strPath comes back from the parsed response and becomes the innermost
					// exception message of the recycle error.
					HttpStatusCode statcode = ParseResponseException(ex, out strPath);
					if (statcode == HttpStatusCode.Forbidden || statcode == HttpStatusCode.NotFound)
					{
						// This call runs before the generic throw, so any exception it raises
						// replaces the recycle-file error built below.
						await vh.CheckAndThrowFileLockedError(ex, (ErrorCode)33, plantprojectid, this.cloudprj.ProjectId, cfile.FileUrn, this.ProjectsClient).
							ConfigureAwait(false);
						throw new DocumentServiceException((ErrorCode)33, new Exception(string.Format(LocalResources.IDS_ERROR_RECYCLE_FILE, cfile.FileName)
							, new Exception(strPath)));
					}
					else
					{
						// The rename below is skipped for these files, so they keep their current
						// name.
						this.failedToMoveFiles.Add(cfile);
						return;
					}
				}
				// The rename runs only after a successful move. Its errors are ignored, so a moved
				// file can keep its old name.
				try
				{
					RenameFileRequest rnreq = new RenameFileRequest
					{
						PlantProjectId = plantprojectid,
						HostProjectId = this.cloudprj.ProjectId,
						FileUrn = cfile.VersionUrn,
						NewName = newName,
						NewTitle = newName
					};
					await this.ProjectsClient.RenameFile(rnreq).ConfigureAwait(false);
				}
				catch
				{
				}
			}
		}
		[Serializable]
		internal enum OperationType
		{
			Checkout,
			Checkin,
			AddFile,
			AddFolder,
			Remove,
			Rename,
			Move
		}
		[Serializable]
		internal enum QueueType
		{
			/// <summary>
			/// Create is pinned to 0, so Upload and Notify take 1 and 2.
			/// </summary>
			Create = 0,
			Upload,
			Notify
		}
		private enum ServiceProgressCallbackType
		{
			P360,
			Project
		}
		public async Task<DocProject[]> GetProjects(string pProjectPath)
		{
			// Because of the await, every call fails through the returned task instead of throwing
			// before a task exists.
			await Task.Yield();
			throw new NotImplementedException("Shouldn't be called anymore. Use CloudLogin.");
		}
	}
	/// <summary>
	/// Applies only to the PnPDataLinks table, compared case-insensitively, and returns RowId and
	/// DwgId as its columns.
	/// </summary>
	internal class XlateProvider : IPnPSyncXlateProvider
	{
		public virtual bool IsApplicable(string strTable)
		{
			return String.Compare(strTable, "PnPDataLinks",StringComparison.OrdinalIgnoreCase)==0;
		}
		public virtual StringCollection GetColumns(string strTable)
		{
			StringCollection columns = new StringCollection();
			if (String.Compare(strTable, "PnPDataLinks",StringComparison.OrdinalIgnoreCase)==0)
			{
				columns.Add("RowId");
				columns.Add("DwgId");
			}
			// Any other table gets an empty collection.
			return columns;
			
		}
	}
	/// <summary>
	/// Applicability is decided by the keys of m_mtabset, which holds only PnPPicklistValues. That
	/// table returns PicklistId as its column.
	/// </summary>
	internal class MetadataXLateProvider : IPnPSyncXlateProvider
	{
		internal MetadataXLateProvider()
		{
			m_mtabset["PnPPicklistValues"] = false;
		}
		StringCollection IPnPSyncXlateProvider.GetColumns(string strTable)
		{
			StringCollection columns = new StringCollection();
			if (String.Compare(strTable, "PnPPicklistValues", StringComparison.OrdinalIgnoreCase) == 0)
				columns.Add("PicklistId");
			return columns;
		}
		bool IPnPSyncXlateProvider.IsApplicable(string strTable)
		{
			return m_mtabset.ContainsKey(strTable);
		}

		/// <summary>
		/// The field initializer runs before the constructor body, so the dictionary already exists
		/// when the constructor writes its key. Its comparer makes IsApplicable case-insensitive.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, bool> m_mtabset = new System.Collections.Generic.Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
		
	}
	internal class MetadataConflictResolver : Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncDefaultConflictResolver
	{
		public MetadataConflictResolver(PnPSyncDirection dir, PnPSyncConflictResolution res)
			: base(dir, res)
		{ }
		/// <summary>
		/// Removes server-to-client metadata conflicts of the four listed types that fall on the
		/// PnPDrawings columns CloudMasterId, CloudSequenceId or CloudCheckedOut. It always returns
		/// true.
		/// </summary>
		public override bool StartResolving(PnPSyncConflicts conflicts)
		{
			// Conflicts are gathered first and removed in a second loop, because removing inside
			// the indexed loop would shift later indices and skip entries.
			System.Collections.ArrayList arrayConflictsToRemove = new System.Collections.ArrayList();
			// collect drawing metadata conflicts on the cloud tracking columns
			for (int i = 0; i < conflicts.MetadataConflictsCount; i++)
			{
				PnPSyncMetadataConflict conflict = conflicts.GetMetadataConflict(i);
				if (conflict.Type == PnPSyncMetadataConflictType.S2CNullCDirty
					|| conflict.Type == PnPSyncMetadataConflictType.S2CValueCDirty
					|| conflict.Type == PnPSyncMetadataConflictType.S2CNullCValueCDirty
					|| conflict.Type == PnPSyncMetadataConflictType.S2CValueCValueCDirty)
				{
					if (String.Compare(conflict.TableName, "PnPDrawings", StringComparison.OrdinalIgnoreCase) == 0)
					{
						if (String.Compare(conflict.ColumnName, "CloudMasterId", StringComparison.OrdinalIgnoreCase) == 0
							|| String.Compare(conflict.ColumnName, "CloudSequenceId", StringComparison.OrdinalIgnoreCase) == 0
							|| String.Compare(conflict.ColumnName, "CloudCheckedOut", StringComparison.OrdinalIgnoreCase) == 0)
						{
							arrayConflictsToRemove.Add(conflict);
						}
					}
				}
			}
			// and remove them
			foreach (PnPSyncMetadataConflict conflictToRemove in arrayConflictsToRemove)
			{
				conflicts.RemoveMetadataConflict(conflictToRemove);
			}
			return true;
		}
	}
	internal class AutogenPropertiesConflictResolver : Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncDefaultConflictResolver
	{
		private const string PnPAutoGenProperties = "PnPAutoGenProperties";
		private const string LastUsedValue = "LastUsedValue";
		private PnPDatabase m_serverdb;
		private PnPDatabase m_clientdb;
		public AutogenPropertiesConflictResolver(Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncDirection dir,
												 Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflictResolution resolution,
												 PnPDatabase serverdb, PnPDatabase clientdb)
			: base(dir, resolution)
		{
			m_serverdb = serverdb;
			m_clientdb = clientdb;
		}
		/// <summary>
		/// For a COrSVersionsDifferentCDirty conflict in PnPAutoGenProperties, it compares
		/// LastUsedValue in the client and server rows. If the client value is not above the server
		/// value, it marks the conflict resolved and then calls base.Resolve. For example, client 5
		/// and server 7 are resolved, while client 8 and server 7 are left unchanged.
		/// </summary>
		public override void Resolve(Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflict conflict)
		{
			// A conflict that is already resolved returns without reaching base.Resolve.
			if (conflict.Resolved)
				return;

			if (conflict.ConflictType == Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflictType.COrSVersionsDifferentCDirty
					&& String.Compare(conflict.Table.Name, PnPAutoGenProperties, StringComparison.OrdinalIgnoreCase) == 0)
			{
				var clientidkey = conflict.ClientSyncId as Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncDbId ;
				var serveridkey = conflict.ServerSyncId as Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncDbId ;

				// If either id is not a PnPSyncDbId, or either row is missing or null, the
				// conflict passes to the base unchanged.
				if (clientidkey != null && serveridkey != null)
				{
					var clientrow = m_clientdb.GetRow(clientidkey.RowId);
					var serverrow = m_serverdb.GetRow(serveridkey.RowId);
					if (clientrow != null && serverrow != null && !clientrow.IsNull(LastUsedValue) &&
						!serverrow.IsNull(LastUsedValue))
					{
						// The unboxing cast needs the stored value to be an int, otherwise it
						// throws InvalidCastException.
						int clientVal = (int)clientrow[LastUsedValue];
						int serverVal = (int)serverrow[LastUsedValue];
						if (clientVal <= serverVal)
							conflict.Resolved = true;
					}
				}
			}
			base.Resolve(conflict);
		}
	}
	/// <summary>
	/// Wraps a ProjectItemInfo as a DocVersion. Name is always "0" and IsCloaked is always false. A
	/// missing CheckedInAt gives the default DateTimeOffset's local time. Document builds a new
	/// DocFile through MakeCloudDocFile on every read.
	/// </summary>
	public class CloudDocVersion : DocVersion, CloudDocItem
	{
		private ProjectItemInfo m_pinfo;
		
		internal CloudDocVersion(ProjectItemInfo pitem)
		{
			m_pinfo = pitem;
		}
		public string Comments { get { return m_pinfo.Comments; } }
		public string CreatedBy { get { return m_pinfo.CheckedInBy; } }
		public DateTime CreatedTime { get { return m_pinfo.CheckedInAt.GetValueOrDefault().LocalDateTime; } }
		public DocFile Document { get { return CloudDocumentService.MakeCloudDocFile(m_pinfo); } }
		public bool IsCloaked { get { return false; } }
		public string Name { get { return "0"; } }
		public virtual ProjectItemInfo ItemInfo { get { return m_pinfo; } }
	}

}
