/*
 * Static helpers behind the Plant new tab page. Action methods launch project and drawing
 * commands, open drawings and show the get-started window. Read-only properties turn whether a
 * project is open into visibility, brush and flag values for the page. Most actions run through
 * catchAction, so any exception from the launched command is discarded. The get-started page
 * number is kept in the PLANTGETSTARTEDPAGE system variable, which is read when the window opens
 * and then reset to 1. AcPpTaskDialogBuilder loads a task dialog from a XAML resource by key,
 * applies a pre-show step and shows the dialog over the main window.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.Windows;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Interop;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using System.Linq.Expressions;
using Autodesk.ProcessPower.ProjectManagerUI.Internal;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.ProcessPower.NewTabPage
{
	public static class AcPpNtpUiTools
	{
		[DllImport("acad.exe", CallingConvention = CallingConvention.Cdecl)]
		private static extern void acedNotifyNewTabPageToBeReplaced();

		public static void actionCreate3DModel()
		{
			catchAction(System.Reflection.MethodBase.GetCurrentMethod().Name, delegate() 
			{
				Autodesk.ProcessPower.ProjectManagerUI.Commands.NewPipingDrawing();
			});
		}

		public static void actionCreatePnID()
		{
			catchAction(System.Reflection.MethodBase.GetCurrentMethod().Name, delegate() 
			{
				Autodesk.ProcessPower.ProjectManagerUI.Commands.NewPnIDDrawing();
			});
		}

		/// <summary>
		/// Returns true at once when a project is open; otherwise it asks the user through a task
		/// dialog and reports whether a project ended up open.
		/// </summary>
		public static bool actionCurrentProject()
		{
			bool result;
			if (currentProject == null)
			{
				AcPpTaskDialogBuilder dlgBldr = new AcPpTaskDialogBuilder();
				dlgBldr.resourceUri = AcPpTaskDialogBuilder.createAssemblyRelativeUri("component/PnPNtpUiTaskDialogs.xaml");
				dlgBldr.dialogKey = "ProjectIsNotOpenTaskDialog";
				int response = dlgBldr.showTaskDialog();
				switch (response)
				{
				// Button 1001 opens the default project path without a prompt, 1002 lets the user
				// pick a project, and any other response yields false.
				case 1001:
					Autodesk.ProcessPower.ProjectManagerUI.Commands.OpenProjectFileNoPrompt(Autodesk.ProcessPower.ProjectManagerUI.Internal.Utilities.DefaultProjectPath);
					// Success is judged by reading the current project again after the open call.
					result = (currentProject != null);
					break;
				case 1002:
					actionOpenProject();
					result = (currentProject != null);
					break;
				default:
					result = false;
					break;
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		public static void actionGetStarted()
		{
			catchAction(System.Reflection.MethodBase.GetCurrentMethod().Name, delegate() 
			{
				AcPpNtpGsWindow wnd = new AcPpNtpGsWindow();
				AcPpNtpGsPages gsPages = null;
				uint getGetStartedPageNumber = 0u;
				// The stored page is applied only when the variable could be read and the window's
				// data context holds the pages; otherwise the window still opens on its own
				// default page.
				if (getGetStartedPage(ref getGetStartedPageNumber) && getPages(ref gsPages, wnd))
				{
					gsPages.currentPageNumber = getGetStartedPageNumber;
					// Resetting means a stored 3 shows page 3 once, and the next opening starts at
					// page 1.
					setGetStartedPage(1u);
				}
				Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(wnd);
			});
		}

		public static void actionOpenFiles()
		{
			// Does nothing when no project is open, because the file dialog starts in the project
			// folder.
			if (currentProject != null)
			{
				string dwgfile = null;
				string exMsg = string.Empty;
				string sInitialDir = currentProject.ProjectFolderPath;
				System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
				fd.CheckFileExists = true;
				fd.Filter = "Drawing|*.dwg";
				fd.InitialDirectory = sInitialDir;
				fd.Title = Resources.IDS_PNPNEWTABPAGEUI_ACTIONOPENFILES_OPENDWG_TITLE;
				fd.ValidateNames = true;
				if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					dwgfile = fd.FileName;
					exMsg = string.Empty;
					try
					{
						// A file marked read-only on disk is opened read-only.
						bool bReadOnly = (System.IO.File.GetAttributes(dwgfile) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
						Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(dwgfile, bReadOnly);
					}
					catch (Exception)
					{
						exMsg = String.Format(Resources.IDS_PNPNEWTABPAGEUI_ACTIONOPENFILES_OPENDWG_EXCEPTION, dwgfile);
					}
					if (exMsg.Length > 0)
					{
						Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(exMsg);
					}
				}
			}
		}

		public static void actionOpenProject()
		{
			catchAction(System.Reflection.MethodBase.GetCurrentMethod().Name, delegate()
			{
				Autodesk.ProcessPower.ProjectManagerUI.Commands.OpenProject();
			});
		}

		public static void actionOpenCollaborationProject()
		{
			catchAction(System.Reflection.MethodBase.GetCurrentMethod().Name, delegate() 
			{
				bool autoOpenProject = true;
				PrjMgrMainTab.SelectProjectFromCloud(out autoOpenProject);
			});
		}

		public static void actionOpenVaultProject()
		{
			catchAction(System.Reflection.MethodBase.GetCurrentMethod().Name, delegate() 
			{
				if (Autodesk.ProcessPower.ProjectManagerUI.Commands.VaultClientExists())
				{
					bool autoOpenProject = true;
					PrjMgrMainTab.SelectProjectFromVault(Autodesk.ProcessPower.ProjectManagerUI.Commands.GetProjectManager(), out autoOpenProject);
				}
			});
		}

		public static void actionCreateProject()
		{
			catchAction(System.Reflection.MethodBase.GetCurrentMethod().Name, delegate() 
			{
				Autodesk.ProcessPower.ProjectManagerUI.Commands.CreateProject();
			});
		}

		public static void actionShowProjectManager()
		{
			catchAction(System.Reflection.MethodBase.GetCurrentMethod().Name, delegate() 
			{
				Autodesk.ProcessPower.ProjectManagerUI.Commands.DoIt();
			});
		}

		public static void actionOpenSampleProject()
		{
			// The project manager runs first in its own catchAction, so a failure there does not
			// stop the sample project from opening.
			actionShowProjectManager();
			catchAction(System.Reflection.MethodBase.GetCurrentMethod().Name, delegate() 
			{
				Autodesk.ProcessPower.ProjectManagerUI.Commands.OpenSampleProject();
			});
		}

		public static Visibility collapsedIfLoadedVisibility
		{
			get
			{
				return (currentProject != null) ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		public static Visibility collapsedIfNoneVisibility
		{
			get
			{
				return (currentProject == null) ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		public static Visibility collapsedIfPnIDVisibility
		{
			get
			{
				// Only the exact value "PNID" collapses; a null from a failed read counts as
				// visible.
				return (ntpProductName() == "PNID") ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		public static Autodesk.ProcessPower.ProjectManager.PlantProject currentProject
		{
			get
			{
				return PlantInstance.PlantApplication.CurrentProject;
			}
		}

		public static SolidColorBrush grayIfNoneBrush
		{
			get
			{
				// Gray while no project is open, black once one is.
				return (currentProject == null) ? m_grayBrush : Brushes.Black;
			}
		}

		public static bool isProjectLoaded
		{
			get
			{
				return currentProject != null;
			}
		}

		public static bool isProjectNotLoaded
		{
			get
			{
				return !isProjectLoaded;
			}
		}

		/// <summary>
		/// Reads NewTabPageProductName from the General subsection of the current profile; gives
		/// null when the read throws or the value is not a string.
		/// </summary>
		public static string ntpProductName()
		{
			string productName = null;
			try
			{
				using (IConfigurationSection cfgSec = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenCurrentProfile())
				{
					productName = (cfgSec.OpenSubsection("General").ReadProperty("NewTabPageProductName", string.Empty) as string);
				}
			}
			catch 
			{
			}
			return productName;
		}

		/// <summary>
		/// Starts at obj itself, so a Window passed in is returned as is; gives null when obj is
		/// not a DependencyObject or no Window lies above it.
		/// </summary>
		internal static Window getAncestorWindow(Object obj)
		{
			for (DependencyObject current = obj as DependencyObject; current != null; current = VisualTreeHelper.GetParent(current))
			{
				if (current is Window)
				{
					return current as Window;
				}
			}
			return null;
		}

		/// <summary>
		/// Casts sender when its runtime type matches T_CLASS; otherwise result is left unchanged
		/// and false is returned.
		/// </summary>
		internal static bool getAs<T_CLASS>(ref T_CLASS result, object sender)
		{
			bool returnValue = false;
			if (sender is T_CLASS)
			{
				result = (T_CLASS)sender;
				returnValue = true;
			}
			return returnValue;
		}

		/// <summary>
		/// Succeeds only when sender is a FrameworkElement whose DataContext is an AcPpNtpGsPages;
		/// otherwise pages keeps the value passed in.
		/// </summary>
		internal static bool getPages(ref AcPpNtpGsPages pages, object sender)
		{
			bool returnValue = false;
			FrameworkElement feSender = null;
			if (getAs<FrameworkElement>(ref feSender, sender) && feSender.DataContext is AcPpNtpGsPages)
			{
				pages = (feSender.DataContext as AcPpNtpGsPages);
				returnValue = true;
			}
			return returnValue;
		}

		public static void actionStub(string caller)
		{
			MessageBox.Show(caller);
		}

		/// <summary>
		/// Runs action and discards any exception, so callers of the action methods never see a
		/// failure.
		/// </summary>
		private static void catchAction(string caller, Action action)
		{
			try
			{
				action.Invoke();
			}
			catch (Exception)
			{
			}
		}

		private static bool getGetStartedPage(ref uint result)
		{
			bool returnValue = false;
			try
			{
				// Both a null lookup and any exception from the read or the conversion give false
				// and leave result unchanged.
				Autodesk.AutoCAD.Runtime.Variable varPageNumber = Autodesk.AutoCAD.Runtime.SystemObjects.Variables["PLANTGETSTARTEDPAGE"];
				if (varPageNumber != null)
				{
					// The value goes through a 16-bit integer, matching the short that
					// setGetStartedPage writes back.
					result = (uint)Convert.ToInt16(varPageNumber.Value);
					returnValue = true;
				}
			}
			catch
			{
			}
			return returnValue;
		}

		private static bool setGetStartedPage(uint value)
		{
			bool returnValue = false;
			try
			{
				// Values above 32767 overflow here, and the catch turns that into false.
				short varPageNumber = Convert.ToInt16(value);
				Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PLANTGETSTARTEDPAGE", varPageNumber);
				returnValue = true;
			}
			catch
			{
			}
			return returnValue;
		}

		/// <summary>
		/// Shared mid-gray (RGB 153, 153, 153) returned by grayIfNoneBrush.
		/// </summary>
		static SolidColorBrush m_grayBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(153, 153, 153));
	}

	/// <summary>
	/// Shows a task dialog defined in a XAML resource, found by resource URI and dialog key, with
	/// an optional string dictionary passed to TaskDialog.CreateFromFile.
	/// </summary>
	internal class AcPpTaskDialogBuilder
	{
		public AcPpTaskDialogBuilder()
		{
			commonInit(null, null, null);
		}

		public AcPpTaskDialogBuilder(Uri resourceUri, string dialogKey, System.Collections.Generic.Dictionary<string, string> parameters)
		{
			commonInit(dialogKey, parameters, resourceUri);
		}

		public string dialogKey
		{
			get
			{
				return m_dialogKey;
			}
			set
			{
				m_dialogKey = value;
			}
		}

		public System.Collections.Generic.Dictionary<string, string> parameterDictionary
		{
			get
			{
				return m_parameters;
			}
			set
			{
				m_parameters = value;
			}
		}

		public PreShowAction preShowTaskDialog
		{
			get
			{
				return m_preShowAction;
			}
			set
			{
				m_preShowAction = value;
			}
		}

		public Uri resourceUri
		{
			get
			{
				return m_resourceUri;
			}
			set
			{
				m_resourceUri = value;
			}
		}

		/// <summary>
		/// Builds a relative URI of the form "&lt;assembly full name&gt;;&lt;value&gt;", so
		/// "component/PnPNtpUiTaskDialogs.xaml" gets the executing assembly's full name in front.
		/// </summary>
		public static Uri createAssemblyRelativeUri(string value)
		{
			return new Uri(string.Format("{0};{1}", Assembly.GetExecutingAssembly().FullName, value), UriKind.Relative);
		}

		public void preShowActionDefault(ref TaskDialog dlg)
		{
			// The default pre-show step turns off the verification handler.
			dlg.EnableVerificationHandler = false;
		}

		/// <summary>
		/// The resource URI and the dialog key must be set first. The pre-show action runs on the
		/// created dialog, which is then shown over the AutoCAD main window, and the number of the
		/// chosen button is returned.
		/// </summary>
		public int showTaskDialog()
		{
			var taskWindow = TaskDialog.CreateFromFile(m_resourceUri, m_dialogKey, m_parameters);
			m_preShowAction(ref taskWindow);
			return taskWindow.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
		}

		public delegate void PreShowAction(ref TaskDialog dlg);

		/// <summary>
		/// Both constructors go through here, so the pre-show action always starts as
		/// preShowActionDefault.
		/// </summary>
		private void commonInit(string dialogKey, System.Collections.Generic.Dictionary<string, string> parameters, Uri resourceUri)
		{
			m_dialogKey = dialogKey;
			m_parameters = parameters;
			m_preShowAction = new PreShowAction(preShowActionDefault);
			m_resourceUri = resourceUri;
		}

		string m_dialogKey;
		System.Collections.Generic.Dictionary<string, string> m_parameters;
		PreShowAction m_preShowAction;
		Uri m_resourceUri;
	}
}
