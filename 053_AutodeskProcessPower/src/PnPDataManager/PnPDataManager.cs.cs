using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.HiPPI;
using PnPDataGrid.Properties;
using Autodesk.ProcessPower.ProjectManager;
using SysDrawingBitMap = System.Drawing.Bitmap;
using SysStringCollection = System.Collections.Specialized.StringCollection;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.ProcessPower.PnPDataManager
{
	/// <summary>
	/// Entry point for the PnP Data Manager.  The Data Manager exposes the Project
	/// Manager tree view and a tabular view of project data.
	/// </summary>
	public abstract class PnPDataManager
	{
		/// <summary>
		/// Cached the first time DataManager finds a main frame; once set, it is never replaced or
		/// reset.
		/// </summary>
		private static PnPDataManager m_DataManager;
		/// <summary>
		/// Names are matched ignoring case and culture, so "Tags" and "TAGS" are the same
		/// extension. Adding, finding and removing all use this rule.
		/// </summary>
		private Dictionary<string, IDataManagerExtension> m_ext = new Dictionary<string, IDataManagerExtension>(StringComparer.InvariantCultureIgnoreCase);

		internal PnPDataManager()
		{

		}

		public void SetKeepFocus(bool keepFocus)
		{
			// Passes the flag straight to the grid; this class keeps no state of its own for it.
			AcPpDataGrid.SetPsKeepFocus(keepFocus);
		}


		/// <summary>
		/// Returns the singleton instance of the PnP Data Manager.
		/// </summary>
		public static PnPDataManager DataManager
		{
			get
			{
				// Returns null until AcPpDataGrid.MainFrame exists, so callers must handle null
				// during startup. Once set, later calls skip the MainFrame lookup.
				if (m_DataManager == null && AcPpDataGrid.MainFrame != null)
				{
					m_DataManager = AcPpDataGrid.MainFrame.DataManager;
				}
				return m_DataManager;
			}
		}

		/// <summary>
		/// Load a DataManager extension into memory and add it to the list of extensions we manage.
		/// </summary>
		/// <param name="e">Extension info.
		/// </param>
		public IDataManagerExtension LoadExtension(DMExtension e)
		{
			// Returns null without initializing or registering anything when the assembly, type or
			// parameterless constructor cannot be found.
			IDataManagerExtension x = LoadExtensionClass(e.AssemblyFile, e.ClassName);
			if (x != null)
			{
				// Initialize runs before the extension is registered. If it throws, the extension
				// is never added and any earlier one with the same name stays.
				x.Initialize(this);
				// The registry key is e.Name, not the class name, so two entries can share one
				// class under different names.
				AddExtension(e.Name, x);
			}
			return x;
		}

		/// <summary>
		/// Adds a DataManager extension to the list of extensions already managed by DataManager
		/// </summary>
		/// <param name="name">The name to give to the extension.</param>
		/// <param name="ext">The IDataManagerExtension derived object to add</param>
		public void AddExtension(string name, IDataManagerExtension ext)
		{
			// A name that is already registered has its old extension terminated before the new
			// one replaces it. Registering the same object twice terminates it and then stores it
			// again.
			IDataManagerExtension o = FindExtension(name);
			if (o != null)
			{
				o.Terminate();
			}
			// Indexer assignment inserts or overwrites, so a duplicate name never throws here. A
			// null name throws from the dictionary.
			m_ext[name] = ext;
		}

		/// <summary>
		/// Returns the IDataManagerExtension with a specific name.
		/// </summary>
		/// <param name="name">Name to locate an exisiting extension by.</param>
		/// <returns>The request IDataManagerExtension or null if not found.</returns>
		public IDataManagerExtension FindExtension(string name)
		{
			// Lookup is done twice. Callers only ever get the stored value or null, never a
			// KeyNotFoundException.
			if (m_ext.ContainsKey(name))
			{
				return m_ext[name];
			}
			return null;
		}

		/// <summary>
		/// Get the names of all the active extensions.
		/// </summary>
		public StringCollection ExtensionNames
		{
			get
			{
				// Builds a new collection on every read, so changing it does not affect the
				// registered extensions.
				StringCollection names = new StringCollection();
				foreach (string name in m_ext.Keys)
				{
					names.Add(name);
				}
				return names;
			}
		}

		/// <summary>
		/// Remove an exisiting extension from the list of managed extensions.
		/// </summary>
		/// <param name="name">Name extension is registered with.</param>
		/// <returns>True if the extension was removed false if not.</returns>
		public bool RemoveExtension(string name)
		{
			IDataManagerExtension o = FindExtension(name);
			if (o != null)
			{
				// Terminate runs before removal. If it throws, the extension stays registered.
				o.Terminate();
				m_ext.Remove(name);
				return true;
			}
			return false;
		}

		public static bool PromptResetColumnOrder()
		{
			// The dialog appears only while the shared flag is set. Ticking its check box clears
			// the flag for the rest of the session.
			if (AcPpDataGrid.m_bShowResetColumnOrderDlg)
			{
				DataGridInfoDialog info = new DataGridInfoDialog(InfoDialogs.ResetColumnOrder);
				// Any answer other than Yes cancels the reset, and the flag is left as it was.
				if (AcApplication.ShowModalDialog(info) != DialogResult.Yes)
				{
					return false;
				}
				// The check box is only honoured when the user agrees. Ticking it and then
				// declining has no effect.
				AcPpDataGrid.m_bShowResetColumnOrderDlg = !info.Checked;
			}
			return true;
		}

		/// <summary>
		/// Static, so handlers are shared by every data manager and stay subscribed until they are
		/// removed explicitly.
		/// </summary>
		public static event DataManagerApplicationEventHandler DMEventHandler
		{
			add
			{
				m_DMEventHandler += value;
			}
			remove
			{
				m_DMEventHandler -= value;
			}
		}

		/// <summary>
		/// Static storage keeps subscribers reachable for the life of the process.
		/// </summary>
		private static DataManagerApplicationEventHandler m_DMEventHandler;

		/// <summary>
		/// Implement this method to be notified when the DataManager has been initialized
		/// and is ready to work.
		/// </summary>
		/// <param name="dm">The frame's data manager object.</param>
		public event DataManagerLoadEventHandler Load
		{
			add
			{
				m_DMLoadEventHandler += value;
			}
			remove
			{
				m_DMLoadEventHandler -= value;
			}
		}
		/// <summary>
		/// Load is declared as an instance event but stored in a static field. Subscribing through
		/// any instance affects every instance.
		/// </summary>
		private static DataManagerLoadEventHandler m_DMLoadEventHandler;

		/// <summary>
		/// Implement this method to be notified when a Project Manager part is about to change
		/// within the frame in which the DataManager exists.
		/// </summary>
		/// <param name="dm">The frame's data manager object.</param>
		/// <param name="args">The part change event arguments.</param>
		public event DataManagerProjectPartChanging ProjectPartChanging
		{
			add
			{
				m_PartChangingEventHandler += value;
			}
			remove
			{
				m_PartChangingEventHandler -= value;
			}
		}

		/// <summary>
		/// Instance fields like this one are unlike the static Load and application handlers.
		/// Subscriptions here belong to the single data manager they were made on.
		/// </summary>
		private DataManagerProjectPartChanging m_PartChangingEventHandler;

		/// <summary>
		/// Implement this method to be notified when the frame's active document is
		/// about to change.
		/// </summary>
		/// <param name="dm">The frame's data manager object.</param>
		/// <param name="args">The active document change event arguments.</param>
		public event DataManagerActiveDocumentChanging ActiveDocumentChanging
		{
			add
			{
				m_ActiveDocumentChangingEventHandler += value;
			}
			remove
			{
				m_ActiveDocumentChangingEventHandler -= value;
			}
		}

		private DataManagerActiveDocumentChanging m_ActiveDocumentChangingEventHandler;

		/// <summary>
		/// Implement this method to supply your own refresh algorithm when
		/// the data managger's RefreshFrame method is called.
		/// </summary>
		/// <param name="dm">The frame's DataManager object</param>
		/// <param name="args">The refresh event arguments.</param>
		public event DataManagerRefreshEventHandler Refresh
		{
			add
			{
				m_DMRefreshHandler += value;
			}
			remove
			{
				m_DMRefreshHandler -= value;
			}
		}

		private DataManagerRefreshEventHandler m_DMRefreshHandler;

		/// <summary>
		/// Implement this method to supply geoemtric extents for a specific table row.
		/// </summary>
		public event DataManagerGeometricExtentsEventHandler ExtentsNeeded
		{
			add
			{
				m_DMExtentsHandler += value;
			}
			remove
			{
				m_DMExtentsHandler -= value;
			}
		}

		private DataManagerGeometricExtentsEventHandler m_DMExtentsHandler;

		/// <summary>
		/// Implement this method to be notified when changing row values are imported from Excel
		/// and placed in a PnPDataView.
		/// </summary>
		/// <param name="dataView">The data view the changes are about to be put into.</param>
		/// <param name="dataTable">An ADO.NET data table that contains the values to write in.</param>
		public event PnPDataGridViewImportChangesEventHandler ImportChangesEvent
		{
			add
			{
				m_ImportChangesEventHandler += value;
			}
			remove
			{
				m_ImportChangesEventHandler -= value;
			}
		}

		private PnPDataGridViewImportChangesEventHandler m_ImportChangesEventHandler;

		/// <summary>
		/// Implement this method to be notified when changes are about to be reverted during an Import operation
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="args">Arguments</param>
		public event PnPDataGridViewImportChangesResetEventHandler ImportChangesResetEvent
		{
			add
			{
				m_ImportChangesResetEventHandler += value;
			}
			remove
			{
				m_ImportChangesResetEventHandler -= value;
			}
		}
		private PnPDataGridViewImportChangesResetEventHandler m_ImportChangesResetEventHandler;

		/// <summary>
		/// Implement this method to be notified when a tag value is about to be imported.
		/// </summary>
		public event PnPDMImportTagValueValidateEventHandler ValidateImportTagValue
		{
			add
			{
				m_tagImportVaIidateEventHandler += value;
			}
			remove
			{
				m_tagImportVaIidateEventHandler -= value;
			}
		}

		private PnPDMImportTagValueValidateEventHandler m_tagImportVaIidateEventHandler;

		/// <summary>
		/// Implement this method to be supply your own Zoom to Selection behavior.
		/// </summary>
		/// <returns>handler Return true if you handle the event otherwise false.</returns>
		public event ZoomToSelectionEventHandler ZoomToSelection
		{
			add
			{
				m_ZoomToSelectionEventHandler += value;
			}
			remove
			{
				m_ZoomToSelectionEventHandler -= value;
			}
		}

		private ZoomToSelectionEventHandler m_ZoomToSelectionEventHandler;

		/// <summary>
		/// Implement this method to dynamically supply a collection of DataTable
		/// row ids to highlight before a data manager activity is carried out.
		/// </summary>
		public event HighlightRowIdsNeededEventHandler HighlightRowIdsNeeded
		{
			add
			{
				m_highlistRowIdsEventHandler += value;
			}
			remove
			{
				m_highlistRowIdsEventHandler -= value;
			}
		}

		private HighlightRowIdsNeededEventHandler m_highlistRowIdsEventHandler;

		/// <summary>
		/// Implement this method to highlight an individual row.
		/// </summary>
		public event HighlightRowIdEventHandler HighlightRow
		{
			add
			{
				m_highlightrowEventHandler += value;
			}
			remove
			{
				m_highlightrowEventHandler -= value;
			}
		}

		private HighlightRowIdEventHandler m_highlightrowEventHandler;

		/// <summary>
		/// Implement this method to extend the default behavior of "Show Selected Items"
		/// to include additional DataTable row ids.
		/// </summary>
		public event ExtendShowSelectedEntitiesEventHandler ExtendShowSelectedEntities
		{
			add
			{
				m_extendShowSelectedEventHandler += value;
			}
			remove
			{
				m_extendShowSelectedEventHandler -= value;
			}
		}

		private ExtendShowSelectedEntitiesEventHandler m_extendShowSelectedEventHandler;

		/// <summary>
		/// Implement this method to specify additional/implied selected row ids.
		/// </summary>
		public event ShowImpliedSelectionEventHandler ShowImpliedSelectionEntities
		{
			add
			{
				m_showImpliedSelectionEventHandler += value;
			}
			remove
			{
				m_showImpliedSelectionEventHandler -= value;
			}
		}

		private ShowImpliedSelectionEventHandler m_showImpliedSelectionEventHandler;

		/// <summary>
		/// This event is triggered when a user selects a custom view from the Custom Views 
		/// tool strip button. Implement this event to specify the selection to use when the DataTable
		/// is refreshed.
		/// </summary>
		public event CustomViewSelectRowsEventHandler CustomViewSelectRows
		{
			add
			{
				m_customViewRowSelectEventHandler += value;
			}
			remove
			{
				m_customViewRowSelectEventHandler -= value;
			}
		}
		private CustomViewSelectRowsEventHandler m_customViewRowSelectEventHandler;

		/// <summary>
		/// Implement this method to fornat the Excel cell values that come from DataView objects.
		/// </summary>
		public event ExportValueFormattingEventHandler ExportValueFormatting
		{
			add
			{
				m_exportValueFormattingEventHandler += value;
			}
			remove
			{
				m_exportValueFormattingEventHandler -= value;
			}
		}

		private ExportValueFormattingEventHandler m_exportValueFormattingEventHandler;

		/// <summary>
		/// This event is triggered when a DataGridViewColumn tries to change it's PnPStatus value in the designer
		/// </summary>
		public event PnPDataGridColumnStatusValidationEventHandler ValidateDataGridColumnStatus
		{
			add
			{
				m_columnStatusValidationEventHandler += value;
			}
			remove
			{
				m_columnStatusValidationEventHandler -= value;
			}
		}

		private PnPDataGridColumnStatusValidationEventHandler m_columnStatusValidationEventHandler;

		#region internal
		/// <summary>
		/// Handlers run synchronously on the caller's thread. An exception from one handler stops
		/// the ones after it and reaches the caller.
		/// </summary>
		internal static void FireDataManagerApplicationEvent(object sender, PnPDataManagerApplicationEventArgs args)
		{
			if (m_DMEventHandler != null)
			{
				m_DMEventHandler(sender, args);
			}
		}

		/// <summary>
		/// Raises the static Load delegate, so subscribers from any instance are notified.
		/// </summary>
		internal void FireDataManagerLoad(object sender, DataManagerEventArgs args)
		{
			if (m_DMLoadEventHandler != null)
			{
				m_DMLoadEventHandler(sender, args);
			}
		}

		internal void FireProjectPartChanging(object sender, PnPDataManagerProjectPartChangingEventArgs args)
		{
			if (m_PartChangingEventHandler != null)
			{
				// Passes this, not sender, as the source. Handlers always receive the data manager
				// itself.
				m_PartChangingEventHandler(this, args);
			}
		}

		internal void FireActiveDocumentChanging(object sender, PnPDataManagerActiveDocumentChangingEventArgs args)
		{
			if (m_ActiveDocumentChangingEventHandler != null)
			{
				// Like part changing, the source passed is always this data manager and the given
				// sender is ignored.
				m_ActiveDocumentChangingEventHandler(this, args);
			}
		}

		internal void FireRefreshNeeded(object sender, DataManagerEventArgs args)
		{
			if (m_DMRefreshHandler != null)
			{
				m_DMRefreshHandler(sender, args);
			}
		}

		internal void FireExtentsNeed(object sender, DataManagerGeometricExtentsEventArgs args)
		{
			if (m_DMExtentsHandler != null)
			{
				// Handlers report the extents by filling args. If nothing is subscribed, args are
				// left untouched.
				m_DMExtentsHandler(sender, args);
			}
		}

		internal void FireFormattedExportValueNeeded(object sender, ExportValueFormattingEventArgs args)
		{
			if (m_exportValueFormattingEventHandler != null)
			{
				m_exportValueFormattingEventHandler(sender, args);
			}
		}


		internal void FireImportChangesEvent(object sender, PnPDataGridViewImportEventArgs e)
		{
			if (m_ImportChangesEventHandler != null)
			{
				m_ImportChangesEventHandler(sender, e);
			}
		}

		internal void FireImportChangesResetEvent(object sender, DataManagerEventArgs args)
		{
			if (m_ImportChangesResetEventHandler != null)
			{
				m_ImportChangesResetEventHandler(sender, args);
			}
		}

		internal void FireImportTagValueValidateEvent(object sender, PnPDMImportTagValueValidateEvetArgs args)
		{
			if (m_tagImportVaIidateEventHandler != null)
			{
				m_tagImportVaIidateEventHandler(sender, args);
			}
		}

		internal void FireZoomToSelection(object sender, PnPDataManagerZoomToSelectionEventArgs args)
		{
			if (m_ZoomToSelectionEventHandler != null)
			{
				// Handlers mark whether they handled the zoom through args; the caller reads that
				// back afterwards.
				m_ZoomToSelectionEventHandler(sender, args);
			}
		}

		internal void FireHighlightRowsIdsNeeded(object sender, PnPDataManagerHighlightRowIdsNeededEventArgs args)
		{
			if (m_highlistRowIdsEventHandler != null)
			{
				m_highlistRowIdsEventHandler(sender, args);
			}
		}

		internal void FireHighlightRow(object sender, PnPDataManagerHighlightRowIdEventArgs args)
		{
			if (m_highlightrowEventHandler != null)
			{
				m_highlightrowEventHandler(sender, args);
			}
		}

		internal void FireExtendShowSelectedEntities(object sender, PnPDataManagerExtendShowSelectedEntitiesEventArgs args)
		{
			if (m_extendShowSelectedEventHandler != null)
			{
				m_extendShowSelectedEventHandler(sender, args);
			}
		}

		internal void FireShowImpliedSelection(object sender, PnPDataManagerShowImpliedSelectionEventArgs args)
		{
			if (m_showImpliedSelectionEventHandler != null)
			{
				m_showImpliedSelectionEventHandler(sender, args);
			}
		}
		internal void FireCustomViewSelectRows(object sender, PnPDMCustomViewSelectRowsEventArgs args)
		{
			if (m_customViewRowSelectEventHandler != null)
			{
				m_customViewRowSelectEventHandler(sender, args);
			}
		}
		internal void FireColumnStatusValidation(object sender, PnPDataGridColumnStatusValidationEventArgs args)
		{
			if (m_columnStatusValidationEventHandler != null)
			{
				m_columnStatusValidationEventHandler(sender, args);
			}
		}
		#endregion

		/// <summary>
		/// Locates the extension assembly and creates an instance of the requested extension type.
		/// </summary>
		/// <param name="assemblyname">The extension's assembly file.</param>
		/// <param name="extype">The full name of the extension class.</param>
		/// <returns>The new extension object or null if it could not be created.</returns>
		private static IDataManagerExtension LoadExtensionClass(string assemblyname, string extype)
		{
			// The file name is resolved by PnPHelpers first. An empty result or a path that does
			// not exist returns null instead of throwing.
			string path = PnPHelpers.FindAssemblyFile(assemblyname);
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return null;
			}
			// LoadFrom throws on a file that is not a valid assembly; that exception reaches
			// LoadExtension. extype must be a full type name, since GetType does no partial
			// matching.
			Type type = Assembly.LoadFrom(path).GetType(extype);
			if (type == null)
			{
				return null;
			}
			// Only types with a public parameterless constructor can be loaded.
			ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
			if (ctor == null)
			{
				return null;
			}
			// A type that does not implement IDataManagerExtension yields null, not an exception,
			// so LoadExtension skips it quietly.
			return ctor.Invoke(null) as IDataManagerExtension;
		}

		#region abstract
		public abstract PnPDataManagerModes DMModes
		{
			get;
		}

		public abstract PnPDataManagerTreeView DMTreeView
		{
			get;
		}

		/// <summary>
		/// Return the DataManager's attached PnPDataGridView that shows the project data
		/// as a table.
		/// </summary>
		public abstract PnPDataManagerDataView DMDataView
		{
			get;
		}

		/// <summary>
		/// Returns the DataManager toolstrip object that allows you to add, modify
		/// or remove the buttons in the toolstrip.
		/// </summary>
		public abstract PnPDataManagerToolStripMenu DMToolStripMenu
		{
			get;
		}

		/// <summary>
		/// Returns the current Project Manager part associated with the parent PnP frame.
		/// May return null if a drawing file is active (AutoCAD only).
		/// </summary>
		public abstract Project CurrentProjectPart
		{
			get;
		}

		/// <summary>
		/// Switches the DataManager between visible and invisible modes.
		/// </summary>
		public abstract bool Visible
		{
			get; set;
		}

		/// <summary>
		/// When the the DataManager is visible, this method will cause the
		/// entire frame to be refreshed.
		/// </summary>
		/// <param name="ignoreSavedState">If true, TagDefinitions will be re-acquired.</param>
		public abstract void RefreshFrame(bool ignoreSavedState);

		/// <summary>
		/// Tells the DataManager a different AutoCAD document has become current.
		/// </summary>
		/// <param name="doc">The new current AutoCAD document object, or null if
		/// none are active.</param>
		public abstract void DocumentBecameCurrent(Document doc);

		/// <summary>
		/// Causes the DataManager to export the currently viewed node as an Excel spreadsheet.
		/// </summary>
		public abstract void ExportCurrentNode();

		/// <summary>
		/// Causes the DataManager to import changes from an Excel spreadsheet and update
		/// the currently view node's DataView instance.
		/// </summary>
		/// <remarks>
		/// This method does not cause changes from a DataView to be committed to a part.
		/// Calling PnPDataView.Commit() and PnPDataView.Apply() after this method is
		/// called will apply the changes.
		/// </remarks>
		public abstract void ImportCurrentNode();

		/// <summary>
		/// Activates Excel and asks it to print the currently viewed DataView object.
		/// </summary>
		public abstract void PrintDataView();

		/// <summary>
		/// Removes any applied DataView filter from the current DataView object.
		/// </summary>
		public abstract void RemoveDataViewFilter();

		/// <summary>
		/// Resets the selected node column order back to its factory settings.
		/// </summary>
		public abstract void ResetCurrentNodeColumnOrder();

		/// <summary>
		/// Resets the specified mode/node name column order back to its factory settings.
		/// </summary>
		/// <param name="modeid">The mode identifier in which the column is persisted.</param>
		/// <param name="name">The column's name.</param>
		public abstract void ResetNodeColumnOrder(string modeid, string name);

		/// <summary>
		/// Resets all child node column orders back to their factory settings for the currently selected node.
		/// </summary>
		public abstract void ResetAllChildNodeColumnOrders();

		/// <summary>
		/// Triggers showing the current row's AutoCAD implied selection set.
		/// </summary>
		public abstract void ShowImpliedSelection();

		/// <summary>
		/// Retrieves AutoCAD Extents3d object vertexes for the selected row.
		/// Derived classes MUST override and return correct values.
		/// </summary>
		/// <param name="rowId">DataTable row id.  Used to identify which row's extents to get.</param>
		/// <param name="dwgId">AutoCAD DBObject id.  Used to identify which drawing file to look for the row id in.</param>
		/// <returns>AutoCAD Extents3d object representing the reqested objects size.</returns>
		public abstract Extents3d GetGeometricExtents(int rowId, int dwgId);
		#endregion
	}

	/// <summary>
	/// Keeps track of a particular TagEx mode such as Drawing, Project, Catalog etc.
	/// </summary>
	public class PnPDataManagerMode
	{
		private DataModeComboItem m_item;

		/// <summary>
		/// Wraps the combo item without copying it. ModeText changes write straight to the item
		/// shown in the UI.
		/// </summary>
		internal PnPDataManagerMode(DataModeComboItem item)
		{
			m_item = item;
		}

		/// <summary>
		/// Returns the mode'd identifier as provided when you called DMModes.AddMode.
		/// </summary>
		public string ModeId
		{
			get
			{
				return m_item.ModeId;
			}
		}

		/// <summary>
		/// Returns the mode's type.
		/// </summary>
		public PnPModeType ModeType
		{
			get
			{
				return m_item.ModeType;
			}
		}
		/// <summary>
		/// Gets/sets the mode's text. It is recommended you set this during the BecomeCurrent event.
		/// Multiple sets will result in ModeChanging/ModeChanged events, thus DB traffic.
		/// </summary>
		public string ModeText
		{
			get
			{
				return m_item.Text;
			}
			set
			{
				m_item.Text = value;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			PnPDataManagerMode mobj = obj as PnPDataManagerMode;
			if (mobj == null)
				return false;

			// Two modes are equal when both id and type match, compared by value as strings. Ids
			// are case-sensitive here, unlike extension names.
			return mobj.ModeId == ModeId && mobj.ModeType == ModeType;
		}
		public override int GetHashCode()
		{
			// Hashes on the id only, which fits Equals because equal modes share an id. Modes that
			// differ only in type land in the same bucket. A null ModeId throws here.
			return ModeId.GetHashCode();
		}
	}

	/// <summary>
	/// Event arguments used when a data manager mode changes.
	/// </summary>
	public class PnPModeChangedArgs : DataManagerEventArgs
	{
		private PnPDataManagerMode m_mode;
		private bool m_handled;

		public PnPModeChangedArgs(PnPDataManager dm, PnPDataManagerMode mode)
			: base(dm)
		{
			m_mode = mode;
			// Handled starts false, so a handler has to opt in to taking over the change.
			m_handled = false;
		}

		/// <summary>
		/// Returns the data manager's current data mode.
		/// </summary>
		public PnPDataManagerMode Mode
		{
			get
			{
				return m_mode;
			}
		}

		/// <summary>
		/// Set this of you fully handle the mode chaning event.
		/// </summary>
		public bool Handled
		{
			get
			{
				return m_handled;
			}
			set
			{
				m_handled = value;
			}
		}
	}

	/// <summary>
	/// Event arguments used when a mode is about to change.
	/// </summary>
	public class PnPModeChangingEventArgs : DataManagerEventArgs
	{
		private string m_modeid;
		private bool m_overriden;

		public PnPModeChangingEventArgs(PnPDataManager dm, string modeId)
			: base(dm)
		{
			m_modeid = modeId;
			// ModeId can be changed by handlers. After firing, the caller should read it back to
			// find the mode that will actually become current.
			m_overriden = false;
		}

		/// <summary>
		/// Returns the mode id that will be made the current mode.
		/// </summary>
		public string ModeId
		{
			get
			{
				return m_modeid;
			}
			set
			{
				m_modeid = value;
			}
		}

		/// <summary>
		/// Set to true if you override.
		/// </summary>
		public bool Overriden
		{
			get
			{
				return m_overriden;
			}
			set
			{
				m_overriden = value;
			}
		}

	}

	/// <summary>
	/// Represents a data manager's data mode collection.  DataModes can be thought of
	/// as UI combo box items.  Items in the data modes collection are stored in a UI combo box.
	/// </summary>
	public abstract class PnPDataManagerModes
	{

		//
		// Reserved mode names.  Useful to use when working with data manager's CurrentMode property, or SelectedMode.
		//
		public const string DrawingModeId = "DrawingView";
		public const string ProjectModeId = "ProjectView";
		public const string ReportModeId = "ReportView";

		/// <summary>
		/// Convience method for obtaining a system size (as big as you want) bitmap for the DrawingModeId default data mode.
		/// </summary>
		public static SysDrawingBitMap DrawingModeBitmap
		{
			get
			{
				// The theme is checked on every read, so the bitmap follows a theme change without
				// any caching.
				if (Utils.IsDarkTheme())
					return HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DWG_FILE16");
				else
					return HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_FILE16");
			}
		}

		/// <summary>
		/// Convience method for obtaining a system size (as big as you want) bitmap for the ProjectModeId default data mode.
		/// </summary>
		public static SysDrawingBitMap ProjectModeBitmap
		{
			get
			{
				if (Utils.IsDarkTheme())
					return HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PROJ_MGR16");
				else
					return HiPPiUtils.GetBitmap("RCDATA_ICO_PROJ_MGR_16");
			}
		}

		/// <summary>
		/// Convience method for obtaining a system size (as big as you want) bitmap for the ReportModeId default data mode.
		/// </summary>
		public static SysDrawingBitMap ReportModeBitmap
		{
			get
			{
				if (Utils.IsDarkTheme())
					return HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_REPORTS_16");
				else
					return HiPPiUtils.GetBitmap("RCDATA_ICO_REPORTS_16");
			}
		}

		/// <summary>
		/// Convience method for obtaining the default text for the  DrawingModeId default data mode.
		/// </summary>
		public static string DrawingModeText
		{
			get
			{
				return Resources.IDS_DrawingData;
			}
		}

		/// <summary>
		/// Convience method for obtaining the default text for the  ProjectModeId default data mode.
		/// </summary>
		public static string ProjectModeText
		{
			get
			{
				return Resources.IDS_ProjectData;
			}
		}
		/// <summary>
		/// Convience method for obtaining the default text for the  ReportModeId default data mode.
		/// </summary>
		public static string ReportModeText
		{
			get
			{
				return Resources.IDS_ReportData;
			}
		}

		private PnPDataManager m_dm;
		/// <summary>
		/// Untyped list. Non-mode entries are skipped by GetMode and turn into null in the integer
		/// indexer.
		/// </summary>
		protected ArrayList m_modes = new ArrayList();

		protected ModeAddedHandler m_modeAddedHandler;
		protected ModeRemovedEvent m_modeRemovedHandler;
		protected ModeBecomeCurrentEventHandler m_modeBecomeCurrent;
		protected ModeBecomingCurrentEventHandler m_modeBecomingCurrent;

		internal PnPDataManagerModes(PnPDataManager dm)
		{
			m_dm = dm;

		}

		/// <summary>
		/// Returns the parent data manager object.
		/// </summary>
		public PnPDataManager DataManager
		{
			get
			{
				return m_dm;
			}
		}

		/// <summary>
		/// Returns the mode by it's mode id.
		/// </summary>
		/// <param name="modeId">Mode id.</param>
		public virtual PnPDataManagerMode this[string modeId]
		{
			get
			{
				return GetMode(modeId);
			}
		}

		/// <summary>
		/// Returns the mode at location index.
		/// </summary>
		/// <param name="idx">Index.</param>
		public virtual PnPDataManagerMode this[int idx]
		{
			get
			{
				// An index out of range throws ArgumentOutOfRangeException. An entry that is not a
				// mode gives null.
				return m_modes[idx] as PnPDataManagerMode;
			}
		}

		/// <summary>
		/// Count of the number of modes in the collection.
		/// </summary>
		public virtual int Count
		{
			get
			{
				// The base class always reports zero, even when m_modes has entries. Derived
				// classes are expected to override.
				return 0;
			}
		}

		/// <summary>
		/// Tests for existance of a mode in the collection.
		/// </summary>
		/// <returns>True if the mode currently exists.</returns>
		public bool Contains(string modeId)
		{
			// Depends on the derived GetModeIndex returning a negative value for a missing id.
			return GetModeIndex(modeId) >= 0;
		}

		/// <summary>
		/// Gets/sets the currently selected mode.
		/// </summary>
		public abstract string SelectedMode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the current mode.  Current mode is defined as the mode's combobox control selected index.
		/// </summary>
		public virtual PnPDataManagerMode CurrentMode
		{
			get
			{
				// The base class reports no current mode. Callers must allow for null.
				return null;
			}
		}

		/// <summary>
		/// Returns the combo box control selected index.
		/// To change modes, set this property.
		/// </summary>
		public virtual int SelectedIndex
		{
			get
			{
				// Base returns -1, meaning nothing is selected, and ignores writes.
				return -1;
			}
			set { }
		}


		/// <summary>
		/// Add a new DataManager mode.
		/// </summary>
		/// <param name="modeId">Unique mode id - no spaces please!</param>
		/// <param name="modeName">Text that will appear in a combobox for this mode.</param>
		/// <param name="modeType">Type of mode - ignored at this time, use User.</param>
		public virtual PnPDataManagerMode AddMode(string modeId, string modeName, PnPModeType modeType)
		{
			// Modes added without an image get a blank 16 by 16 bitmap, so the image passed on is
			// never null.
			return AddMode(modeId, modeName, modeType, new SysDrawingBitMap(16, 16));
		}

		/// <summary>
		/// Add a new DataManager mode.
		/// </summary>
		/// <param name="modeId">Unique mode id - no spaces please!</param>
		/// <param name="modeName">Text that will appear in a combobox for this mode.</param>
		/// <param name="modeType">Type of mode - ignored at this time, use User.</param>
		/// <param name="image">Not currently used but will ultimately be used in the mode combobox item.</param>
		public abstract PnPDataManagerMode AddMode(string modeId, string modeName, PnPModeType modeType, System.Drawing.Image image);

		/// <summary>
		/// Adds a data mode for one of the predefined modes:  PnPDataManagerModes.DrawingModeId, PnPDataManagerModes.ProjectModeId, PnPDataManagerModes.ReportModeId
		/// </summary>
		/// <param name="defaultModeId">The mode id of the predefined mode you want to add, one of:  PnPDataManagerModes.DrawingModeId, PnPDataManagerModes.ProjectModeId, PnPDataManagerModes.ReportModeId.</param>
		public abstract PnPDataManagerMode AddDefaultMode(string defaultModeId);

		/// <summary>
		/// Returns true if the specified mode id is one of the reserved modes: PnPDataManagerModes.DrawingModeId, PnPDataManagerModes.ProjectModeId, PnPDataManagerModes.ReportModeId.
		/// </summary>
		/// <param name="modeId">Mode id to test.</param>
		public virtual bool IsDefaultMode(string modeId)
		{
			PnPDataManagerMode m = GetMode(modeId);
			if (m != null)
			{
				// Default depends on the stored type, not on matching the reserved id constants.
				// An unknown id returns false.
				if (m.ModeType == PnPModeType.DMModeDefault)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Remove an exisitng data mode.
		/// </summary>
		/// <param name="modeId">The id of the mode to remove.</param>
		public abstract void RemoveMode(string modeId);

		/// <summary>
		/// Get the mode at the specified combo box index.
		/// </summary>
		public abstract PnPDataManagerMode GetModeByIndex(int comboIndex);

		/// <summary>
		/// Gets a mode object by it's mode id.
		/// </summary>
		/// <param name="modeId">Mode id.</param>
		public virtual PnPDataManagerMode GetMode(string modeId)
		{
			PnPDataManagerMode mode = null;
			// Linear scan with an exact, case-sensitive match. The first match wins if ids repeat.
			foreach (object o in m_modes)
			{
				PnPDataManagerMode m = o as PnPDataManagerMode;
				if (m != null && m.ModeId == modeId)
				{
					mode = m;
					break;
				}
			}
			return mode;
		}

		/// <summary>
		/// Gets the index position of a mode id in our collection of modes.
		/// </summary>
		public abstract int GetModeIndex(string modeId);

		/// <summary>
		/// Asks to reload the data modes from the saved state.
		/// </summary>
		public abstract void Refresh();

		/// <summary>
		/// Triggered when a new mode is added.
		/// </summary>
		public event ModeAddedHandler ModeAdded
		{
			add
			{
				m_modeAddedHandler += value;
			}
			remove
			{
				m_modeAddedHandler -= value;
			}
		}

		/// <summary>
		/// Triggered when a mode is removed.
		/// </summary>
		public event ModeRemovedEvent ModeRemoved
		{
			add
			{
				m_modeRemovedHandler += value;
			}
			remove
			{
				m_modeRemovedHandler -= value;
			}
		}

		/// <summary>
		/// Triggered when a different mode becomes current.
		/// </summary>
		public event ModeBecomeCurrentEventHandler ModeBecomeCurrent
		{
			add
			{
				m_modeBecomeCurrent += value;
			}
			remove
			{
				m_modeBecomeCurrent -= value;
			}
		}

		/// <summary>
		/// Triggered when a new mode is about to become the current mode.
		/// </summary>
		public event ModeBecomingCurrentEventHandler ModeBecomingCurrent
		{
			add
			{
				m_modeBecomingCurrent += value;
			}
			remove
			{
				m_modeBecomingCurrent -= value;
			}
		}

		#region internal
		internal void FireModeChanged(object sender, PnPModeChangedArgs args)
		{
			if (m_modeBecomeCurrent != null)
			{
				// Passes this collection, not sender, as the source.
				m_modeBecomeCurrent(this, args);
			}
		}

		internal void FireModeChanging(object sender, PnPModeChangingEventArgs args)
		{
			if (m_modeBecomingCurrent != null)
			{
				// Handlers may change args.ModeId or set Overriden before the mode actually
				// switches.
				m_modeBecomingCurrent(this, args);
			}
		}
		#endregion
	}

	/// <summary>
	/// Represents a single node generated by the IDataManagerTreeHandler implementation passed to the DataManagerTreeView.
	/// </summary>
	public abstract class PnPTagInfo
	{
		private PnPDataManagerMode m_mode;
		private SysStringCollection m_hierarchyNames;
		/// <summary>
		/// Shared and never replaced; callers fill this instance in place.
		/// </summary>
		private PnPRowIdArray m_childeRowIDs = new PnPRowIdArray();
		private Dictionary<string, object> m_data = new Dictionary<string, object>();

		internal PnPTagInfo(PnPDataManagerMode mode, SysStringCollection hierarchyNames)
		{
			m_mode = mode;
			// Kept by reference. Changes made by the caller show up through FullPath.
			m_hierarchyNames = hierarchyNames;
			// Replaces the dictionary made by the field initializer, so every node starts with
			// empty data.
			m_data = new Dictionary<string, object>();
		}

		/// <summary>
		/// Gets/sets the programmatic name of the node.  What you see displayed in the UI
		/// is Text.  Name is often used in code to identify context about what the node is.
		/// </summary>
		public abstract string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Gets/sets the text of the node which is displayed in the UI.
		/// </summary>
		public abstract string Text
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the mode that this node is being displayed in.
		/// </summary>
		public PnPDataManagerMode Mode
		{
			get
			{
				return m_mode;
			}
		}

		/// <summary>
		/// Gets a string collection that represents the fully qualified display hierarchy of the node,
		/// listing this node from top to bottom.
		/// </summary>
		public SysStringCollection FullPath
		{
			get
			{
				return m_hierarchyNames;
			}
		}

		/// <summary>
		/// Set this collection if you are implementing a Children node event to let the DataManager know 
		/// there are no children to display.
		/// </summary>
		public PnPRowIdArray ChildRowIDs
		{
			get
			{
				return m_childeRowIDs;
			}
		}

		/// <summary>
		/// Gets the parent node, if any.  Null otherwise.
		/// </summary>
		public abstract PnPTagInfo Parent
		{
			get;
		}

		/// <summary>
		/// Returns an object that you stored via SetData.
		/// </summary>
		/// <param name="key">Key name of object you want to get.</param>
		/// <returns>Object stored at Key.</returns>
		public object GetData(string key)
		{
			object data = null;
			// A missing key returns null, which looks the same as a key stored with a null value.
			m_data.TryGetValue(key, out data);
			return data;
		}

		/// <summary>
		/// Store an object at key.
		/// </summary>
		/// <param name="key">Key to store Data at.</param>
		/// <param name="data">Data to store.</param>
		/// <remarks>Use this to store and add data that you want persisted with the node that is
		/// not tag values.</remarks>
		public void SetData(string key, object data)
		{
			// Overwrites any earlier value stored under the same key. Keys are case-sensitive.
			m_data[key] = data;
		}

		/// <summary>
		/// Returns true if this node is visibile.
		/// </summary>
		public abstract bool IsVisible
		{
			get;
		}

	}

	/// <summary>
	/// Used to fire a Node event that requires cacnelable or handling behavior to override default behavior.
	/// DataManager uses this is events such as MouseClickHandler
	/// and MouseDoubleClickHandler.  If you handle the click or doubleclick event,
	/// you should return true from your event handler.
	/// </summary>
	public class PnPNodeEventArgs : DataManagerEventArgs
	{
		private PnPTagInfo m_nodeTag;
		private bool m_bHandled;

		public PnPNodeEventArgs(PnPDataManager dm, PnPTagInfo taginfo)
			: base(dm)
		{
			m_nodeTag = taginfo;
			// Defaults to not handled, so the default behavior runs unless a handler sets this.
			m_bHandled = false;
		}

		/// <summary>
		/// The NodeTag info for the DataManagerTreeView.
		/// </summary>
		public PnPTagInfo NodeTag
		{
			get
			{
				return m_nodeTag;
			}
			set
			{
				m_nodeTag = value;
			}
		}

		/// <summary>
		/// Set/Get the handled property.
		/// Set to true if you override the default behavior of the event.
		/// </summary>
		public bool Handled
		{
			get
			{
				return m_bHandled;
			}
			set
			{
				m_bHandled = value;
			}
		}

	}

	/// <summary>
	/// Your implementation of the DataManager must handle this event.
	/// The event is triggered when the DataManagerTreeView node's DataIsVisible flag is set to true
	/// indicating the DataManager needs the target DataView to completely show the table of
	/// records for the specified node.
	/// Your handler should use the event arguments to modify a DataView.Filter and return a DataView object.
	/// </summary>
	public class PnPDataManagerDataViewForTreeNodeNeededEventArgs : PnPNodeEventArgs
	{
		private PnPDataView m_dataview;
		private string m_viewname;

		public PnPDataManagerDataViewForTreeNodeNeededEventArgs(PnPDataManager dm, PnPTagInfo taginfo)
			: base(dm, taginfo)
		{
			m_dataview = null;
			// The view starts null. A handler that leaves it null supplies no view, and ViewName
			// starts empty rather than null.
			m_viewname = string.Empty;
		}

		/// <summary>
		/// Gets/sets the DataView to associated with the currently selected node.
		/// </summary>
		public PnPDataView DataView
		{
			get
			{
				return m_dataview;
			}
			set
			{
				m_dataview = value;
			}
		}

		/// <summary>
		/// Returns the name of the name of the DataView you are expected to use.
		/// You can cache all DataViews by name if you wish.
		/// </summary>
		public string ViewName
		{
			get
			{
				return m_viewname;
			}
			set
			{
				m_viewname = value;
			}
		}

	}

	/// <summary>
	/// Your implementation of the DataManager must handle this event.
	/// The event is triggered when the DataManagerTreeView determines that a node's TagInfo
	/// is null. This is done to reduce startup time.  Your implementation should handle
	/// building a TagInfo object based on the Tag passed in.
	/// </summary>
	public class PnPTreeTagInfoNeededEventArgs : PnPNodeEventArgs
	{

		private PnPTagInfo m_tagInfo;

		public PnPTreeTagInfoNeededEventArgs(PnPDataManager dm, PnPTagInfo taginfo)
			: base(dm, taginfo)
		{
			// Always starts null, whatever taginfo is passed. The handler has to supply it.
			m_tagInfo = null;
		}

		/// <summary>
		/// Get/set a TagInfo object that represents the information
		/// associated with the specified tag.
		/// </summary>
		public PnPTagInfo TagInfo
		{
			get
			{
				return m_tagInfo;
			}
			set
			{
				m_tagInfo = value;
			}
		}
	}

	/// <summary>
	/// Your implementation of the DataManager must handle this event.
	/// The event is triggered when the DataManagerTreeView is populating the tree and
	/// it needs to know if a specific node has child nodes or not.  If NumberOfChildNodes
	/// is greater than zerom your implementation should handle the ChildrenNodesNeeded
	/// event and return all the child tag objects in the propery.
	/// </summary>
	public class PnPChildrenNodesNeededEventArgs : PnPNodeEventArgs
	{
		public PnPChildrenNodesNeededEventArgs(PnPDataManager dm, PnPTagInfo taginfo)
			: base(dm, taginfo)
		{
		}
	}

	/// <summary>
	/// DataManager allows you to add items to the context menu when the DataManager is in ProjectMode.
	/// </summary>
	public abstract class PnPDataManagerContextMenuItem
	{
		private PnPDMMenuStripItemEventHandler m_clickHandler;
		private PnPDataManager m_dm;

		/// <summary>
		/// Gets/sets the display text of the menu item.
		/// </summary>
		public abstract string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Gets/sets the image of the context menu.
		/// </summary>
		public abstract System.Drawing.Image Image
		{
			get;
			set;
		}

		/// <summary>
		/// Gets/sets the enabled state of the context menu item.
		/// </summary>
		public abstract bool Enabled
		{
			get;
			set;
		}

		/// <summary>
		/// Gets/sets the visible state of the context menu item.
		/// </summary>
		public abstract bool Visible
		{
			get;
			set;
		}

		/// <summary>
		/// Returns the data manager object.
		/// </summary>
		public PnPDataManager DataManager
		{
			get
			{
				return m_dm;
			}
		}

		/// <summary>
		/// Implement this event to be notified when the context menu item is clicked..
		/// </summary>
		public event PnPDMMenuStripItemEventHandler Click
		{
			add
			{
				m_clickHandler += value;
			}
			remove
			{
				m_clickHandler -= value;
			}
		}

		#region internal
		internal void FireClick(PnPDMMenuStripEventArgs args)
		{
			if (m_clickHandler != null)
			{
				// Sender is always the menu item, so one handler can serve several items and tell
				// them apart.
				m_clickHandler(this, args);
			}
		}

		/// <summary>
		/// Internal, so only this assembly can create items. Add-ons get them from AddMenuItem.
		/// </summary>
		internal PnPDataManagerContextMenuItem(PnPDataManager dm)
		{
			m_dm = dm;
		}
		#endregion
	}

	/// <summary>
	/// The DataManager's right-click context menu.  You must add PnPDataManagerContextMenuItem
	/// objects to make this UI visible.
	/// </summary>
	public abstract class PnPDataManagerContextMenuStrip
	{
		private PnPDMMenuStripEventHandler m_openingHandler;
		private PnPDataManager m_dm;

		/// <summary>
		/// Adds a menu item to the context menu.
		/// </summary>
		/// <param name="text">The text of the context menu item.</param>
		/// <param name="image">The image to show for the context menu item.  Can be null.</param>
		/// <param name="onClick">The event to fire when the item is clicked.</param>
		/// <returns>Returns a new PnPDataManagerContextMenuItem object.</returns>
		public abstract PnPDataManagerContextMenuItem AddMenuItem(string text, System.Drawing.Image image, PnPDMMenuStripItemEventHandler onClick);

		/// <summary>
		/// Adds a menu item to the context menu.
		/// </summary>
		/// <param name="text">The text of the context menu item.</param>
		/// <param name="onClick">The event to fire when the item is clicked.</param>
		/// <returns>Returns a new PnPDataManagerContextMenuItem object.</returns>
		public abstract PnPDataManagerContextMenuItem AddMenuItem(string text, PnPDMMenuStripItemEventHandler onClick);

		/// <summary>
		/// Adds a menu item to the context menu.
		/// </summary>
		/// <param name="text">The text of the context menu item.</param>
		public abstract PnPDataManagerContextMenuItem AddMenuItem(string text);

		/// <summary>
		/// Add a separtor bar (horizontal bar) to the menu.
		/// </summary>
		public abstract PnPDataManagerContextMenuItem AddSeparator();

		/// <summary>
		/// Gets rid of a previosly added item in the context menu.
		/// </summary>
		/// <param name="itemKey">Test used to identify the context menu item to remove.</param>
		public abstract void RemoveContextMenuItem(string itemKey);

		/// <summary>
		/// Gets rid of a previously added item in the context menu.
		/// </summary>
		/// <param name="index">The menu item's index in the menu strip.</param>
		public abstract void RemoveContextMenuItem(int index);

		/// <summary>
		/// Turns an menu item on or off.
		/// </summary>
		/// <param name="itemKey">The menu item's key.</param>
		public abstract void EnableMenuItem(string itemKey, bool enable);

		/// <summary>
		/// Enables or disables the menu item at the specified index.
		/// </summary>
		public abstract void EnableMenuItem(int index, bool enable);

		/// <summary>
		/// Gets a menu item from the context menu.
		/// </summary>
		public abstract PnPDataManagerContextMenuItem GetMenuItem(int index);

		/// <summary>
		/// Gets a menu item from the context menu.
		/// </summary>
		public abstract PnPDataManagerContextMenuItem GetMenuItem(string name);

		/// <summary>
		/// Returns the data manager object.
		/// </summary>
		public PnPDataManager DataManager
		{
			get
			{
				return m_dm;
			}
		}

		/// <summary>
		/// Implement this to be notified when the context menu is about to open.
		/// </summary>
		public event PnPDMMenuStripEventHandler Opening
		{
			add
			{
				m_openingHandler += value;
			}
			remove
			{
				m_openingHandler -= value;
			}
		}

		#region internal
		internal void FireOpening(PnPDMMenuStripEventArgs args)
		{
			if (m_openingHandler != null)
			{
				// Sender is always the menu strip, not the control that opened it.
				m_openingHandler(this, args);
			}
		}

		internal PnPDataManagerContextMenuStrip(PnPDataManager dm)
		{
			m_dm = dm;
		}

		#endregion
	}

}
