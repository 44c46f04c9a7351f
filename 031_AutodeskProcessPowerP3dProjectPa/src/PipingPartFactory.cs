/*
 * Overrides of the base project factory return piping projects, either built from creation
 * settings through PipingProject.CreateProject or as a bare new instance.
 */
using Autodesk.ProcessPower.CommandSequencing;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dProjectParts
{
    public class PipingPartFactory : PnPProjectPartFactory
	{
		public override Project CreateProject(CreateProjectSettings settings)
		{
			return PipingProject.CreateProject(settings);
		}

		/// <summary>
		/// Unlike CreateProject, this takes no settings; the returned project is only constructed.
		/// </summary>
		public override Project CreateInstance()
		{
			return new PipingProject();
		}
	}
}
