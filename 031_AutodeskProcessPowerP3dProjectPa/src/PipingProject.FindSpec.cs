using System;
using System.Linq;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dProjectParts
{
	public partial class PipingProject
	{
		/// <summary>The part's spec item of that name (the file name without extension), or null.</summary>
		public PnPProjectSpecItem FindSpec(string specName)
		{
			return GetProjectItems().OfType<PnPProjectSpecItem>().FirstOrDefault(s => string.Equals(s.SpecName, specName, StringComparison.OrdinalIgnoreCase));
		}
	}
}
