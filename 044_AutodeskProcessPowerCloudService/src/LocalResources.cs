/*
 * Gives the rest of the namespace localized text by looking up named string resources that are
 * embedded in this assembly. One shared ResourceManager is created on first use and kept in a
 * static field. Every string property then asks that manager for the entry whose key is the
 * property's own name. The optional Culture value is passed into each lookup, so whichever culture
 * is set when a property is read decides the language returned. Because every member is static,
 * the manager and the culture are shared by all callers in the process.
 */
namespace Autodesk.ProcessPower.CloudService
{
	/// <summary>
	/// DebuggerNonUserCode makes the debugger step over these simple accessors, so stepping through
	/// a caller does not stop inside each resource lookup.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class LocalResources
	{
		/// <summary>
		/// Cached manager, null until ResourceManager is first read. Each string property reads it
		/// through that getter, so the first lookup of any string triggers its creation.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;

		/// <summary>
		/// Stays null unless Culture is set. A null culture passed to GetString makes the lookup
		/// use the calling thread's CurrentUICulture at the moment of each call, so a default
		/// instance follows the UI language of whichever thread reads a string.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;

		/// <summary>
		/// The class holds no instance state and every useful member is static, so the constructor
		/// does nothing. The attribute only silences the analysis warning that it is never called.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal LocalResources()
		{
		}

		/// <summary>
		/// EditorBrowsable Advanced hides the member from default code completion; it can still be
		/// used from code normally.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				// Lazy creation: the manager is built on the first read and every later read
				// returns the same instance. Building it again on each read would still work but
				// would reopen the resource set every time.
				if ((resourceMan == null))
				{
					// The base name must equal the manifest name of the embedded .resources in
					// this assembly. If the namespace or resource file is renamed without updating
					// this string, the first GetString throws MissingManifestResourceException
					// because no neutral resources can be found.
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Autodesk.ProcessPower.CloudService.LocalResources", typeof(LocalResources).Assembly);
					// The fully built manager is stored only after construction finishes, so the
					// field never points at a half-built object.
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the culture used by every string property below; leaving it null defers to the
		/// thread's UI culture.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			// The field is static, so a new value affects all later lookups from every thread, not
			// only the caller's.
			set
			{
				// Assigning null restores the default of following the current UI culture.
				resourceCulture = value;
			}
		}

		/// <summary>
		/// Each string property passes its own name as the key and looks it up again on every read;
		/// nothing caches the text. For example, with Culture set to fr-FR the manager tries fr-FR,
		/// then fr, then the neutral resources, and returns the first match. If no level has the
		/// key, the property returns null.
		/// </summary>
		internal static string IDS_AUDIT_ADDED
		{
			get
			{
				return ResourceManager.GetString("IDS_AUDIT_ADDED", resourceCulture);
			}
		}

		internal static string IDS_AUDIT_FAILED
		{
			get
			{
				return ResourceManager.GetString("IDS_AUDIT_FAILED", resourceCulture);
			}
		}

		internal static string IDS_AUDIT_REMOVED
		{
			get
			{
				return ResourceManager.GetString("IDS_AUDIT_REMOVED", resourceCulture);
			}
		}

		internal static string IDS_BIMTEAM_NOT_SUPPORTED
		{
			get
			{
				return ResourceManager.GetString("IDS_BIMTEAM_NOT_SUPPORTED", resourceCulture);
			}
		}

		internal static string IDS_ERR_ENTITLEMENT_DENIED
		{
			get
			{
				return ResourceManager.GetString("IDS_ERR_ENTITLEMENT_DENIED", resourceCulture);
			}
		}

		internal static string IDS_ADDNEWFILE_REQUEST_FAILED
		{
			get
			{
				return ResourceManager.GetString("IDS_ADDNEWFILE_REQUEST_FAILED", resourceCulture);
			}
		}

		/// <summary>
		/// Same lookup as every other property. Callers receive the raw stored text, so any
		/// placeholders in it are filled by the caller, not here.
		/// </summary>
		internal static string IDS_ERR_FILE_LOCKED_BY
		{
			get
			{
				return ResourceManager.GetString("IDS_ERR_FILE_LOCKED_BY", resourceCulture);
			}
		}

		internal static string IDS_ERROR_ADD_FOLDER
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_ADD_FOLDER", resourceCulture);
			}
		}

		internal static string IDS_ERROR_DELETE_FILE
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_DELETE_FILE", resourceCulture);
			}
		}

		internal static string IDS_ERROR_PERMISSION_CHECKIN_PROJECT
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_PERMISSION_CHECKIN_PROJECT", resourceCulture);
			}
		}

		internal static string IDS_ERROR_PERMISSION_CHECKOUT_PROJECT
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_PERMISSION_CHECKOUT_PROJECT", resourceCulture);
			}
		}

		internal static string IDS_ERROR_PERMISSION_OPEN_PROJECT
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_PERMISSION_OPEN_PROJECT", resourceCulture);
			}
		}

		/// <summary>
		/// The key string must match an entry in the resource file exactly, including case. A key
		/// that is missing from every culture yields null, not an exception, so callers that use
		/// the value directly can fail later.
		/// </summary>
		internal static string IDS_ERROR_PERMISSION_OPERATION
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_PERMISSION_OPERATION", resourceCulture);
			}
		}

		internal static string IDS_ERROR_PERMISSION_UPLOAD
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_PERMISSION_UPLOAD", resourceCulture);
			}
		}

		internal static string IDS_ERROR_PERMISSION_EDIT
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_PERMISSION_EDIT", resourceCulture);
			}
		}

		internal static string IDS_ERROR_PERMISSION_SHARE_PROJECT
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_PERMISSION_SHARE_PROJECT", resourceCulture);
			}
		}

		internal static string IDS_ERROR_RECYCLE_FILE
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_RECYCLE_FILE", resourceCulture);
			}
		}

		/// <summary>
		/// Progress entries follow the same per-read lookup. Reading one repeatedly, as a progress
		/// display might, repeats the manager lookup each time.
		/// </summary>
		internal static string IDS_PROGRESS_ADDNEWFILE
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_ADDNEWFILE", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_CONTACTINGBIM360
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_CONTACTINGBIM360", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_CREATINGLOCALENTRIES
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_CREATINGLOCALENTRIES", resourceCulture);
			}
		}

		/// <summary>
		/// The key is spelled exactly as the property name. Changing either one alone breaks the
		/// match and makes the property return null.
		/// </summary>
		internal static string IDS_PROGRESS_DONEPROCESSREALTED
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_DONEPROCESSREALTED", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_DOWNLOADINGPROJECTDATABASES
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_DOWNLOADINGPROJECTDATABASES", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_DOWNLOADINGPROJECTFILES
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_DOWNLOADINGPROJECTFILES", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_DOWNLOADLOCALDATABASES
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_DOWNLOADLOCALDATABASES", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_FINISHINGUP
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_FINISHINGUP", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_GETTINGUPDATESBIM360
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_GETTINGUPDATESBIM360", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_MERGINGLOCALDATABASES
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_MERGINGLOCALDATABASES", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_MERGINGLOCALDATABASESWITHNAME
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_MERGINGLOCALDATABASESWITHNAME", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_OPENINGCLOUDPROJECT
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_OPENINGCLOUDPROJECT", resourceCulture);
			}
		}

		/// <summary>
		/// The key spelling here must likewise stay identical to the entry name in the resource
		/// file.
		/// </summary>
		internal static string IDS_PROGRESS_PREPAREMAETADATA
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_PREPAREMAETADATA", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_PROCESSREALTED
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_PROCESSREALTED", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_RELOADMAPPING
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_RELOADMAPPING", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_REMOVEFILE
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_REMOVEFILE", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_RESOLVINGTAGS
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_RESOLVINGTAGS", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_SENDDATABASE
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_SENDDATABASE", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_UPDATEFILE
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_UPDATEFILE", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_UPDATESERVERPROJECT
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_UPDATESERVERPROJECT", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_UPLOADINGMAETADATA
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_UPLOADINGMAETADATA", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_WAITBIMOBJECTS
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_WAITBIMOBJECTS", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_WAITCHECKIN
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_WAITCHECKIN", resourceCulture);
			}
		}

		internal static string IDS_PROGRESS_WAITINGLOCALDATABASES
		{
			get
			{
				return ResourceManager.GetString("IDS_PROGRESS_WAITINGLOCALDATABASES", resourceCulture);
			}
		}

		/// <summary>
		/// Entries prefixed IDS_SHAREPROGRESS_ use the same manager and culture as all the others.
		/// The prefix only groups the names; it does not change how the lookup works.
		/// </summary>
		internal static string IDS_SHAREPROGRESS_COLLECTINGFILESFORUPLOAD
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_COLLECTINGFILESFORUPLOAD", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_COLLECTINGPROJECTFILES
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_COLLECTINGPROJECTFILES", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_COLLECTINGPROJECTPARTS
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_COLLECTINGPROJECTPARTS", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_COMPLETINGBIMOBJECTS
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_COMPLETINGBIMOBJECTS", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_COMPLETINGSERVERDBCREATION
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_COMPLETINGSERVERDBCREATION", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_CREATINGFILESINBIM360
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_CREATINGFILESINBIM360", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_CREATINGUPLOADSTREAM
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_CREATINGUPLOADSTREAM", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_DOWNLOADLOCALDATABASES
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_DOWNLOADLOCALDATABASES", resourceCulture);
			}
		}

		/// <summary>
		/// Key and property name are identical, including the repeated TO. Any rename must be made
		/// in the resource file and here together.
		/// </summary>
		internal static string IDS_SHAREPROGRESS_FAILUPLOADINGFILESTOTOBIM360
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_FAILUPLOADINGFILESTOTOBIM360", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_FILES_UPLOADED
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_FILES_UPLOADED", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_NOTIFYUPLOADED
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_NOTIFYUPLOADED", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_NOTIFYUPLOADEDTIME
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_NOTIFYUPLOADEDTIME", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_PREPARELOCALDATABASES
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_PREPARELOCALDATABASES", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_PREPARINGPROJECTDATABASES
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_PREPARINGPROJECTDATABASES", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_PREPARINGPROJECTWORKSPACE
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_PREPARINGPROJECTWORKSPACE", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_RETRIEVINGPROJECTINFORMATION
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_RETRIEVINGPROJECTINFORMATION", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_REVERTCHANGES
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_REVERTCHANGES", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_REVERTDATABASECHANGES
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_REVERTDATABASECHANGES", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_SET_ASSOCIATIONS
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_SET_ASSOCIATIONS", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_UPLOADDATABASE
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_UPLOADDATABASE", resourceCulture);
			}
		}

		internal static string IDS_SHAREPROGRESS_UPLOADINGFILESTOTOBIM360
		{
			get
			{
				return ResourceManager.GetString("IDS_SHAREPROGRESS_UPLOADINGFILESTOTOBIM360", resourceCulture);
			}
		}

		/// <summary>
		/// Like every property in this class, the result depends on the Culture value when this is
		/// read, not on the culture at the time the manager was created.
		/// </summary>
		internal static string IDS_ERR_MERGE_LOCAL_FILE_EXISTS
		{
			get
			{
				return ResourceManager.GetString("IDS_ERR_MERGE_LOCAL_FILE_EXISTS", resourceCulture);
			}
		}

		internal static string IDS_ERROR_UPLOAD_FILE
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_UPLOAD_FILE", resourceCulture);
			}
		}

		/// <summary>
		/// Final entry, read the same way as the others. A new string needs both a resource entry
		/// and a property like this whose name matches the key.
		/// </summary>
		internal static string IDS_ERROR_MOVE_LOCAL_FILE
		{
			get
			{
				return ResourceManager.GetString("IDS_ERROR_MOVE_LOCAL_FILE", resourceCulture);
			}
		}
	}

}
