using System.IO;
using Autodesk.ProcessPower.ProjectManager;

namespace PlantProjectTestParts
{
    // A project part that keeps the base Project's behaviour, made and loaded the way the first
    // commit's part factories make theirs (054's P&ID part is not built yet). Linked into the
    // test projects that open a plant project.
    public class PlainPart : Project
    {
    }

    public class PlainPartFactory : PnPProjectPartFactory
    {
        public override Project CreateProject(CreateProjectSettings settings)
        {
            string partFolder = Path.Combine(settings.ProjectFolder, "Part");
            Directory.CreateDirectory(partFolder);
            Directory.CreateDirectory(settings.DrawingFolder);
            string xml = Path.Combine(partFolder, "ProcessPower.xml");
            File.WriteAllText(xml, "<Project />");
            PlainPart part = new PlainPart();
            part.OwnerPlantProject = settings.Owner;
            part.InitializeNewContent(xml);
            part.ProjectDwgDirectory = settings.DrawingFolder;
            part.DataCacheFile = (string)settings.DatabaseLink.GetParameter("Data Source");
            Project.CreateCommonProject(partFolder, part, settings.DatabaseLink, settings.Template);
            part.ProjectName = settings.Name;
            return part;
        }

        public override Project CreateInstance()
        {
            return new PlainPart();
        }
    }
}
