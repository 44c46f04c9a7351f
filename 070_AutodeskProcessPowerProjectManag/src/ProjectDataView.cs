using System.Xml;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>Whether a custom data view shows the rows of the current drawing or of the whole project.</summary>
  public enum ProjectDataViewScope
  {
    Drawing,
    Project
  }

  /// <summary>One level of a custom data view's tree: the rows of a class grouped by the values of a property.</summary>
  public class ProjectDataViewLevel
  {
    public ProjectDataViewLevel(string objectName, string property)
    {
      Object = objectName;
      Property = property;
    }

    public string Object { get; set; }

    public string Property { get; set; }
  }

  /// <summary>A custom data view of the Data Manager: an id, a name, a scope and its levels.</summary>
  public class ProjectDataView : ICloneable
  {
    public string Id { get; set; }

    public string Name { get; set; }

    public ProjectDataViewScope Scope { get; set; }

    public List<ProjectDataViewLevel> Levels { get; } = new List<ProjectDataViewLevel>();

    public object Clone()
    {
      ProjectDataView view = new ProjectDataView { Id = Id, Name = Name, Scope = Scope };
      view.Levels.AddRange(Levels.Select(l => new ProjectDataViewLevel(l.Object, l.Property)));
      return view;
    }
  }

  public partial class Project
  {
    /// <summary>The section of the part's settings that lists its custom data views.</summary>
    public const string DataViewsSection = "ProjectDataViews";

    /// <summary>
    /// The part's custom data views, read from its settings in the layout 014's report creator reads them:
    /// &lt;ProjectDataViews&gt;&lt;ProjectDataView id=".." name=".." scope="Drawing|Project"&gt;&lt;Levels&gt;&lt;ProjectDataViewLevel
    /// object=".." property=".."/&gt;..&lt;/Levels&gt;&lt;/ProjectDataView&gt;..
    /// </summary>
    public List<ProjectDataView> Views
    {
      get
      {
        List<ProjectDataView> views = new List<ProjectDataView>();
        XmlElement section = DocumentElement == null ? null : DocumentElement.SelectSingleNode(DataViewsSection) as XmlElement;
        if (section == null)
        {
          return views;
        }
        foreach (XmlElement xview in section.SelectNodes("ProjectDataView"))
        {
          ProjectDataView view = new ProjectDataView { Id = xview.GetAttribute("id"), Name = xview.GetAttribute("name") };
          view.Scope = xview.GetAttribute("scope") == "Drawing" ? ProjectDataViewScope.Drawing : ProjectDataViewScope.Project;
          foreach (XmlElement level in xview.SelectNodes("Levels/ProjectDataViewLevel"))
          {
            view.Levels.Add(new ProjectDataViewLevel(level.GetAttribute("object"), level.GetAttribute("property")));
          }
          views.Add(view);
        }
        return views;
      }
    }

    /// <summary>Writes the view into the settings, in place of the view with its id (appended when there is none).</summary>
    private void SetDataView(ProjectDataView view)
    {
      XmlElement section = GetSectionElement(DataViewsSection);
      XmlElement xview = CreateElement("ProjectDataView");
      xview.SetAttribute("id", view.Id);
      xview.SetAttribute("name", view.Name);
      xview.SetAttribute("scope", view.Scope.ToString());
      XmlElement levels = (XmlElement)xview.AppendChild(CreateElement("Levels"));
      foreach (ProjectDataViewLevel level in view.Levels)
      {
        XmlElement xlevel = (XmlElement)levels.AppendChild(CreateElement("ProjectDataViewLevel"));
        xlevel.SetAttribute("object", level.Object);
        xlevel.SetAttribute("property", level.Property);
      }
      XmlElement old = FindDataViewElement(view.Id);
      if (old != null)
      {
        section.ReplaceChild(xview, old);
      }
      else
      {
        section.AppendChild(xview);
      }
    }

    /// <summary>Removes the view with that id from the settings.</summary>
    public void RemoveDataView(string id)
    {
      XmlElement old = FindDataViewElement(id);
      if (old != null)
      {
        old.ParentNode.RemoveChild(old);
      }
    }

    private XmlElement FindDataViewElement(string id)
    {
      return GetSectionElement(DataViewsSection).SelectNodes("ProjectDataView").Cast<XmlElement>()
        .FirstOrDefault(x => string.Equals(x.GetAttribute("id"), id, StringComparison.OrdinalIgnoreCase));
    }
  }
}
