/*
 * Supplies drawings by position, from 0 to Count - 1: the manager opens or loads one through a
 * converter, reads ProjectDrawings at that position, then releases it.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpValidationDrawingManager
	{
		Converter<Int32, Database> LoadDatabaseAction { get; }

		Converter<Int32, Database> AcquireDrawingAction { get; }

		Int32 Count { get; }

		List<PnPProjectDrawing> ProjectDrawings { get; }

		Action<Int32> ReleaseDrawingAction { get; }

	}

}
