// Stand-in for the CAD host's customization file reader (Autodesk.AutoCAD.Customization.CustomizationSection /
// Workspace): the workspaces of a customization file, read as XML (every <Workspace Name="..."/> element); a missing
// or unreadable file has none.
using System.Collections.Generic;
using System.Xml;

namespace Autodesk.AutoCAD.Customization
{
    public class Workspace
    {
        public Workspace(string name) { Name = name; }
        public string Name { get; }
    }

    public class CustomizationSection
    {
        public CustomizationSection(string fileName)
        {
            if (!File.Exists(fileName))
                return;
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(fileName);
                foreach (XmlElement element in document.GetElementsByTagName("Workspace"))
                    Workspaces.Add(new Workspace(element.GetAttribute("Name")));
            }
            catch (XmlException)
            {
            }
        }

        public List<Workspace> Workspaces { get; } = new List<Workspace>();
    }
}
