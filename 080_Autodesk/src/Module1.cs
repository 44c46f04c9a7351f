/*
 * Helper routines for the module loader. Three of them return one-byte bools for native callers: a
 * fixed readiness check, and attaching or detaching the DwgReactor singleton on the current
 * working database. The last one searches the parts of the current plant project for the one whose
 * data links manager knows a given drawing database.
 */
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;

internal partial class Module1
{
	// Methods ----------------------------------------

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLoaderReady()
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AttachReactor()
	{
		DwgReactor dwgReactor = DwgReactor.Instance;
		Database workingDatabase = HostApplicationServices.WorkingDatabase;
		dwgReactor.AttachTo(workingDatabase);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool DetachReactor()
	{
		DwgReactor dwgReactor = DwgReactor.Instance;
		Database workingDatabase = HostApplicationServices.WorkingDatabase;
		dwgReactor.DetachFrom(workingDatabase);
		return true;
	}

	/// <summary>
	/// The project parts are scanned in order, and the first whose DataLinksManager gives a
	/// positive drawing id is returned. The result is null when there is no current project or when
	/// no part matches.
	/// </summary>
	internal static Project GetProjectOfDgwDatabase(Database dwgDb)
	{
		PlantProject currentProject = PlantApplication.CurrentProject;
		Project result = null;

		if (currentProject != null)
		{
			foreach (var project in currentProject.ProjectParts)
			{
				var dataLinksManager = project.DataLinksManager;
				if (dataLinksManager != null)
				{
					var drawingId = dataLinksManager.GetDrawingId(dwgDb);

					if (drawingId > 0)
					{
						result = project;
						break;
					}
				}
			}
		}

		return result;
	}
}
