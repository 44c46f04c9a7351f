/*
 * Connects isometric-drawing operations in the Plant 3D isometric UI library to the rest of the
 * program through static helpers. Settings helpers copy the user's context-dependent iso settings
 * into a job's export settings and overrides. Split-point helpers find a cached XML file for a
 * pipeline and match start points across drawings by location. Most of the remaining methods are
 * thin pass-through entry points, several returning bool marshalled as a single byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;

internal partial class Module1
{
	/// <summary>
	/// Maps the user's numeric export format onto a file type: format 2 gives type 0, 0 gives 1,
	/// and 1 gives 2. Any other format leaves ExportFileType as it was, but Export is still
	/// switched on.
	/// </summary>
	internal static void SetExportSettings(Autodesk.ProcessPower.Iso.Config.ExportSettings exportSettings)
	{
		exportSettings.Export = true;
		if ((int)Autodesk.ProcessPower.PnP3dIsoUI.IsoUserSettings.ContextDependentSettings.ExportFormat == 2)
		{
			exportSettings.ExportFileType = (Autodesk.ProcessPower.Iso.Data.ExportFileType)0;
		}
		if ((int)Autodesk.ProcessPower.PnP3dIsoUI.IsoUserSettings.ContextDependentSettings.ExportFormat == 0)
		{
			exportSettings.ExportFileType = (Autodesk.ProcessPower.Iso.Data.ExportFileType)1;
		}
		if ((int)Autodesk.ProcessPower.PnP3dIsoUI.IsoUserSettings.ContextDependentSettings.ExportFormat == 1)
		{
			exportSettings.ExportFileType = (Autodesk.ProcessPower.Iso.Data.ExportFileType)2;
		}
	}

	/// <summary>
	/// Copies each advanced setting from the user's current context onto the job overrides, so they
	/// must be set before the job uses the overrides.
	/// </summary>
	internal static void SetAdvancedSettings(Autodesk.ProcessPower.Iso.Config.IsoConfigOverrides jobOverrides)
	{
		jobOverrides.IgnoreBreakPointsInModel = Autodesk.ProcessPower.PnP3dIsoUI.IsoUserSettings.ContextDependentSettings.IgnoreBreakPointsInModel;
		jobOverrides.CreateDWF = Autodesk.ProcessPower.PnP3dIsoUI.IsoUserSettings.ContextDependentSettings.CreateDWF;
		jobOverrides.SplitOnPropertyChange = Autodesk.ProcessPower.PnP3dIsoUI.IsoUserSettings.ContextDependentSettings.SplitOnPropertyChange;
		jobOverrides.OffsetLocationX = Autodesk.ProcessPower.PnP3dIsoUI.IsoUserSettings.ContextDependentSettings.OffsetLocationX;
		jobOverrides.OffsetLocationY = Autodesk.ProcessPower.PnP3dIsoUI.IsoUserSettings.ContextDependentSettings.OffsetLocationY;
		jobOverrides.OffsetLocationZ = Autodesk.ProcessPower.PnP3dIsoUI.IsoUserSettings.ContextDependentSettings.OffsetLocationZ;
		jobOverrides.OffsetRotation = Autodesk.ProcessPower.PnP3dIsoUI.IsoUserSettings.ContextDependentSettings.OffsetRotation;
	}

	/// <summary>
	/// Does nothing when no iso service is current, so it can be called when no job is running.
	/// </summary>
	internal static void CancelCurrentIsoService()
	{
		if (null != CurrentIsoService.currentSvc)
		{
			CurrentIsoService.currentSvc.CancelCurrentJob();
		}
	}

	/// <summary>
	/// Returns true only when the drawing opened and became the active document. Attributes are
	/// synced only in that case. Any exception from opening or syncing is swallowed and reported as
	/// false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool OpenLinkedDwg()
	{
		Document document;
		bool opened;
		string drawingPath = null;
		document = null;
		opened = false;
		try
		{
			// A blank path means there is no linked drawing, so nothing is opened.
			if (Autodesk.ProcessPower.PnP3dIsoUI.IsometricResultsDetail.drawing2open_ != "")
			{
				drawingPath = Autodesk.ProcessPower.PnP3dIsoUI.IsometricResultsDetail.drawing2open_;
				document = DocumentCollectionExtension.Open(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager, drawingPath, false);
				if (document.IsActive)
				{
					Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.SyncIsoAttributes(document);
					opened = true;
				}
			}
		}
		catch (Exception)
		{
		}
		return opened;
	}

	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool ShowInformationDialog(AcDbObjectId id, int type)
	{
		Autodesk.ProcessPower.PnP3dIsoUI.IsoInformationDlg dialog = new Autodesk.ProcessPower.PnP3dIsoUI.IsoInformationDlg();
		dialog.InformationType = (Autodesk.ProcessPower.PnP3dIsoUI.PnPIsoInformationType)type;
		System.Windows.Forms.DialogResult result = Application.ShowModalDialog(dialog);
		int informationType = (int)dialog.InformationType;
		if (result != System.Windows.Forms.DialogResult.OK)
		{
			return false;
		}
		return SetInformationItemType(id, (PnP3dIsoInformationItemType)informationType);
	}

	/// <summary>
	/// Returns a path only when both the cache folder and the file exist; otherwise it returns
	/// null. For example, a start-point lookup on reference P-101 builds
	/// "&lt;folder&gt;\P-101-StartPoint.xml" after invalid file-name characters are removed.
	/// </summary>
	internal static string GetSplitPointCachingFilePath(string pipelineReference, [MarshalAs(UnmanagedType.I1)] bool bIsStartPoint)
	{
		string path;
		string folder = Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.GetSplitPointCacheFileFolder();
		if (Directory.Exists(folder))
		{
			string format;
			if (bIsStartPoint)
			{
				format = "{0}\\{1}-StartPoint.xml";
			}
			else
			{
				format = "{0}\\{1}-SplitPoints.xml";
			}
			string fileName = Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.RemoveInvalidFileNameChars(pipelineReference);
			path = string.Format(format, folder, fileName);
			if (File.Exists(path))
			{
				return path;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first point of the first non-empty list, in the dictionary's enumeration order.
	/// It returns null for a null dictionary, an empty dictionary, or one whose lists are all null
	/// or empty.
	/// </summary>
	internal static Autodesk.ProcessPower.PnP3dIsoUI.SplitPointInfo getValidStartPoint(Dictionary<string, List<Autodesk.ProcessPower.PnP3dIsoUI.SplitPointInfo>> startPointDic)
	{
		if (null == startPointDic)
		{
			return null;
		}
		if (startPointDic.Count <= 0)
		{
			return null;
		}
		List<Autodesk.ProcessPower.PnP3dIsoUI.SplitPointInfo> points;
		bool found;
		Autodesk.ProcessPower.PnP3dIsoUI.SplitPointInfo firstPoint = null;
		found = false;
		foreach (KeyValuePair<string, List<Autodesk.ProcessPower.PnP3dIsoUI.SplitPointInfo>> item in startPointDic)
		{
			points = item.Value;
			if (null != points && points.Count > 0)
			{
				found = true;
				firstPoint = points[0];
				break;
			}
		}
		if (!found)
		{
			return null;
		}
		return firstPoint;
	}

	/// <summary>
	/// Collects the keys of every entry that holds a point lying within 0.0001 of the start point
	/// on each axis. Returns null for invalid input, and an empty list when nothing matches.
	/// </summary>
	internal static List<string> getDwgCandidatesForStartPoint(Autodesk.ProcessPower.PnP3dIsoUI.SplitPointInfo startPoint, Dictionary<string, List<Autodesk.ProcessPower.PnP3dIsoUI.SplitPointInfo>> startPointDic)
	{
		if (null == startPoint || null == startPointDic || startPointDic.Count <= 0)
		{
			return null;
		}
		List<string> candidates = new List<string>();
		foreach (KeyValuePair<string, List<Autodesk.ProcessPower.PnP3dIsoUI.SplitPointInfo>> item in startPointDic)
		{
			List<Autodesk.ProcessPower.PnP3dIsoUI.SplitPointInfo> points = item.Value;
			if (null == points || points.Count <= 0)
			{
				continue;
			}
			foreach (Autodesk.ProcessPower.PnP3dIsoUI.SplitPointInfo point in points)
			{
				Point3d pointLocation = point.InsertionPoint;
				Point3d startLocation = startPoint.InsertionPoint;
				double dx = pointLocation.X - startLocation.X;
				double dy = pointLocation.Y - startLocation.Y;
				double dz = pointLocation.Z - startLocation.Z;
				// The bounds are exclusive. A difference of 0.00005 on every axis matches, while
				// 0.0001 on any axis does not.
				if (dx < 0.0001 && dx > -0.0001 && dy < 0.0001 && dy > -0.0001 && dz < 0.0001 && dz > -0.0001)
				{
					if (!candidates.Contains(item.Key))
					{
						candidates.Add(item.Key);
					}
					// One match is enough to include a key, so the rest of that list is skipped.
					break;
				}
			}
		}
		return candidates;
	}

	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool IsAcadAssemblyLoadable()
	{
		bool loadable = false;
		string assemblyPath = Autodesk.ProcessPower.Common.RegUtils.GetAcadVerticalPath("PnP3dIsoUI.dll");
		try
		{
			if (Assembly.LoadFrom(assemblyPath) != null)
			{
				loadable = true;
			}
		}
		catch (Exception)
		{
		}
		return loadable;
	}

	internal static void SetupIsoTypes()
	{
		Autodesk.ProcessPower.PnP3dIsoUI.Commands.arx_setupIsoTypesUI();
	}

	internal static void InvokeQuickLineNumbers()
	{
		Autodesk.ProcessPower.PnP3dIsoUI.Commands.arx_invokeQuickIsoLineNumberDialog();
	}

	internal static void InvokeProductionIso()
	{
		Autodesk.ProcessPower.PnP3dIsoUI.Commands.arx_invokeProdIsoDialog();
	}

	internal static void InvokeExportPcf()
	{
		Autodesk.ProcessPower.PnP3dIsoUI.Commands.arx_invokeExportPCFDialog();
	}

	internal static void InvokePcfToIso()
	{
		Autodesk.ProcessPower.PnP3dIsoUI.Commands.arx_invokePCFtoIsoDialog();
	}

	/// <summary>
	/// Passes the library's unlock check straight through.
	/// </summary>
	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool IsIsoUnlocked()
	{
		return Autodesk.ProcessPower.PnP3dIsoUI.Commands.unLockIso();
	}

	internal static void startIsoRun([MarshalAs(UnmanagedType.I1)] bool isQuick)
	{
		RunIsoJob(isQuick);
	}

	internal static void startPCFtoIsoRun()
	{
		RunPcfToIsoJob();
	}

	/// <summary>
	/// The result of OpenLinkedDwg is discarded here; callers that need to know whether a drawing
	/// opened should call OpenLinkedDwg directly.
	/// </summary>
	internal static void openDWGLink()
	{
		OpenLinkedDwg();
	}

	internal static void plantQuickIso()
	{
		RunQuickIso();
	}

	internal static void plantProductionIso()
	{
		RunProductionIso();
	}

	internal static void plantExportToPCF()
	{
		RunExportToPcf();
	}

	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool importAllBreakPoints()
	{
		return ImportBreakPoints();
	}

	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool removeAllBreakPoints()
	{
		return RemoveBreakPoints();
	}

	[return: MarshalAs(UnmanagedType.I1)]
	internal static bool importAllStartPoints()
	{
		return ImportStartPoints();
	}

	/// <summary>
	/// Safe to call when no job is running, because CancelCurrentIsoService checks for a current
	/// service first.
	/// </summary>
	internal static void CancelCurrentJob()
	{
		CancelCurrentIsoService();
	}
}
