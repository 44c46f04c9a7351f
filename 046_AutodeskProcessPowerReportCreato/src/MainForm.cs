/*
 * Keeps the main window in step with the Manager singleton, which holds the current project,
 * report configuration, project/drawing data mode and selected drawings, and lets the user change
 * these and start a preview or print. The constructor builds the controls and subscribes to the
 * Manager's change events. Each event handler calls an Update method that redraws its part of the
 * form from the Manager, while control handlers write the user's choices back to the Manager. The
 * project combo keeps an "Open" command at index 0 followed by recently used project paths, and
 * the configuration combo keeps a "New" command at index 0 followed by configuration names. A flag
 * mutes tree check events while the tree is being synchronized from the Manager, so that
 * synchronization is not echoed back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Autodesk.ProcessPower.ReportCreatorUtils.Project;
using Autodesk.ProcessPower.ReportCreator.Resources;

namespace Autodesk.ProcessPower.ReportCreator
{
	/// <summary>
	/// Main form of the Product.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region Design
        /// <summary>
        /// Controls created and placed by InitializeComponent; their display texts are overwritten
        /// at run time by LocalizeForm.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ToolTip m_toolTip;
        private System.Windows.Forms.TreeView m_dwgsTreeView;
        private System.Windows.Forms.TableLayoutPanel m_mainTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel m_repConfigComboTableLayoutPanel;
        private AutoSizeComboBox m_repConfigCmbBox;
        private System.Windows.Forms.Button m_repConfigEditBtn;
        private System.Windows.Forms.Label m_repConfigLbl;
        private System.Windows.Forms.Label m_projectLbl;
        private System.Windows.Forms.Label m_repDataLbl;
        private System.Windows.Forms.RadioButton m_drawingDataRadioBtn;
        private System.Windows.Forms.RadioButton m_projectDataRadioBtn;
        private System.Windows.Forms.Button m_previewBtn;
        private System.Windows.Forms.Button m_printBtn;
        private AutoSizeComboBox m_projectCmbBox;
        private System.Windows.Forms.Label m_projectNameAttributeLbl;
        private System.Windows.Forms.Label m_projectVersionAttributeLbl;
        private System.Windows.Forms.Label m_projectDescriptionAttributeLbl;
        private System.Windows.Forms.Label m_projectNameLbl;
        private System.Windows.Forms.Label m_projectVersionLbl;
        private System.Windows.Forms.Label m_projectDescriptionLbl;
        private System.Windows.Forms.Label m_repConfigFilePathAttributeLbl;
        private System.Windows.Forms.Label m_repConfigFilePathLbl;
        private System.Windows.Forms.Label m_repConfigOutputTypeAttributeLbl;
        private System.Windows.Forms.Label m_repConfigOutputTypeLbl;
        private System.Windows.Forms.Label m_repConfigTargetAttributeLbl;
        private System.Windows.Forms.Label m_repConfigTargetLbl;
        private System.Windows.Forms.Button m_closeBtn;
        private System.Windows.Forms.Button m_helpBtn;
        private System.Windows.Forms.Button m_settingsBtn;
        private System.Windows.Forms.Label m_bottomDelimiter;
        private System.Windows.Forms.TableLayoutPanel m_bottomButtonsTableLayoutPanel;
        private System.Windows.Forms.PictureBox m_warningIcon;
        private System.Windows.Forms.Label Migrator_Description;
		#endregion

		#region Private methods and attributes
		/// <summary>
		/// Image list key for drawing leaf nodes; it is set as both ImageKey and SelectedImageKey
		/// so the icon stays the same when a node is selected.
		/// </summary>
		private const string DrawingImageKey = "dwg";

		/// <summary>
		/// Image list key used for folder nodes and for the two category root nodes built in
		/// UpdateDrawings.
		/// </summary>
		private const string FolderImageKey = "folder";

		/// <summary>
		/// Key under which UserSettings loads and saves this window's settings; InitializeComponent
		/// also uses it as the form's Name.
		/// </summary>
		private const string MainFormRegAlias = "MainForm";

		/// <summary>
		/// True while UpdateSelectedDrawings sets checkboxes from the Manager's selection;
		/// OnDwgsTreeView_AfterCheck returns early while it is set, so checks made by code are not
		/// sent back to the Manager as user selections.
		/// </summary>
		private bool m_updatingSelectedDwgs = false;

		/// <summary>
		/// Set at the start of Initialize; OnMainForm_Shown reads it before running the startup
		/// preview.
		/// </summary>
		private bool m_initialized = false;

		internal MainForm()
		{
			// Must run first, because every later step uses the controls it creates.
			InitializeComponent();

			// LocalizeForm ends by calling UpdateCurrentReportConfigFields, so the configuration
			// labels and buttons already reflect the Manager before the form is shown.
			LocalizeForm();

			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);

			Icon = ProcessPower.PnPAcExeBrandRes.Resourses.RCAppIcon;

			// The tree gets its own image list, and the two keys added here are the ones named by
			// each node's ImageKey when nodes are built.
			m_dwgsTreeView.ImageList = new ImageList();
			m_dwgsTreeView.ImageList.Images.Add(DrawingImageKey, Resources.ReportCreator.Drawing);
			m_dwgsTreeView.ImageList.Images.Add(FolderImageKey, Resources.ReportCreator.Folder);

			// The tooltip is used to show the full configuration file path, because that label can
			// be cut off with an ellipsis.
			m_toolTip.InitialDelay = 1000; // 1 second
			m_toolTip.ReshowDelay = 500; // half a second
			m_toolTip.AutoPopDelay = 5000; // 5 seconds
			m_toolTip.ShowAlways = true;

			// From here on, Manager changes come back through these events and refresh the
			// matching controls. This includes changes made by this form's own handlers.
			Manager.Instance.CurrentProjectChanged += OnManager_CurrentProjectChanged;
			Manager.Instance.CurrentReportConfigChanged += OnManager_CurrentReportConfigChanged;
			Manager.Instance.CurrentLanguageChanged += OnManager_CurrentLanguageChanged;
			Manager.Instance.ReportFilesLocationChanged += OnManager_ReportFilesLocationChanged;
			Manager.Instance.SelectedDrawingsChanged += OnManager_SelectedDrawingsChanged;
		}

		/// <summary>
		/// Sets every user-visible text from the current resource language. It is rerun by
		/// OnManager_CurrentLanguageChanged, so it may only overwrite text and must not add items.
		/// </summary>
		private void LocalizeForm()
		{
			Text = ReportCreatorConstants.ProductTitle;
			m_projectLbl.Text = Resources.ReportCreator.MainForm_ProjectLabel;
			m_repConfigLbl.Text = Resources.ReportCreator.MainForm_RepConfigLabel;
			m_repDataLbl.Text = Resources.ReportCreator.MainForm_RepDataLabel;

			m_projectNameAttributeLbl.Text = Resources.ReportCreator.MainForm_ProjectNameLabel;
			m_projectVersionAttributeLbl.Text = Resources.ReportCreator.MainForm_ProjectVersionLabel;
			m_projectDescriptionAttributeLbl.Text = Resources.ReportCreator.MainForm_ProjectDescriptionLabel;
			m_repConfigFilePathAttributeLbl.Text = Resources.ReportCreator.MainForm_RepConfigFilePathLabel;
			m_repConfigOutputTypeAttributeLbl.Text = Resources.ReportCreator.MainForm_RepConfigOutputTypeLabel;
			m_repConfigTargetAttributeLbl.Text = Resources.ReportCreator.MainForm_RepConfigTargetLabel;

			m_projectDataRadioBtn.Text = Resources.ReportCreator.MainForm_ProjectData;
			m_drawingDataRadioBtn.Text = Resources.ReportCreator.MainForm_DrawingData;
			m_repConfigEditBtn.Text = Resources.ReportCreator.EditBtn;
			m_printBtn.Text = Resources.ReportCreator.MainForm_PrintButton;
			m_previewBtn.Text = Resources.ReportCreator.MainForm_PreviewButton;
			m_closeBtn.Text = Resources.ReportCreator.Close;
			m_settingsBtn.Text = Resources.ReportCreator.SettingsBtn;
			m_helpBtn.Text = Resources.ReportCreator.HelpBtn;

			Migrator_Description.Text = Resources.ReportCreator.RCFConvert_Descrip;
            
			// The first project item is the "Open" command. It is replaced in place so the recent
			// paths after it and the current selection keep their indexes. During the constructor
			// call the combo is still empty, so this step is skipped.
			if (m_projectCmbBox.Items.Count > 0)
			{
				m_projectCmbBox.Items[0] = Resources.ReportCreator.Open;
			}

			// Refreshes the configuration detail labels, the combo selection and the preview/print
			// buttons from the Manager.
			UpdateCurrentReportConfigFields();
        }


		/// <summary>
		/// Fills the project combo with "Open" at index 0, then the stored recent paths in stored
		/// order, or only "Open" when none are stored. It only appends, so it is called once, from
		/// Initialize, while the combo is still empty.
		/// </summary>
		private void UpdateMRUProjects()
		{
			m_projectCmbBox.Items.Add(Resources.ReportCreator.Open);
			StringCollection mruProjects = UserSettings.GetMostRecentlyUsedProjects();
			if (mruProjects != null)
			{
				foreach (string mruProject in mruProjects)
				{
					m_projectCmbBox.Items.Add(mruProject);
				}
			}
		}

		/// <summary>
		/// Rebuilds the configuration combo as "New" at index 0 followed by the names the Manager
		/// reports. The previous selection is restored by name. For example, if "A" was selected
		/// and is now at index 3, index 3 is selected. If "A" is gone, IndexOf gives -1, the
		/// selection is cleared and the Manager's current configuration is reset.
		/// </summary>
		private void UpdateAvailableReportConfigs()
		{

			// The selection is saved by text because Clear below drops it, and the refreshed list
			// may order items differently.
			string selectedItem = null;
			if (m_repConfigCmbBox.SelectedItem != null)
			{
				selectedItem = m_repConfigCmbBox.SelectedItem as string;
			}

			m_repConfigCmbBox.Items.Clear();
			m_repConfigCmbBox.Items.Add(Resources.ReportCreator.New);
			StringCollection availableReportConfigs = Manager.Instance.GetAllAvailableReportConfigs();
			if (availableReportConfigs != null)
			{
				foreach (string repConfig in availableReportConfigs)
				{
					m_repConfigCmbBox.Items.Add(repConfig);
				}
			}

			//Select the original item if it was selected before updating the
			//list of report configs.
			if (!String.IsNullOrEmpty(selectedItem))
			{
				int index = m_repConfigCmbBox.Items.IndexOf(selectedItem);
				// Setting SelectedIndex from code does not raise SelectionChangeCommitted, so
				// restoring the selection does not reopen dialogs or set the configuration again.
				m_repConfigCmbBox.SelectedIndex = index;

				//If after updating the ReportConfigCmbBox the SelectedIndex
				//is -1 it means that the previously selected index is not
				//longer in. Set the current Report Config as null.
				if (index == -1)
				{
					// Errors from the Manager are shown to the user instead of escaping the UI
					// handler.
					try
					{
						Manager.Instance.SetCurrentReportConfig(null);
					}
					catch (ReportCreatorException ex)
					{
						MessageHelper.ShowError(ex);
					}
				}
			}
		}

		/// <summary>
		/// Clears the labels and disables Edit first, then fills them only when the Manager's
		/// configuration is valid, not null and listed in the combo at an index above 0. If any of
		/// these checks fails, the combo has no selection and the labels stay empty.
		/// </summary>
		private void UpdateCurrentReportConfigFields()
		{
			m_repConfigFilePathLbl.Text = String.Empty;
			m_repConfigOutputTypeLbl.Text = String.Empty;
			m_repConfigTargetLbl.Text = String.Empty;
			m_repConfigEditBtn.Enabled = false;
			// The tooltip is cleared together with the label, so a truncated old path is not
			// offered as a tooltip afterwards.
			m_toolTip.SetToolTip(m_repConfigFilePathLbl, m_repConfigFilePathLbl.Text);

			// The preview/print state depends only on the validity flags, so it is updated before
			// the early returns below.
			UpdatePreviewPrintBtn();

			if (!Manager.Instance.IsCurrentReportConfigValid)
			{
				m_repConfigCmbBox.SelectedIndex = -1;
				return;
			}

			ReportConfiguration repCfg = Manager.Instance.CurrentReportConfiguration;
			if (repCfg == null)
			{
				m_repConfigCmbBox.SelectedIndex = -1;
				return;
			}

			// Reloaded so that a configuration just created or renamed is in the list before it is
			// searched for.
			UpdateAvailableReportConfigs();

			string repConfigName = repCfg.Name;
			int repConfigIndex = -1;

			// Index 0 is the "New" command, so a match there is not treated as a configuration and
			// the selection stays -1.
			if (m_repConfigCmbBox.Items.Contains(repConfigName))
			{
				int index = m_repConfigCmbBox.Items.IndexOf(repConfigName);
				//We cannot select the "New..." item of the ReportConfigurationComboBox,
				//only if it has been already selected.
				if (index > 0 && index < m_repConfigCmbBox.Items.Count)
				{
					repConfigIndex = index;
				}
			}

			m_repConfigCmbBox.SelectedIndex = repConfigIndex;

			if (repConfigIndex != -1)
			{
				m_repConfigEditBtn.Enabled = true;
				m_repConfigFilePathLbl.Text = repCfg.FullFilePath;
				// Output and target types are shown as the strings their TypeDescriptor converters
				// produce for those values.
				string typeValue = TypeDescriptor.GetConverter(repCfg.OutputType).ConvertToString(repCfg.OutputType);
				m_repConfigOutputTypeLbl.Text = typeValue;
				typeValue = TypeDescriptor.GetConverter(repCfg.TargetType).ConvertToString(repCfg.TargetType);
				m_repConfigTargetLbl.Text = typeValue;
				m_toolTip.SetToolTip(m_repConfigFilePathLbl, m_repConfigFilePathLbl.Text);
			}
		}

		private void UpdatePreviewPrintBtn()
		{
			// Both buttons get one value: enabled only when the project and the report
			// configuration are both valid in the Manager.
			m_printBtn.Enabled = m_previewBtn.Enabled = Manager.Instance.IsCurrentProjectValid && Manager.Instance.IsCurrentReportConfigValid;
		}

		/// <summary>
		/// Depth-first search starting at the tree roots when parentNode is null. A node tagged
		/// with a drawing is compared with Equals. Any other node, such as a category root tagged
		/// with a string or a folder, is searched recursively. Returns the first match, or null.
		/// </summary>
		private TreeNode FindDwgTreeNode(TreeNode parentNode, DrawingFileProjectItem dwg)
		{
			TreeNodeCollection dwgsCollection = parentNode != null ? parentNode.Nodes : m_dwgsTreeView.Nodes;

			foreach (TreeNode node in dwgsCollection)
			{
				DrawingFileProjectItem nodeDwg = node.Tag as DrawingFileProjectItem;
				if (nodeDwg != null)
				{
					if (nodeDwg.Equals(dwg))
					{
						return node;
					}
				}
				else
				{
					TreeNode foundNode = FindDwgTreeNode(node, dwg);
					if (foundNode != null)
					{
						return foundNode;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Changes the 'check' flag of all subnodes of a TreeNode.
		/// If no TreeNode is specified as a parent node it changes the 'check' flag of all 
		/// nodes in the m_dwgsTreeView control.
		/// </summary>
		/// <param name="parentNode">The parent node.</param>
		/// <param name="check">The 'check' value to be used for all nodes.</param>
		private void CheckDwgTreeNodes(TreeNode parentNode, bool check)
		{
			// Each assignment raises AfterCheck on the tree, which is why UpdateSelectedDrawings
			// sets m_updatingSelectedDwgs before calling this.
			TreeNodeCollection dwgsCollection = parentNode != null ? parentNode.Nodes : m_dwgsTreeView.Nodes;

			foreach (TreeNode node in dwgsCollection)
			{
				node.Checked = check;
				CheckDwgTreeNodes(node, check);
			}
		}

		/// <summary>
		/// Enables everything regardless of state; Initialize then disables controls again
		/// according to the Manager.
		/// </summary>
		private void EnableAllFunctionality()
		{
			m_projectCmbBox.Enabled = true;
			m_repConfigCmbBox.Enabled = true;
			m_repConfigEditBtn.Enabled = true;
			m_projectDataRadioBtn.Enabled = true;
			m_drawingDataRadioBtn.Enabled = true;
			m_dwgsTreeView.Enabled = true;

			m_previewBtn.Enabled = true;
			m_printBtn.Enabled = true;
		}

		/// <summary>
		/// The order matters. It enables all controls, fills both combos, and lets
		/// UpdateCurrentProject and UpdateCurrentReportConfigFields disable controls by Manager
		/// state. Finally it locks the values the Manager already held at startup.
		/// </summary>
		private void Initialize()
		{
			m_initialized = true;

			EnableAllFunctionality();     //Enables all the controls in the form without any constraint given by the stored data

			//Here we initialize all the GUI so that it shows synchronized with the Manager.
			UpdateMRUProjects();			//Adds the MRU Projects to the combo
			UpdateAvailableReportConfigs();	//Gets the available Report Configurations and adds them to the combo
			// The warning stays hidden until a legacy configuration is chosen in
			// CheckSelectedRepConfigComboBoxItem.
			ShowMigratorWarning(false);		//Removes the migrator warning messages and icon from the GUI

			UpdateCurrentProject();			//Selects the project still used from the previous session and if some stored Project Data is available select it. Updates also the project controls of the GUI

			UpdateCurrentReportConfigFields(); //Shows the available legacy report and updates the report configurations controls of the GUI

			//If we have a current project then disable choosing another project.
			if (Manager.Instance.IsCurrentProjectValid)
			{
				// No other code in this class enables the project combo again, so a project preset
				// at startup stays fixed for the whole session.
				m_projectCmbBox.Enabled = false;
			}

			//If SelectedDrawings == null or Count == 0 the user did not select any drawings
			//in the ReportCreatorDwgStarter dialogue and we use the whole project.
			Collection<DrawingFileProjectItem> selectedDwgs = Manager.Instance.SelectedDrawings;
			if (selectedDwgs != null && selectedDwgs.Count > 0)
			{
				// The preset drawings are checked in the tree before the tree is disabled below.
				UpdateSelectedDrawings();

				//Disable the Project data/Drawing data radio buttons and drawings treeview
				//in case a specific list of dwgs was specified.
				m_dwgsTreeView.Enabled = false;

				//You cannot use project data when selecting drawings.
				m_drawingDataRadioBtn.Enabled = false;
				m_projectDataRadioBtn.Enabled = false;
			}

			//If a current representation data was specified then disable
			//the control to prevent the user changing it.
			if (Manager.Instance.IsCurrentReportConfigValid)
			{
				m_repConfigCmbBox.Enabled = false;
			}
		}

		/// <summary>
		/// Builds two fixed category roots. Their string tags are the same keys passed to
		/// GetDrawings, and OnManager_CurrentLanguageChanged uses them to find the roots again.
		/// With a project it adds nodes without clearing, so UpdateCurrentProject clears the tree
		/// before calling it.
		/// </summary>
		private void UpdateDrawings()
		{
			PlantProject project = Manager.Instance.Project;
			if (project == null)
			{
				m_dwgsTreeView.Nodes.Clear();
				return;
			}

			//P&ID
			DrawingsProjectItem pidCollection = project.GetDrawings("PnId");
			// The root node is added even if GetDrawings returns null; AddDrawings then adds no
			// children.
			TreeNode node = new TreeNode(Resources.ReportCreator.PIDDrawings);
			node.Tag = "PnId";
			node.ImageKey = node.SelectedImageKey = FolderImageKey;
			m_dwgsTreeView.Nodes.Add(node);
			AddDrawings(node, pidCollection);

			//Plant3d
			DrawingsProjectItem plant3dCollection = project.GetDrawings("Piping");
			node = new TreeNode(Resources.ReportCreator.Plant3dDrawings);
			node.Tag = "Piping";
			node.ImageKey = node.SelectedImageKey = FolderImageKey;
			m_dwgsTreeView.Nodes.Add(node);
			AddDrawings(node, plant3dCollection);

            // Expanded so every drawing is visible and can be checked without opening folders.
            m_dwgsTreeView.ExpandAll();
			m_dwgsTreeView.ShowRootLines = true;

		}

		/// <summary>
		/// Updates the GUI depending on the current project properties in the Manager
		/// </summary>
		private void UpdateCurrentProject()
		{
			//Start rebuilding the drawings list
			m_dwgsTreeView.Nodes.Clear();

			// Setting Checked raises OnProjectDataRadioBtn_CheckedChanged when the value changes,
			// and that handler writes the same value back to Manager.UseProjectData.
			m_projectDataRadioBtn.Checked = Manager.Instance.UseProjectData;
			m_drawingDataRadioBtn.Checked = !Manager.Instance.UseProjectData;

			// Cleared first so the labels stay blank when there is no valid project.
			m_projectNameLbl.Text = String.Empty;
			m_projectVersionLbl.Text = String.Empty;
			m_projectDescriptionLbl.Text = String.Empty;

			//if we have a current project then select it, if not then select none else
			if (Manager.Instance.IsCurrentProjectValid)
			{
				//enable project/drawing data radio buttons
				m_drawingDataRadioBtn.Enabled = true;
				m_projectDataRadioBtn.Enabled = true;

				//enable the report configuration combo and the edit button
				m_repConfigCmbBox.Enabled = true;
				// Edit is only useful when a valid configuration is current.
				m_repConfigEditBtn.Enabled = Manager.Instance.IsCurrentReportConfigValid;

				//enable/disable drawings treeview according to the current data mode is project/drawings data
				m_dwgsTreeView.CheckBoxes = !Manager.Instance.UseProjectData;

				m_projectNameLbl.Text = Manager.Instance.CurrentProjectName;
				m_projectVersionLbl.Text = Manager.Instance.CurrentProjectVersion;
				m_projectDescriptionLbl.Text = Manager.Instance.CurrentProjectDescription;

				//update the project drawings in the treeview
				UpdateDrawings();

				//update and select the project in the combobox
				string projectFile = Manager.Instance.CurrentProjectFilePath;
				// Set when the path is already present in the combo.
				bool newStoredFile = false;
				foreach (object item in m_projectCmbBox.Items)
				{
					if (item as string == projectFile)
					{
						m_projectCmbBox.SelectedItem = item;
						newStoredFile = true;
					}
				}
				if (!newStoredFile)
				{
					int index = m_projectCmbBox.Items.Add(projectFile);
					m_projectCmbBox.SelectedIndex = index;
				}
			}
			else
			{
				// Without a project, the selection is cleared and every control that needs a
				// project is disabled.
				m_projectCmbBox.SelectedIndex = -1;

				m_drawingDataRadioBtn.Enabled = false;
				m_projectDataRadioBtn.Enabled = false;

				m_dwgsTreeView.CheckBoxes = false;

				m_repConfigCmbBox.Enabled = false;
				m_repConfigEditBtn.Enabled = false;
			}

			// Placed after both branches because both validity flags may have changed.
			UpdatePreviewPrintBtn();
		}

		/// <summary>
		/// Checks the P&ID and Plant drawings that are currently selected in the Manager
		/// according to the project/drawings data mode. This method works only in the Project Drawings mode.
		/// </summary>
		private void UpdateSelectedDrawings()
		{
			//Flag used to prevent updating the ReportCreator.Manager when checking the m_dwgsTreeView nodes
			m_updatingSelectedDwgs = true;

			// Everything is unchecked first, so drawings removed from the Manager's selection lose
			// their checks.
			CheckDwgTreeNodes(null, false);		//Cleans the TreeView before syncronizing with the Manager returned SelectedDrawings

			//loop through all selected drawings and update the treeview
			foreach (DrawingFileProjectItem nextDwg in Manager.Instance.SelectedDrawings)
			{
				// Selected drawings that have no node in the tree are skipped.
				TreeNode node = FindDwgTreeNode(null, nextDwg);
				if (node != null)
				{
					node.Checked = true;
					// Propagates upward, so a folder becomes checked once all its children are
					// checked.
					UpdateParentNodeCheckState(node);
				}
			}

			m_updatingSelectedDwgs = false;
		}

        private void ShowSettings()
        {
            // Shown modally; its result is not used here.
            new SettingsForm().ShowDialog();
        }

        /// <summary>
        /// Updates the check mark of all the parent nodes of a node.
        /// </summary>
        /// <param name="node">The node for which the parent nodes are updated.</param>
        private static void UpdateParentNodeCheckState(TreeNode node)
		{
			// A parent is set only when all its children agree. For example, a folder holds
			// drawings A and B, both unchecked. Checking A leaves the folder unchanged because B
			// differs. Checking B then makes the children agree, so the folder is checked and the
			// check moves on to the grandparent. While children are mixed, the parent keeps its
			// old state.
			if (node.Parent != null)
			{
				bool bcheck = true;

				//Checks all the nodes having the same parent
				foreach (TreeNode sibbling in node.Parent.Nodes)
				{
					// If any of them does not have the same state then abort the searching
					if (sibbling.Checked != node.Checked)
					{
						bcheck = false;
						break;
					}
				}

				// If all nodes with same parent had the same check mark then
				if (bcheck)
				{
					// update the parent
					node.Parent.Checked = node.Checked;
					// and keep searching for the nodes up the tree
					UpdateParentNodeCheckState(node.Parent);
				}
			}
		}

		/// <summary>
		/// Recursively adds the nodes corresponding to the folders and drawings in a treenode in
		/// the Drawings TreeView control.
		/// </summary>
		/// <param name="node">The TreeNode for which the child nodes are added.</param>
		private static void ExploreDwgTreeNode(TreeNode node)
		{
			// Only folder-tagged nodes are expanded; any other tag returns without adding
			// anything.
			FolderProjectItem folder = node.Tag as FolderProjectItem;

			if (folder == null)
			{
				return;
			}

			//Loops through every folder/drawing in this folder/drawing and adds the subnodes
			foreach (ProjectItem item in folder.ChildItems)
			{
				DrawingFileProjectItem dwg = item as DrawingFileProjectItem;
				if (dwg != null)
				{
					// The node text is the project's display name for the drawing, and the drawing
					// object itself is kept in Tag for lookups.
					TreeNode newNode = new TreeNode(Manager.Instance.Project.GetDrawingDisplayName(dwg));
					newNode.Tag = dwg;
					newNode.ImageKey = newNode.SelectedImageKey = DrawingImageKey;
					node.Nodes.Add(newNode);
				}
				else
				{
					FolderProjectItem subFolder = item as FolderProjectItem;
					if (subFolder != null)
					{
						TreeNode newNode = new TreeNode(subFolder.Name);
						newNode.Tag = subFolder;
						newNode.ImageKey = newNode.SelectedImageKey = FolderImageKey;
						node.Nodes.Add(newNode);
						// Recursion builds the folder's whole subtree right away.
						ExploreDwgTreeNode(newNode);
					}
				}
			}
		}

		/// <summary>
		/// Same walk as ExploreDwgTreeNode, but it starts from a drawing collection instead of a
		/// folder node; a null collection adds nothing.
		/// </summary>
		private static void AddDrawings(TreeNode parentNode, DrawingsProjectItem dwgs)
		{
			if (dwgs != null)
			{
				//Loops through every folder/drawing in this folder/drawing and adds the subnodes
				foreach (ProjectItem item in dwgs.ChildItems)
				{
					DrawingFileProjectItem dwg = item as DrawingFileProjectItem;
					if (dwg != null)
					{
						TreeNode node = new TreeNode(Manager.Instance.Project.GetDrawingDisplayName(dwg));
						node.Tag = dwg;
						node.ImageKey = node.SelectedImageKey = DrawingImageKey;
						parentNode.Nodes.Add(node);
					}
					else
					{
						FolderProjectItem folder = item as FolderProjectItem;
						if (folder != null)
						{
							TreeNode node = new TreeNode(folder.Name);
							node.Tag = folder;
							node.ImageKey = node.SelectedImageKey = FolderImageKey;
							parentNode.Nodes.Add(node);
							ExploreDwgTreeNode(node);
						}
					}
				}
			}
		}

		/// <summary>
		/// Errors from the Manager are shown to the user instead of thrown to the caller.
		/// </summary>
		private static void Preview()
		{
			try
			{
				Manager.Instance.Preview();
			}
			catch (ReportCreatorException e)
			{
				MessageHelper.ShowError(e);
			}
		}

		private static void Print()
		{
			try
			{
				// The Manager returns the produced files as one ';'-separated string. For example,
				// "a;b" gives two entries for the results dialog. Null or empty means no file was
				// produced, and no dialog is shown.
				string resultFiles = Manager.Instance.Print();
				if (!String.IsNullOrEmpty(resultFiles))
				{
					string[] filesList = resultFiles.Split(';');
					if (filesList != null && filesList.Length > 0)
					{
						ExportResultsForm exportResultsForm = new ExportResultsForm();
						exportResultsForm.SetFiles(filesList);
						exportResultsForm.ShowDialog();
					}
				}
			}
			catch (ReportCreatorException ex)
			{
				MessageHelper.ShowError(ex);
			}
		}
		#endregion

		#region Manager events
		private void OnManager_SelectedDrawingsChanged(object sender, EventArgs e)
		{
			// Re-checks the tree from the Manager's new selection.
			UpdateSelectedDrawings();
		}

		private void OnManager_ReportFilesLocationChanged(object sender, EventArgs e)
		{
			// The configuration list is reloaded from the new location. If a selection survived,
			// it is evaluated again, including the legacy check. Otherwise the legacy lock and
			// migrator warning are cleared.
			UpdateAvailableReportConfigs();
			if (m_repConfigCmbBox.SelectedItem != null)
			{
				CheckSelectedRepConfigComboBoxItem();
			}
			else
			{
				ControlsStatusOnLegacyConfig(false);
			}
		}
		private void OnManager_CurrentLanguageChanged(object sender, EventArgs e)
		{
			LocalizeForm();

			// Only the two category roots are renamed, found by their string tags; folder and
			// drawing names come from project data.
			foreach (TreeNode node in m_dwgsTreeView.Nodes)
			{
				if (node.Tag as string == "PnId")
				{
					node.Text = Resources.ReportCreator.PIDDrawings;
				}
				else if (node.Tag as string == "Piping")
				{
					node.Text = Resources.ReportCreator.Plant3dDrawings;
				}
			}
		}

		private void OnManager_CurrentProjectChanged(object sender, EventArgs e)
		{
			// Redraws project labels, mode radios, drawing tree and project combo selection.
			UpdateCurrentProject();
		}

		private void OnManager_CurrentReportConfigChanged(object sender, EventArgs e)
		{
			// Refreshes configuration labels, combo selection and preview/print buttons.
			UpdateCurrentReportConfigFields();
		}
		#endregion

		#region Form events
		private void OnPrintButton_Click(object sender, EventArgs e)
		{
			// Error handling is inside Print, so nothing more is needed here.
			Print();
		}

		private void OnPreviewButton_Click(object sender, EventArgs e)
		{
			try
			{
				// The finally block restores the cursor even if Preview throws an exception it
				// does not catch.
				Cursor.Current = Cursors.WaitCursor;
				Preview();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void OnMainForm_Load(object sender, EventArgs e)
		{
			// Restores this window's stored settings before it is first displayed.
			UserSettings.LoadFormSettings(MainFormRegAlias, this);
		}

		private void OnMainForm_Shown(object sender, EventArgs e)
		{
			// The settings dialog runs before Initialize, so the form is synchronized with the
			// Manager state as it is after the dialog closes.
			if (Manager.Instance.MustShowSettings())
			{
				ShowSettings();
			}

			Initialize();

			// Runs a preview right away when the Manager requests it for startup.
			if (m_initialized && Manager.Instance.PreviewOnStartup)
			{
				Preview();
			}
		}

		private void OnMainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Saves the window settings, then the recent project list. Index 0 ("Open") is skipped
			// and at most items 1 to 12 are kept. For example, "Open" plus 15 paths saves the
			// first 12 paths; empty or non-string items are skipped.
			UserSettings.SaveFormSettings(MainFormRegAlias, this);

			StringCollection mruProjects = new StringCollection();
			for (int i = 1; i < m_projectCmbBox.Items.Count && i < 13; ++i) // 12 MRU
			{
				string mruProject = m_projectCmbBox.Items[i] as string;
				if (!String.IsNullOrEmpty(mruProject))
				{
					mruProjects.Add(mruProject);
				}
			}
			UserSettings.SaveMostRecentlyUsedProjects(mruProjects);
		}

		private void OnProjectDataRadioBtn_CheckedChanged(object sender, EventArgs e)
		{
			// Only this radio has a handler; the two radios share a container, so choosing either
			// one changes this one's Checked value.
			Manager.Instance.UseProjectData = m_projectDataRadioBtn.Checked;
			m_dwgsTreeView.CheckBoxes = !m_projectDataRadioBtn.Checked;
			m_dwgsTreeView.ExpandAll();
		}

		private void OnRepConfigComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Raised only by a user choice, not when code sets the selection.
			CheckSelectedRepConfigComboBoxItem();
		}

		/// <summary>
		/// Index 0 opens the configuration dialog in new mode and uses the name of the last edited
		/// configuration when the user confirms; on cancel an empty name is passed on. Any other
		/// index uses the selected name. Legacy configurations are only shown and locked; others
		/// become current in the Manager.
		/// </summary>
		private void CheckSelectedRepConfigComboBoxItem()
		{
			string repCfg = String.Empty;
			if (m_repConfigCmbBox.SelectedIndex == 0)
			{
				ReportConfigurationForm repConfigForm = new ReportConfigurationForm();
				repConfigForm.SelectNewOnStartup = true;

				if (repConfigForm.ShowDialog() == DialogResult.OK)
				{
					repCfg = repConfigForm.LastEditedReportConfigurationName();
				}
			}
			else
			{
				repCfg = m_repConfigCmbBox.SelectedItem as string;
			}

			try
			{
				if (Manager.Instance.IsLegacyReportConfig(repCfg))
				{
					ControlsStatusOnLegacyConfig(true);
					DisplayLegacyConfigPath(repCfg);
				}
				else
				{
					ControlsStatusOnLegacyConfig(false);
					Manager.Instance.SetCurrentReportConfig(repCfg);
				}
			}
			catch (ReportCreatorException ex)
			{
				MessageHelper.ShowError(ex);
			}
		}


		/// <summary>
		/// One switch for legacy mode. True marks the configuration invalid in the Manager,
		/// disables Edit, the data mode radios and the tree, updates preview/print and shows the
		/// migrator warning; false reverses each step.
		/// </summary>
		private void ControlsStatusOnLegacyConfig(bool value)
		{
			Manager.Instance.IsCurrentReportConfigValid = !value;
			m_repConfigEditBtn.Enabled = !value;
			m_projectDataRadioBtn.Enabled = !value;
			m_drawingDataRadioBtn.Enabled = !value;
			m_dwgsTreeView.Enabled = !value;
			UpdatePreviewPrintBtn();

			ShowMigratorWarning(value);

			
		}

		private void DisplayLegacyConfigPath(string repConfig)
		{
			// Only the path of a legacy configuration is shown, built from the current report
			// files directory; output and target stay empty because it is not loaded as a
			// configuration.
			m_repConfigFilePathLbl.Text = ReportConfiguration.GetLegacyRepConfigFullPath(Manager.Instance.GetCurrentReportFilesDirectory(), repConfig);
			m_repConfigOutputTypeLbl.Text = String.Empty;
			m_repConfigTargetLbl.Text = String.Empty;
			m_toolTip.SetToolTip(m_repConfigFilePathLbl, m_repConfigFilePathLbl.Text);
		}

		private void OnProjectComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// -1 means nothing is selected, so there is nothing to open.
			if (m_projectCmbBox.SelectedIndex == -1)
			{
				return;
			}

			string projectFile = null;

			// Open... selected
			if (m_projectCmbBox.SelectedIndex == 0)
			{
				OpenFileDialog dialog = new OpenFileDialog();
				dialog.Multiselect = false;
				dialog.Filter = Resources.ReportCreator.OpenFileDialogProjectFilter;
				// The selection is cleared before the dialog. On cancel it stays cleared, and
				// projectFile stays null and is still passed to the Manager below.
				m_projectCmbBox.SelectedIndex = -1;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					projectFile = dialog.FileName;
					int index = m_projectCmbBox.Items.IndexOf(projectFile);
					if (index == -1)
					{
						// A new path is inserted at index 1, the top of the recent list. A path
						// already listed, for example at index 4, is selected where it is and not
						// moved.
						m_projectCmbBox.Items.Insert(1, projectFile);
						index = 1;
					}
					// The drop-down is closed before the items and selection change under it.
					m_projectCmbBox.DroppedDown = false;
					m_projectCmbBox.SelectedIndex = index;
				}
			}
			// A MRU project was selected...
			else
			{
				projectFile = m_projectCmbBox.SelectedItem as string;
				// move it to the top of the list
				m_projectCmbBox.DroppedDown = false;
				// Moves the chosen path to the top. For example, a path at index 3 is removed and
				// inserted at 1, and the items that were at 1 and 2 shift to 2 and 3.
				m_projectCmbBox.Items.RemoveAt(m_projectCmbBox.SelectedIndex);
				m_projectCmbBox.Items.Insert(1, projectFile);
				m_projectCmbBox.SelectedIndex = 1;
			}

			Refresh(); // so new MRU list displays even if further processing takes time
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// A missing file shows only its message; any other exception is shown through the
				// general error display.
				Manager.Instance.SetCurrentProject(projectFile);
			}
			catch (System.IO.FileNotFoundException ex)
			{
				MessageHelper.ShowError(ex.Message);
			}
			catch (Exception ex)
			{
				MessageHelper.ShowError(ex);
			}
			// Reached after both success and handled failure, so the wait cursor is always reset
			// here.
			Cursor.Current = Cursors.Default;
		}

		private void OnRepConfigComboBox_DropDown(object sender, EventArgs e)
		{
			// Reloaded on every drop-down, so configurations added since the last refresh appear.
			UpdateAvailableReportConfigs();
		}

		/// <summary>
		/// Opens the dialog on the selected configuration. The list is reloaded on every outcome;
		/// only OK makes the last edited configuration current in the Manager.
		/// </summary>
		private void OnRepConfigEditButton_Click(object sender, EventArgs e)
		{
			ReportConfigurationForm repConfigForm = new ReportConfigurationForm();
			repConfigForm.SetCurrentReportConfig(m_repConfigCmbBox.SelectedItem as string);

			if (repConfigForm.ShowDialog() == DialogResult.OK)
			{
				UpdateAvailableReportConfigs();
				try
				{
					Manager.Instance.SetCurrentReportConfig(repConfigForm.LastEditedReportConfigurationName());
				}
				catch (ReportCreatorException ex)
				{
					MessageHelper.ShowError(ex);
				}
			}
			else
			{
				UpdateAvailableReportConfigs();
			}
		}

		/// <summary>
		/// Collects all drawings for a node and appends them to a given collection.
		/// </summary>
		/// <param name="parentNode">The node for which all drawings are collected.</param>
		/// <param name="collectedDrawings">The collection where all drawings are added to.</param>
		private void CollectDrawings(TreeNode parentNode, ICollection<DrawingFileProjectItem> collectedDrawings)
		{
			// Gathers every drawing-tagged node below parentNode, recursing through other nodes,
			// whatever their check state.
			TreeNodeCollection nodes = parentNode != null ? parentNode.Nodes : m_dwgsTreeView.Nodes;

			foreach (TreeNode node in nodes)
			{
				DrawingFileProjectItem dwg = node.Tag as DrawingFileProjectItem;
				if (dwg != null)
				{
					collectedDrawings.Add(dwg);
				}
				else
				{
					CollectDrawings(node, collectedDrawings);
				}
			}
		}

		private void OnDwgsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Checks set by UpdateSelectedDrawings come from the Manager and must not be sent back
			// to it.
			if (m_updatingSelectedDwgs)
			{
				return;
			}


			DrawingFileProjectItem dwg = e.Node.Tag as DrawingFileProjectItem;
			if (dwg != null)
			{
				Manager.Instance.SelectDrawing(dwg, e.Node.Checked);
			}
			else
			{
				// A folder or category root selects or deselects every drawing below it in one
				// Manager call; the checkboxes of the child nodes are not changed here.
				List<DrawingFileProjectItem> drawings = new List<DrawingFileProjectItem>();
				CollectDrawings(e.Node, drawings);

				// An empty folder sends nothing to the Manager.
				if (drawings.Count > 0)
				{
					Manager.Instance.SelectDrawings(drawings, e.Node.Checked);
				}
			}
		}

		private void OnCloseBtn_Click(object sender, EventArgs e)
		{
			Close();
		}

        private void OnSettingsBtn_Click(object sender, EventArgs e)
        {
            ShowSettings();
        }

		private void OnHelpBtn_Click(object sender, EventArgs e)
		{
			try
			{
				// Errors from the help call are shown to the user instead of thrown.
				Manager.ShowHelp();
			}
			catch (Exception ex)
			{
				MessageHelper.ShowError(ex);
			}
		}

        private void OnMainForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            try
            {
                // Handles F1 on the form the same way as the Help button.
                Manager.ShowHelp();
            }
            catch (Exception ex)
            {
                MessageHelper.ShowError(ex);
            }
        }
		#endregion
        private void m_warningIcon_Click(object sender, EventArgs e)
        {
            // The warning icon and its description label both start the migrator.
            TriggerRCFMigrator();
        }

        private void Migrator_Description_Click(object sender, EventArgs e)
        {
            TriggerRCFMigrator();

        }

        /// <summary>
        /// Runs the migrator on the selected configuration name and uses its result to unlock or
        /// keep the legacy lock. It then evaluates the selection again, which repeats the legacy
        /// check and, if the configuration is no longer legacy, makes it current.
        /// </summary>
        private void TriggerRCFMigrator()
        {
            // Trigger the RCF Base configuration Migrator
            bool migrationStatus = MigratorTaskDialog.ShowRCFMigratorDialog(m_repConfigCmbBox.SelectedItem as string, this);

            ControlsStatusOnLegacyConfig(!migrationStatus);    // Update the GUI if the report configuration has been converted or not
            CheckSelectedRepConfigComboBoxItem();               // Reload the list of available report configuration in case has been added new ones
        }

        private void ShowMigratorWarning(bool value)
        {
            // The icon and its description are always shown or hidden together.
            m_warningIcon.Visible = value;
            Migrator_Description.Visible = value;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the components container also disposes the tooltip created in it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_bottomDelimiter = new System.Windows.Forms.Label();
            this.m_repConfigComboTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_settingsBtn = new System.Windows.Forms.Button();
            this.m_repConfigCmbBox = new AutoSizeComboBox();
            this.m_repConfigEditBtn = new System.Windows.Forms.Button();
            this.m_drawingDataRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_projectDataRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_projectCmbBox = new AutoSizeComboBox();
            this.m_projectNameAttributeLbl = new System.Windows.Forms.Label();
            this.m_projectVersionAttributeLbl = new System.Windows.Forms.Label();
            this.m_projectDescriptionAttributeLbl = new System.Windows.Forms.Label();
            this.m_projectNameLbl = new System.Windows.Forms.Label();
            this.m_projectVersionLbl = new System.Windows.Forms.Label();
            this.m_projectDescriptionLbl = new System.Windows.Forms.Label();
            this.m_repConfigFilePathAttributeLbl = new System.Windows.Forms.Label();
            this.m_repConfigFilePathLbl = new System.Windows.Forms.Label();
            this.m_repConfigOutputTypeAttributeLbl = new System.Windows.Forms.Label();
            this.m_repConfigOutputTypeLbl = new System.Windows.Forms.Label();
            this.m_repConfigTargetAttributeLbl = new System.Windows.Forms.Label();
            this.m_repConfigTargetLbl = new System.Windows.Forms.Label();
            this.m_dwgsTreeView = new System.Windows.Forms.TreeView();
            this.m_projectLbl = new System.Windows.Forms.Label();
            this.m_repConfigLbl = new System.Windows.Forms.Label();
            this.m_repDataLbl = new System.Windows.Forms.Label();
            this.m_bottomButtonsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_closeBtn = new System.Windows.Forms.Button();
            this.m_helpBtn = new System.Windows.Forms.Button();
            this.m_previewBtn = new System.Windows.Forms.Button();
            this.m_printBtn = new System.Windows.Forms.Button();
            this.m_warningIcon = new System.Windows.Forms.PictureBox();
            this.Migrator_Description = new System.Windows.Forms.Label();
            this.m_mainTableLayoutPanel.SuspendLayout();
            this.m_repConfigComboTableLayoutPanel.SuspendLayout();
            this.m_bottomButtonsTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_warningIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // m_mainTableLayoutPanel
            // 
            resources.ApplyResources(this.m_mainTableLayoutPanel, "m_mainTableLayoutPanel");
            this.m_mainTableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_mainTableLayoutPanel.Controls.Add(this.m_bottomDelimiter, 0, 19);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repConfigComboTableLayoutPanel, 2, 7);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_drawingDataRadioBtn, 3, 16);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_projectDataRadioBtn, 2, 16);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_projectCmbBox, 2, 1);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_projectNameAttributeLbl, 2, 2);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_projectVersionAttributeLbl, 2, 3);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_projectDescriptionAttributeLbl, 2, 4);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_projectNameLbl, 3, 2);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_projectVersionLbl, 3, 3);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_projectDescriptionLbl, 3, 4);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repConfigFilePathAttributeLbl, 2, 9);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repConfigFilePathLbl, 3, 9);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repConfigOutputTypeAttributeLbl, 2, 12);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repConfigOutputTypeLbl, 3, 12);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repConfigTargetAttributeLbl, 2, 13);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repConfigTargetLbl, 3, 13);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_dwgsTreeView, 2, 17);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_projectLbl, 1, 0);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repConfigLbl, 1, 6);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repDataLbl, 1, 15);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_bottomButtonsTableLayoutPanel, 1, 21);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_warningIcon, 1, 7);
            this.m_mainTableLayoutPanel.Controls.Add(this.Migrator_Description, 2, 8);
            this.m_mainTableLayoutPanel.Name = "m_mainTableLayoutPanel";
            // 
            // m_bottomDelimiter
            // 
            this.m_bottomDelimiter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_bottomDelimiter, 5);
            resources.ApplyResources(this.m_bottomDelimiter, "m_bottomDelimiter");
            this.m_bottomDelimiter.Name = "m_bottomDelimiter";
            // 
            // m_repConfigComboTableLayoutPanel
            // 
            resources.ApplyResources(this.m_repConfigComboTableLayoutPanel, "m_repConfigComboTableLayoutPanel");
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_repConfigComboTableLayoutPanel, 2);
            this.m_repConfigComboTableLayoutPanel.Controls.Add(this.m_settingsBtn, 2, 0);
            this.m_repConfigComboTableLayoutPanel.Controls.Add(this.m_repConfigCmbBox, 0, 0);
            this.m_repConfigComboTableLayoutPanel.Controls.Add(this.m_repConfigEditBtn, 1, 0);
            this.m_repConfigComboTableLayoutPanel.Name = "m_repConfigComboTableLayoutPanel";
            // 
            // m_settingsBtn
            // 
            resources.ApplyResources(this.m_settingsBtn, "m_settingsBtn");
            this.m_settingsBtn.Name = "m_settingsBtn";
            this.m_settingsBtn.UseVisualStyleBackColor = true;
            this.m_settingsBtn.Click += new System.EventHandler(this.OnSettingsBtn_Click);
            // 
            // m_repConfigCmbBox
            // 
            this.m_repConfigCmbBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_repConfigCmbBox.FormattingEnabled = true;
            resources.ApplyResources(this.m_repConfigCmbBox, "m_repConfigCmbBox");
            this.m_repConfigCmbBox.Name = "m_repConfigCmbBox";
            this.m_repConfigCmbBox.DropDown += new System.EventHandler(this.OnRepConfigComboBox_DropDown);
            this.m_repConfigCmbBox.SelectionChangeCommitted += new System.EventHandler(this.OnRepConfigComboBox_SelectionChangeCommitted);
            // 
            // m_repConfigEditBtn
            // 
            resources.ApplyResources(this.m_repConfigEditBtn, "m_repConfigEditBtn");
            this.m_repConfigEditBtn.Name = "m_repConfigEditBtn";
            this.m_repConfigEditBtn.UseVisualStyleBackColor = true;
            this.m_repConfigEditBtn.Click += new System.EventHandler(this.OnRepConfigEditButton_Click);
            // 
            // m_drawingDataRadioBtn
            // 
            resources.ApplyResources(this.m_drawingDataRadioBtn, "m_drawingDataRadioBtn");
            this.m_drawingDataRadioBtn.Name = "m_drawingDataRadioBtn";
            this.m_drawingDataRadioBtn.TabStop = true;
            this.m_drawingDataRadioBtn.UseVisualStyleBackColor = true;
            // 
            // m_projectDataRadioBtn
            // 
            resources.ApplyResources(this.m_projectDataRadioBtn, "m_projectDataRadioBtn");
            this.m_projectDataRadioBtn.Name = "m_projectDataRadioBtn";
            this.m_projectDataRadioBtn.TabStop = true;
            this.m_projectDataRadioBtn.UseVisualStyleBackColor = true;
            this.m_projectDataRadioBtn.CheckedChanged += new System.EventHandler(this.OnProjectDataRadioBtn_CheckedChanged);
            // 
            // m_projectCmbBox
            // 
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_projectCmbBox, 2);
            this.m_projectCmbBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_projectCmbBox.FormattingEnabled = true;
            resources.ApplyResources(this.m_projectCmbBox, "m_projectCmbBox");
            this.m_projectCmbBox.Name = "m_projectCmbBox";
            this.m_projectCmbBox.SelectionChangeCommitted += new System.EventHandler(this.OnProjectComboBox_SelectionChangeCommitted);
            // 
            // m_projectNameAttributeLbl
            // 
            resources.ApplyResources(this.m_projectNameAttributeLbl, "m_projectNameAttributeLbl");
            this.m_projectNameAttributeLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_projectNameAttributeLbl.Name = "m_projectNameAttributeLbl";
            // 
            // m_projectVersionAttributeLbl
            // 
            resources.ApplyResources(this.m_projectVersionAttributeLbl, "m_projectVersionAttributeLbl");
            this.m_projectVersionAttributeLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_projectVersionAttributeLbl.Name = "m_projectVersionAttributeLbl";
            // 
            // m_projectDescriptionAttributeLbl
            // 
            resources.ApplyResources(this.m_projectDescriptionAttributeLbl, "m_projectDescriptionAttributeLbl");
            this.m_projectDescriptionAttributeLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_projectDescriptionAttributeLbl.Name = "m_projectDescriptionAttributeLbl";
            // 
            // m_projectNameLbl
            // 
            resources.ApplyResources(this.m_projectNameLbl, "m_projectNameLbl");
            this.m_projectNameLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_projectNameLbl.Name = "m_projectNameLbl";
            // 
            // m_projectVersionLbl
            // 
            resources.ApplyResources(this.m_projectVersionLbl, "m_projectVersionLbl");
            this.m_projectVersionLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_projectVersionLbl.Name = "m_projectVersionLbl";
            // 
            // m_projectDescriptionLbl
            // 
            resources.ApplyResources(this.m_projectDescriptionLbl, "m_projectDescriptionLbl");
            this.m_projectDescriptionLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_projectDescriptionLbl.Name = "m_projectDescriptionLbl";
            // 
            // m_repConfigFilePathAttributeLbl
            // 
            resources.ApplyResources(this.m_repConfigFilePathAttributeLbl, "m_repConfigFilePathAttributeLbl");
            this.m_repConfigFilePathAttributeLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_repConfigFilePathAttributeLbl.Name = "m_repConfigFilePathAttributeLbl";
            // 
            // m_repConfigFilePathLbl
            // 
            resources.ApplyResources(this.m_repConfigFilePathLbl, "m_repConfigFilePathLbl");
            this.m_repConfigFilePathLbl.AutoEllipsis = true;
            this.m_repConfigFilePathLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_repConfigFilePathLbl.Name = "m_repConfigFilePathLbl";
            // 
            // m_repConfigOutputTypeAttributeLbl
            // 
            resources.ApplyResources(this.m_repConfigOutputTypeAttributeLbl, "m_repConfigOutputTypeAttributeLbl");
            this.m_repConfigOutputTypeAttributeLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_repConfigOutputTypeAttributeLbl.Name = "m_repConfigOutputTypeAttributeLbl";
            // 
            // m_repConfigOutputTypeLbl
            // 
            resources.ApplyResources(this.m_repConfigOutputTypeLbl, "m_repConfigOutputTypeLbl");
            this.m_repConfigOutputTypeLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_repConfigOutputTypeLbl.Name = "m_repConfigOutputTypeLbl";
            // 
            // m_repConfigTargetAttributeLbl
            // 
            resources.ApplyResources(this.m_repConfigTargetAttributeLbl, "m_repConfigTargetAttributeLbl");
            this.m_repConfigTargetAttributeLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_repConfigTargetAttributeLbl.Name = "m_repConfigTargetAttributeLbl";
            // 
            // m_repConfigTargetLbl
            // 
            resources.ApplyResources(this.m_repConfigTargetLbl, "m_repConfigTargetLbl");
            this.m_repConfigTargetLbl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_repConfigTargetLbl.Name = "m_repConfigTargetLbl";
            // 
            // m_dwgsTreeView
            // 
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_dwgsTreeView, 2);
            resources.ApplyResources(this.m_dwgsTreeView, "m_dwgsTreeView");
            this.m_dwgsTreeView.HideSelection = false;
            this.m_dwgsTreeView.ItemHeight = 18;
            this.m_dwgsTreeView.LineColor = System.Drawing.Color.Gold;
            this.m_dwgsTreeView.Name = "m_dwgsTreeView";
            this.m_dwgsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.OnDwgsTreeView_AfterCheck);
            // 
            // m_projectLbl
            // 
            resources.ApplyResources(this.m_projectLbl, "m_projectLbl");
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_projectLbl, 3);
            this.m_projectLbl.Name = "m_projectLbl";
            // 
            // m_repConfigLbl
            // 
            resources.ApplyResources(this.m_repConfigLbl, "m_repConfigLbl");
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_repConfigLbl, 3);
            this.m_repConfigLbl.Name = "m_repConfigLbl";
            // 
            // m_repDataLbl
            // 
            resources.ApplyResources(this.m_repDataLbl, "m_repDataLbl");
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_repDataLbl, 3);
            this.m_repDataLbl.Name = "m_repDataLbl";
            // 
            // m_bottomButtonsTableLayoutPanel
            // 
            resources.ApplyResources(this.m_bottomButtonsTableLayoutPanel, "m_bottomButtonsTableLayoutPanel");
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_bottomButtonsTableLayoutPanel, 3);
            this.m_bottomButtonsTableLayoutPanel.Controls.Add(this.m_closeBtn, 4, 0);
            this.m_bottomButtonsTableLayoutPanel.Controls.Add(this.m_helpBtn, 0, 0);
            this.m_bottomButtonsTableLayoutPanel.Controls.Add(this.m_previewBtn, 2, 0);
            this.m_bottomButtonsTableLayoutPanel.Controls.Add(this.m_printBtn, 3, 0);
            this.m_bottomButtonsTableLayoutPanel.Name = "m_bottomButtonsTableLayoutPanel";
            // 
            // m_closeBtn
            // 
            resources.ApplyResources(this.m_closeBtn, "m_closeBtn");
            this.m_closeBtn.Name = "m_closeBtn";
            this.m_closeBtn.UseVisualStyleBackColor = true;
            this.m_closeBtn.Click += new System.EventHandler(this.OnCloseBtn_Click);
            // 
            // m_helpBtn
            // 
            resources.ApplyResources(this.m_helpBtn, "m_helpBtn");
            this.m_helpBtn.Name = "m_helpBtn";
            this.m_helpBtn.UseVisualStyleBackColor = true;
            this.m_helpBtn.Click += new System.EventHandler(this.OnHelpBtn_Click);
            // 
            // m_previewBtn
            // 
            resources.ApplyResources(this.m_previewBtn, "m_previewBtn");
            this.m_previewBtn.Name = "m_previewBtn";
            this.m_previewBtn.UseVisualStyleBackColor = true;
            this.m_previewBtn.Click += new System.EventHandler(this.OnPreviewButton_Click);
            // 
            // m_printBtn
            // 
            resources.ApplyResources(this.m_printBtn, "m_printBtn");
            this.m_printBtn.Name = "m_printBtn";
            this.m_printBtn.UseVisualStyleBackColor = true;
            this.m_printBtn.Click += new System.EventHandler(this.OnPrintButton_Click);
            // 
            // m_warningIcon
            // 
            resources.ApplyResources(this.m_warningIcon, "m_warningIcon");
            this.m_warningIcon.Name = "m_warningIcon";
            this.m_warningIcon.TabStop = false;
            this.m_warningIcon.Click += new System.EventHandler(this.m_warningIcon_Click);
            // 
            // Migrator_Description
            // 
            resources.ApplyResources(this.Migrator_Description, "Migrator_Description");
            this.m_mainTableLayoutPanel.SetColumnSpan(this.Migrator_Description, 2);
            this.Migrator_Description.ForeColor = System.Drawing.SystemColors.Highlight;
            this.Migrator_Description.Name = "Migrator_Description";
            this.Migrator_Description.Click += new System.EventHandler(this.Migrator_Description_Click);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_mainTableLayoutPanel);
            this.DoubleBuffered = true;
            this.Name = MainFormRegAlias;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnMainForm_FormClosing);
            this.Load += new System.EventHandler(this.OnMainForm_Load);
            this.Shown += new System.EventHandler(this.OnMainForm_Shown);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnMainForm_HelpRequested);
            this.m_mainTableLayoutPanel.ResumeLayout(false);
            this.m_mainTableLayoutPanel.PerformLayout();
            this.m_repConfigComboTableLayoutPanel.ResumeLayout(false);
            this.m_bottomButtonsTableLayoutPanel.ResumeLayout(false);
            this.m_bottomButtonsTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_warningIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

	}
}
