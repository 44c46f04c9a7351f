/*
 * Fetches the current plant project's P&ID and piping parts and their data link managers. It lists
 * nominal pipe sizes from the default diameter map, filtered by unit system. It also edits the
 * interop mapping between P&ID and 3D classes and properties. Each lookup returns null when there
 * is no current project. The size listing and the mapping edits report any exception as null or
 * false instead of throwing.
 */
using Autodesk.ProcessPower;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.SupportPartsCatalog;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Interop
{
	public partial class PnPInterop
	{
		/// <summary>
		/// kBoth turns off unit filtering, so every defined size is kept.
		/// </summary>
		private enum SizeStandard
		{
			kMetric,
			kImperial,
			kBoth
		}
		public static StringCollection GetAll3dImperialSizes()
		{
			return GetAll3dSizesCommon(SizeStandard.kImperial);
		}

		public static StringCollection GetAll3dMetricSizes()
		{
			return GetAll3dSizesCommon(SizeStandard.kMetric);
		}

		public static Project GetPIDProject()
		{
			Project pidPrj;
			pidPrj = null;
			PlantProject prj = PlantInstance.PlantApplication.CurrentProject;
			if (prj != null)
			{
				// Project parts are looked up by name: "PnId" for P&ID here and "Piping" for 3D
				// below.
				pidPrj = prj.ProjectParts["PnId"];
			}
			return pidPrj;
		}

		public static Project Get3dProject()
		{
			Project prj3d;
			prj3d = null;
			PlantProject prj = PlantInstance.PlantApplication.CurrentProject;
			if (prj != null)
			{
				prj3d = prj.ProjectParts["Piping"];
			}

			return prj3d;
		}

		public static DataLinksManager GetPIDLinksManager()
		{
			DataLinksManager pidLinksmgr = null;
			Project pidProj = GetPIDProject();
			if (pidProj != null)
			{
				pidLinksmgr = pidProj.DataLinksManager;
			}

			return pidLinksmgr;
		}

		public static DataLinksManager Get3dLinksManager()
		{
			DataLinksManager prj3dLinksmgr = null;
			Project prj3d = Get3dProject();
			if (prj3d != null)
			{
				prj3dLinksmgr = prj3d.DataLinksManager;
			}

			return prj3dLinksmgr;
		}

		/// <summary>
		/// Sizes keep the map's order and use its display text. An entry with the display
		/// "Undefined Size" is always left out, compared ignoring case. For imperial, only entries
		/// whose units are "in" remain, and for metric only "mm", so an entry in other units
		/// appears only under kBoth.
		/// </summary>
		private static StringCollection GetAll3dSizesCommon(SizeStandard eStandard)
		{
			try
			{
				StringCollection allsizes = new StringCollection();
				NativeMethods.KeepReference(allsizes);
				NominalDiameterMap defmap = NominalDiameterMap.DefaultMap;

				foreach (NominalDiameterMapEntry entry in defmap)
				{
					string undefSize = "Undefined Size";
					if (String.Compare(entry.NDDisplay, undefSize, true) == 0)
						continue;

					if (eStandard != SizeStandard.kBoth)
					{
						if (eStandard == SizeStandard.kImperial)
						{
							string size = "in";
							if (String.Compare(entry.ND.Units, size, true) != 0)
								continue;
						}
						else if (eStandard == SizeStandard.kMetric)
						{
							string size = "mm";
							if (String.Compare(entry.ND.Units, size, true) != 0)
								continue;
						}
					}

					allsizes.Add(entry.NDDisplay);
				}

				return allsizes;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Registers specialCategory as a class mapped to itself and turns off validation for it.
		/// It then maps property key to value. Each step runs only if the previous one returned
		/// true. With bPostponeCommit set, the changes stay uncommitted until something calls
		/// CommitChanges on the mapping, which lets several calls be batched.
		/// </summary>
		private static bool MapSpecial(string key, string value, string specialCategory, bool bPostponeCommit)
		{
			PnPInteropMapping intMap;
			bool retval;

			try
			{
				intMap = PnPInteropMapping.GetInteropMapping();
				NativeMethods.KeepReference(intMap);
				NativeMethods.KeepReference(key);
				NativeMethods.KeepReference(value);
				NativeMethods.KeepReference(specialCategory);

				retval = intMap.MapPIDClassTo3dClass(specialCategory, specialCategory);
				if (retval == true)
				{
					intMap.SetPIDClassValidate(specialCategory, false);
					retval = intMap.MapPIDPropertyTo3dProperty(specialCategory, key, value, false);
					// if we want multiple calls to this functions before showing the dialog, postpone it.
					if (retval == true && !bPostponeCommit)
					{
						intMap.CommitChanges();
					}
				}

				return retval;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Clears the mapping for key by setting its 3D property to an empty string. Unlike
		/// MapSpecial, it neither creates the class mapping nor changes validation.
		/// </summary>
		private static bool UnMapSpecial(string key, string specialCategory, bool bPostponeCommit)
		{
			PnPInteropMapping intMap;
			bool retval;

			try
			{
				intMap = PnPInteropMapping.GetInteropMapping();

				NativeMethods.KeepReference(intMap);
				NativeMethods.KeepReference(key);
				NativeMethods.KeepReference(specialCategory);

				retval = intMap.MapPIDPropertyTo3dProperty(specialCategory, key, String.Empty, false);
				// if we want multiple calls to this functions before showing the dialog, postpone it.
				if (retval == true && !bPostponeCommit)
				{
					intMap.CommitChanges();
				}

				return retval;
			}
			catch (Exception)
			{
				return false;
			}

		}
	}
}
