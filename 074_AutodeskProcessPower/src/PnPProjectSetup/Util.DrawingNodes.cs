using System.IO;
using System.Xml;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class Util
    {
        /// <summary>
        /// Takes the drawing directory nodes (ProjectDirectories/DwgDirectory) from the part's settings file as it is on
        /// disk into the part's document, so saving the part's setup does not write over drawing folders another
        /// dialog saved meanwhile.
        /// </summary>
        public static void CopyDrawingNodesFromLatestXml(Project project)
        {
            if (project == null || string.IsNullOrEmpty(project.ProjectXmlFile) || !File.Exists(project.ProjectXmlFile)
                || project.DocumentElement == null)
                return;
            XmlDocument latest = new XmlDocument();
            latest.Load(project.ProjectXmlFile);
            XmlElement latestDirs = latest.DocumentElement?.SelectSingleNode("ProjectDirectories") as XmlElement;
            if (latestDirs == null)
                return;
            XmlElement dirs = project.DocumentElement.SelectSingleNode("ProjectDirectories") as XmlElement
                ?? (XmlElement)project.DocumentElement.AppendChild(project.CreateElement("ProjectDirectories"));
            foreach (XmlNode old in dirs.SelectNodes("DwgDirectory"))
                dirs.RemoveChild(old);
            foreach (XmlNode node in latestDirs.SelectNodes("DwgDirectory"))
                dirs.AppendChild(project.ImportNode(node, true));
        }
    }
}
