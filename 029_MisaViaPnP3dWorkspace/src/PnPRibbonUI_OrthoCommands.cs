/*
 * Ribbon commands for the ortho drawing workflow, collected in OrthoCommands so controls can bind
 * to them. OrthoCommand is the shared base: CanExecute is always true, Execute does nothing, and
 * one static UISettings is used by every subclass. OrthoViewCreateCommand tracks the ORTHOEDITOR
 * system variable. When the variable turns on, it hooks document, editor and idle events once and
 * sets the button text to create or edit. When it turns off, it unhooks some of those, writes the
 * ribbon's rotation and offset into the view and closes the ortho drawing. While the editor is on,
 * the hooks block closing the ortho drawing and drop the cube box from selections made by some
 * commands. They also flag when another drawing becomes current; the Idle handler then either
 * warns and returns to the temporary drawing or ends editing. The load and save commands open
 * modal dialogs, and a loaded configuration is pushed into settings, the cube, the ribbon text
 * boxes and the viewport.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;

using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.AutoCAD.ApplicationServices;
using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System.Runtime.InteropServices;
using MisaVia.PnP3dWorkspace.Properties;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;

using Autodesk.ProcessPower.PnPSettings;
using Autodesk.ProcessPower.P3dUI.Commands;
using Autodesk.ProcessPower.PnP3dOrthoUtil;
using Autodesk.ProcessPower.P3dUI;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// Each command is created once in the constructor and exposed through a read-only property, so
    /// every binding shares the same instance.
    /// </summary>
    public class OrthoCommands
    {
        private OrthoViewCreateCommand mViewCreateCommand;
        public OrthoViewCreateCommand ViewCreateCommand
        {
            get { return mViewCreateCommand; }
        }
        private LoadViewConfigCommand mLoadViewConfigCommand;
        public LoadViewConfigCommand LoadViewConfigCommand
        {
            get { return mLoadViewConfigCommand; }
        }
        private SaveViewConfigCommand mSaveViewConfigCommand;
        public SaveViewConfigCommand SaveViewConfigCommand
        {
            get { return mSaveViewConfigCommand; }
        }
        private CancelOrthoCreationCommand mCancelCreationCommand;
        public CancelOrthoCreationCommand CancelCreationCommand
        {
            get { return mCancelCreationCommand; }
        }
        private ChooseModelCommand mChooseModelCommand;
        public ChooseModelCommand ChooseModelCommand
        {
            get { return mChooseModelCommand; }
        }
        public OrthoCommands()
        {
            mViewCreateCommand = new OrthoViewCreateCommand();
            mLoadViewConfigCommand = new LoadViewConfigCommand();
            mSaveViewConfigCommand = new SaveViewConfigCommand();
            mCancelCreationCommand = new CancelOrthoCreationCommand();
            mChooseModelCommand = new ChooseModelCommand();
        }
    }

    public class OrthoCommand : ICommand
    {
        /// <summary>
        /// Static, so all OrthoCommand subclasses share one UISettings instance, separate from the
        /// one each ribbon split button creates.
        /// </summary>
        protected static Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Only notifies listeners; CanExecute below always answers true, so a re-query never
        /// disables a bound control.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }

        /// <summary>
        /// True for any parameter and in any editor state; each Execute checks its own
        /// preconditions.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
        }
    }

	public class OrthoViewCreateCommand : OrthoCommand, INotifyPropertyChanged
	{
		/// <summary>
		/// Starts as the create-view text; OrthoEditor_PropertyChanged switches it between the
		/// create and edit texts.
		/// </summary>
		private string mButtonText = Resources.IDS_CREATEVIEW_BUTTONTEXT;

		public string ButtonText
		{
			get
			{
				return mButtonText;
			}
			set
			{
				// Setting the current value again raises no notification.
				if (value == mButtonText)
					return;
				mButtonText = value;
				NotifyPropertyChanged("ButtonText");
			}
		}
		/// <summary>
		/// Set by TempOrthoDatabase_DocumentBecameCurrent and consumed and cleared by AcadApp_Idle,
		/// so the cancel work runs outside the document switch event.
		/// </summary>
		private bool m_bCancelCommand;
		/// <summary>
		/// True from the start of a command in disallowedCommands until that command ends or is
		/// cancelled; while true, the cube box is removed from selections.
		/// </summary>
		private bool m_bFilterOrthoCube;
		/// <summary>
		/// Keeps the event subscriptions from being attached twice when ORTHOEDITOR changes
		/// repeatedly without turning off.
		/// </summary>
		private bool IsAdded;
		/// <summary>
		/// Compared ignoring case, after leading '.' and '_' prefixes are stripped from the global
		/// command name.
		/// </summary>
		private static string[] disallowedCommands = new string[] { "COPY", "ERASE", "COPYBASE", "COPYCLIP", "MIRROR", "ARRAY", "EXTEND", "DROPGEOM" };


		public event PropertyChangedEventHandler PropertyChanged;
		protected internal void NotifyPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		///			Name :   OrthoViewCreateCommand()
		///		Purpose :   Constructor
		///		Results :   
		/// </summary>
		public OrthoViewCreateCommand()
		{
			// This handler is the only entry point that turns the rest of this class's event
			// handling on and off.
			acApp.UIBindings.SystemVariables["ORTHOEDITOR"].PropertyChanged += new PropertyChangedEventHandler(OrthoEditor_PropertyChanged);
		}

		/// <summary>
		///			Name :   OrthoEditor_PropertyChanged()
		///		Purpose :   This function handles Ortho Editor proprty change event
		///		Results :   
		/// </summary>
		private void OrthoEditor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The ortho drawing is found by comparing full document names with its path, ignoring
			// case; it stays null if there is no ortho view or the drawing is not open.
			Document orthodoc = null;
			Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoView orthoview = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
			if (null != orthoview)
			{
				string strCubeOrthoFullpath = orthoview.CurrentOrthoDwgName;
				foreach (Document doc in acApp.DocumentManager)
				{
					if (String.Compare(doc.Name, strCubeOrthoFullpath, StringComparison.OrdinalIgnoreCase) == 0)
					{
						orthodoc = doc;
						break;
					}
				}
			}
			// Any value of 1 or more counts as the editor being on; 0 goes to the teardown branch.
			if ((short)acApp.UIBindings.SystemVariables["ORTHOEDITOR"].Value >= 1)
			{
				// Clears a cancel request left over from an earlier editing session.
				m_bCancelCommand = false;
				if (!IsAdded)
				{
					if (orthodoc != null)
					{
						orthodoc.BeginDocumentClose += new DocumentBeginCloseEventHandler(OrthoDocument_BeginClose);
					}
					// The document-level handlers below attach to whichever document is active at
					// this moment, not necessarily to the ortho drawing found above.
					acApp.DocumentManager.DocumentBecameCurrent += new DocumentCollectionEventHandler(TempOrthoDatabase_DocumentBecameCurrent);
					acApp.DocumentManager.MdiActiveDocument.CommandWillStart += new CommandEventHandler(TempOrthoDocument_CommandWillStart);
					acApp.DocumentManager.MdiActiveDocument.CommandEnded += new CommandEventHandler(TempOrthoDocument_CommandEnded);
					acApp.DocumentManager.MdiActiveDocument.CommandCancelled += new CommandEventHandler(TempOrthoDocument_CommandCancelled);
					acApp.DocumentManager.MdiActiveDocument.Editor.SelectionAdded += new SelectionAddedEventHandler(TempOrthoDocument_Editor_SelectionAdded);
					acApp.DocumentManager.MdiActiveDocument.ViewChanged += new EventHandler(TempOrthoDocument_ViewChanged);
					acApp.Idle += new EventHandler(AcadApp_Idle);
					IsAdded = true;
				}
				// The event hooks are already attached at this point even without an ortho view;
				// only the button text update is skipped.
				if (null == orthoview) return;

				if (orthoview.IsEditingView)
				{
					// Assigns the field and notifies directly, bypassing the setter's equality
					// check, so a notification is raised on every editor change.
					mButtonText = Resources.IDS_EDITVIEW_BUTTONTEXT;
					NotifyPropertyChanged("ButtonText");
				}
				else
				{
					mButtonText = Resources.IDS_CREATEVIEW_BUTTONTEXT;
					NotifyPropertyChanged("ButtonText");
				}
			}
			else
			{
				// Editor turned off: detach only if this class attached its handlers earlier.
				if (IsAdded)
				{
					if (orthodoc != null)
					{
						// Removing a freshly created delegate works because delegates compare
						// equal when their target and method match.
						orthodoc.BeginDocumentClose -= new DocumentBeginCloseEventHandler(OrthoDocument_BeginClose);
					}
					acApp.DocumentManager.DocumentBecameCurrent -= new DocumentCollectionEventHandler(TempOrthoDatabase_DocumentBecameCurrent);
					acApp.Idle -= new EventHandler(AcadApp_Idle);
					IsAdded = false;

					// Save the view if created or editted
					try
					{
						// Any exception from storing the values or closing the drawing is
						// swallowed. IsAdded has already been cleared, so the next editor start
						// hooks again.
						if ( null != orthoview)
						{
							// The rotation and offset come from the ribbon cube text boxes, so
							// what was typed there is applied to the view before its drawing is
							// closed.
							orthoview.Rotation = PnPRibbonUI.orthoCubeControls.OffsetRotation;
							orthoview.Offset = new Autodesk.AutoCAD.Geometry.Vector3d(PnPRibbonUI.orthoCubeControls.OffsetDistanceX, PnPRibbonUI.orthoCubeControls.OffsetDistanceY, PnPRibbonUI.orthoCubeControls.OffsetDistanceZ);
							orthoview.CloseOrthoViewDoc();
						}

					}
					catch
					{
					}
				}
			}
		}

		void OrthoDocument_BeginClose(object sender, DocumentBeginCloseEventArgs e)
		{
			// Closing the ortho drawing is vetoed for as long as the editor is on.
			if ((short)acApp.UIBindings.SystemVariables["ORTHOEDITOR"].Value > 0)
			{
				e.Veto();
			}
		}

		/// <summary>
		///			Name :   AcadApp_Idle()
		///		Purpose :   For override of mouse click move
		///		Results :   
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AcadApp_Idle(object sender, EventArgs e)
		{
			// Idle fires often, so the flag is cleared first and the cancel handling runs once per
			// request.
			if (m_bCancelCommand)
			{
				m_bCancelCommand = false;
				string strOrthoTempDwg = string.Empty;
				// The path of the temporary ortho drawing is returned through the ref argument.
				UIUtils.GetTempOrthoDWG(ref strOrthoTempDwg);

				foreach (Document doc in acApp.DocumentManager)
				{
					if (String.Compare(doc.Name, strOrthoTempDwg, StringComparison.OrdinalIgnoreCase) == 0)
					{
						// The temporary drawing is active again, so editing continues and nothing
						// more happens.
						if (doc.IsActive)
						{
							return;
						}
						else
						{
							Autodesk.Windows.TaskDialog dialog = new Autodesk.Windows.TaskDialog();
							dialog.WindowTitle = Resources.IDS_ORTO_IN_PROCESS_WARNING_TITLE;
							dialog.MainIcon = Autodesk.Windows.TaskDialogIcon.Warning;
							dialog.CommonButtons = Autodesk.Windows.TaskDialogCommonButtons.Ok;
							dialog.MainInstruction = Resources.IDS_ORTO_IN_PROCESS_WARNING_INSTRUCTION;
							dialog.ContentText = Resources.IDS_ORTO_IN_PROCESS_WARNING_CONTEXT;
							dialog.Show(acApp.MainWindow.Handle);
							// After the warning, a command is queued in the temporary drawing; the
							// second argument asks for that document to be activated.
							doc.SendStringToExecute("_.PlantOrthoEditorStarted\n", true, false, false);
							return;
						}
					}
				}
				// The temporary drawing is not open, so the command prompt is restored and ortho
				// editing is turned off.
				Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedPostCommandPrompt();
				UIUtils.SetOrthoEditing(0);
			}
		}

		/// <summary>
		///			Name :   TempOrthoDocument_CommandCancelled()
		///		Purpose :   This function handles Command cancel event in Ortho Document
		///		Results :   
		/// </summary>
		private void TempOrthoDocument_CommandCancelled(object sender, CommandEventArgs e)
		{
			// Reset Filters
			this.m_bFilterOrthoCube = false;
		}

		/// <summary>
		///			Name :   TempOrthoDocument_CommandEnded()
		///		Purpose :   This function handles Command ended event in Ortho Document
		///		Results :   
		/// </summary>
		private void TempOrthoDocument_CommandEnded(object sender, CommandEventArgs e)
		{
			// Reset Filters
			this.m_bFilterOrthoCube = false;
		}

		/// <summary>
		///			Name :   TempOrthoDatabase_DocumentBecameCurrent()
		///		Purpose :   This function handles the document current event and raises the flag for documents other than selection ortho dwg.
		///					To verify whether the selection document is one of the selected document, also verify whether Ortho drawing selection is in process (system variable is set).
		///					Check in saveorthoviewdialog whether the references in one of the selected document is just got modified when the current documents are ortho selection dwgs.
		///					To avoid the error while "DOCUMENTBECAMECURRENT" is called.
		///		Results :   
		/// </summary>
		private void TempOrthoDatabase_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
		{
			Document curDocument = e.Document;
			// Comparing through object checks the reference itself, bypassing any == overload on
			// Document.
			if (null == (object)curDocument)
				return;

			// Document switches are ignored while the editor is off.
			if ((short)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["ORTHOEDITOR"].Value == 0)
				return;

			string strTempOrthoDWG = string.Empty;
			UIUtils.GetTempOrthoDWG(ref strTempOrthoDWG);
			if (!string.IsNullOrEmpty(strTempOrthoDWG))
			{
				if (String.Compare(curDocument.Name, strTempOrthoDWG, StringComparison.OrdinalIgnoreCase) != 0)
				{
					if (System.IO.File.Exists(strTempOrthoDWG))
					{
						// Switching drawings while referenced models are being saved is not
						// treated as leaving the ortho drawing.
						if (!UIUtils.IsDocActiveDuringRefModelsSave())
						{
							// Only sets the flag; the warning or exit happens at the next Idle.
							this.m_bCancelCommand = true;
						}
					}
				}
			}
		}

		/// <summary>
		///			Name :   TempOrthoDocument_Editor_SelectionAdded()
		///		Purpose :   This function is for filtering Ortho Cube selection
		///		Results :   
		/// </summary>
		private void TempOrthoDocument_Editor_SelectionAdded(object sender, SelectionAddedEventArgs e)
		{
			Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoView orthoview = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
			if (null == orthoview)
				return;
			Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoCube orthocube = orthoview.OrthoCube;
			if (null != orthocube)
			{
				if (this.m_bFilterOrthoCube)
				{
					// Only the first entry whose ObjectId is the cube box is found and removed;
					// the loop stops at that match.
					int deleteIndex = -1;
					for (int i = 0; i < e.AddedObjects.Count; i++)
					{
						if (e.AddedObjects[i].ObjectId == orthocube.BoxId)
						{
							deleteIndex = i;
							break;
						}
					}
					if (deleteIndex >= 0)
					{
						// The message goes to the editor of whichever document is active.
						Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + Resources.IDS_OPERATION_NOT_ALLOWED);
						e.Remove(deleteIndex);
					}
				}
			}
		}

		/// <summary>
		///			Name :   TempOrthoDocument_CommandWillStart()
		///		Purpose :   This function handles the document command will start event and raises the flag if command name is COPY or ERASE.
		///		Results :   
		/// </summary>
		private void TempOrthoDocument_CommandWillStart(object sender, CommandEventArgs e)
		{
			string str = e.GlobalCommandName;
			// Example: "_.COPY" becomes "COPY" and "._erase" becomes "erase", which matches ERASE
			// ignoring case.
			str = str.TrimStart(new char[] { '.', '_' });

			for (int i = 0; i < disallowedCommands.Length; ++i)
			{
				if (String.Compare(str, disallowedCommands[i], StringComparison.OrdinalIgnoreCase) == 0)
				{
					this.m_bFilterOrthoCube = true;
					break;
				}
			}
		}

		/// <summary>
		///			Name :   TempOrthoDocument_ViewChanged()
		///		Purpose :   This function handles view change in Ortho Document
		///		Results :   
		/// </summary>
		private void TempOrthoDocument_ViewChanged(object sender, EventArgs e)
		{
			// Viewport data is refreshed on view changes only when the stored view name is the
			// "current view" type, which follows the live view.
			if (UIUtils.GetViewTypeFromName(settings.OrthoView) == Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.ViewType.View)
			{
				OrthoUtils.UpdateViewPortData();
			}
		}

		/// <summary>
		///			Name :   Execute()
		///		Purpose :   This function is for press "Create View" or "Edit view" button
		///		Results :   
		/// </summary>
		public override void Execute(object parameter)
		{
			// Without an ortho view the button does nothing.
			Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoView orthoview = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
			if (null == orthoview)
				return;

			string strCubeOrthoFullpath = orthoview.CurrentOrthoDwgName;
			Document orthodoc = null;
			Document doc = acApp.DocumentManager.MdiActiveDocument;
			// The search runs only when there is no active document or the active one is not the
			// cube drawing. When the cube drawing is active, orthodoc stays null and the block
			// below is skipped.
			if (null == doc || String.Compare(doc.Name, strCubeOrthoFullpath, StringComparison.OrdinalIgnoreCase) != 0)
			{
				foreach (Document document in acApp.DocumentManager)
				{
					if (String.Compare(document.Name, strCubeOrthoFullpath, StringComparison.OrdinalIgnoreCase) == 0)
					{
						orthodoc = document;
						break;
					}
				}
			}

			if (orthodoc != null)
			{
				// Order: prepare the view in the cube drawing, let the cube close its document
				// state, turn editing off, then queue the completion command in the ortho drawing.
				orthoview.PrepareViewInCubeDwg();
				Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoCube orthocube = orthoview.OrthoCube;
				if (null != orthocube)
				{
					orthocube.OnCloseDoc();
				}
				UIUtils.SetOrthoEditing(0);
				orthodoc.SendStringToExecute("_.PlantOrthoCreatedFromRibbon\n", true, false, false);
			}


		}
	}

	public class LoadViewConfigCommand : OrthoCommand
	{

		/// <summary>
		///			Name :   LoadViewConfigCommand()
		///		Purpose :   Constructor
		///		Results :   
		/// </summary>
		public LoadViewConfigCommand()
		{
		}

		/// <summary>
		///			Name :   Execute()
		///		Purpose :   This function is for press "Load View Cnfiguration" button
		///		Results :   
		/// </summary>
		public override void Execute(object parameter)
		{
			// Focus returns to the drawing view before the modal dialog opens.
			Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();

			Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.frmLoadViewDetails frmLoadViewDetails = new Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.frmLoadViewDetails();
			if (null == frmLoadViewDetails)
				return;
			System.Windows.Forms.DialogResult result = acApp.ShowModalDialog(frmLoadViewDetails);
			if (System.Windows.Forms.DialogResult.OK == result)
			{
				// Only an OK result applies the chosen configuration.
				UpdateControls(frmLoadViewDetails.LoadedViewConfig);
			}
		}

		/// <summary>
		///			Name :   UpdateControls()
		///		Purpose :   This function synchronizes the Ribbon UI and Cube display with Loaded view data
		///		Results :   
		/// </summary>
		void UpdateControls(Autodesk.ProcessPower.Drawings2d.IDwgViewConfiguration viewConfig)
		{
			try
			{
				// A null configuration leaves everything unchanged; the catch below swallows
				// SystemException, so any steps already done stay in place.
				if (null == viewConfig) return;

				// Settings are updated first, so they change even when the cube lookup below exits
				// early.
				settings.OrthoScale = viewConfig.Scale;
				settings.OrthoView = UIUtils.GetGlobalViewName(viewConfig.OrthoView);

				Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoView orthoview = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
				if (null != orthoview)
				{
					OrthoCubeTextBoxData textboxdata = PnPRibbonUI.orthoCubeControls;
					if (null != textboxdata)
					{
						Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoCube orthoCube = orthoview.OrthoCube;
						// Returning here also skips the viewport update at the end.
						if (null == orthoCube) return;

						orthoCube.ReInitializeCube(viewConfig);
						// Cleared after ReInitializeCube and before the text boxes are refreshed
						// from the reinitialized cube.
						textboxdata.CubeChanged = false;
						textboxdata.UpdateOrthoCubeData();
					}
				}

				// Also reached when there is no ortho view or no text box data.
				OrthoUtils.UpdateViewPortData();
			}
			catch (System.SystemException) { }
		}
	}

	public class SaveViewConfigCommand : OrthoCommand
	{
		/// <summary>
		///			Name :   SaveViewConfigCommand()
		///		Purpose :   Constructor
		///		Results :   
		/// </summary>
		public SaveViewConfigCommand()
		{
		}

		/// <summary>
		///			Name :   Execute()
		///		Purpose :   This function is for press "Save View Cnfiguration" button
		///		Results :   
		/// </summary>
		public override void Execute(object parameter)
		{
			// Focus returns to the drawing view before the save dialog opens.
			Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
			Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.frmSaveViewDetails frmSaveViewDetails = new Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.frmSaveViewDetails();
			if (null == frmSaveViewDetails)
				return;
			System.Windows.Forms.DialogResult result = acApp.ShowModalDialog(frmSaveViewDetails);
		}
	}
}
