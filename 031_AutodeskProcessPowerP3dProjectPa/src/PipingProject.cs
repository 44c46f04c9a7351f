using System;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dProjectParts
{
	/// <summary>
	/// The piping (3D) part of a plant project: its settings file copied from the template part,
	/// its cache database Piping.dcf in the part's folder.
	/// </summary>
	public partial class PipingProject : Project
	{
		public const string DataCacheFileName = "Piping.dcf";

		/// <summary>
		/// Makes a new piping part in the settings' project folder from the template part. Null
		/// when the copied settings cannot be read.
		/// </summary>
		public static PipingProject CreateProject(CreateProjectSettings settings)
		{
			PipingProject template = (PipingProject)settings.Template;
			string projectFolder = settings.ProjectFolder;
			Directory.CreateDirectory(projectFolder);
			string dataCacheFile = Path.Combine(projectFolder, DataCacheFileName);
			if (File.Exists(dataCacheFile))
			{
				File.Delete(dataCacheFile);
			}

			string projectXmlFile = Path.Combine(projectFolder, Path.GetFileName(template.ProjectXmlFile));
			File.Copy(template.ProjectXmlFile, projectXmlFile, true);

			PipingProject prj = new PipingProject();
			prj.OwnerPlantProject = settings.Owner;
			try
			{
				if (!prj.InitializeNewContent(projectXmlFile))
				{
					return null;
				}
			}
			catch (Exception)
			{
				return null;
			}
			prj.ProjectDirectory = projectFolder;
			prj.ProjectDwgDirectory = settings.DrawingFolder;
			prj.DataCacheFile = dataCacheFile;
			PnPDatabaseLink link = settings.DatabaseLink;
			if (link == null)
			{
				link = new PnPDatabaseLink();
				link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
				link.Add("Data Source", dataCacheFile);
			}
			Project.CreateCommonProject(projectFolder, prj, link, template);
			prj.ProjectName = settings.Name;
			prj.ProjectDescription = settings.Description;
			return prj;
		}
	}
}
