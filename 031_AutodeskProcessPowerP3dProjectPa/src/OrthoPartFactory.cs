using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dProjectParts
{
    /// <summary>
    /// Factory for ortho projects (066's OrthoProject), as PipingPartFactory is for piping ones.
    /// </summary>
    public class OrthoPartFactory : PnPProjectPartFactory
	{
		public override Project CreateProject(CreateProjectSettings settings)
		{
			return OrthoProject.CreateProject(settings);
		}

		public override Project CreateInstance()
		{
			return new OrthoProject();
		}
	}
}
