using System;
using System.Linq;
using System.Xml;
using Autodesk.ProcessPower.ProjectManager.Acquisition;

namespace Autodesk.ProcessPower.ProjectManager.Acquisition
{
  public partial class PnPAcquisitionDefinition
  {
    /// <summary>The relationship type the source row must be related by (empty: any).</summary>
    public string RelationshipConstraint { get; set; } = string.Empty;
  }
}

namespace Autodesk.ProcessPower.ProjectManager
{
  // The acquisition edits of the 3D class settings page (074): each definition is one Acquisition element of the
  // AcquisitionDefinitions section, as GetAcquisitionDefinition reads it.
  public partial class Project
  {
    /// <summary>Adds the definition, replacing the target's earlier one.</summary>
    public void AddAcquisitionDefinition(PnPAcquisitionDefinition definition)
    {
      RemoveAcquisitionDefinition(definition.TargetProperty);
      XmlElement element = (XmlElement)GetSectionElement(AcquisitionsSection).AppendChild(CreateElement("Acquisition"));
      element.SetAttribute("TargetClass", definition.TargetProperty.ClassName);
      element.SetAttribute("TargetProperty", definition.TargetProperty.PropertyName);
      SetAcquisitionSource(element, definition.SourceProperty, definition.InitializeOnly, definition.RelationshipConstraint);
    }

    public void RemoveAcquisitionDefinition(PnPObjectProperty target)
    {
      XmlElement element = FindAcquisitionElement(target);
      element?.ParentNode.RemoveChild(element);
    }

    /// <summary>Whether the target takes its value only when its object is made; null when it acquires nothing.</summary>
    public bool? GetAcquisitionIsInitializeOnly(PnPObjectProperty target)
    {
      XmlElement element = FindAcquisitionElement(target);
      return element == null ? (bool?)null : string.Equals(element.GetAttribute("InitializeOnly"), "true", StringComparison.OrdinalIgnoreCase);
    }

    public void SetAcquisitionIsInitializeOnly(PnPObjectProperty target, bool initializeOnly)
    {
      FindAcquisitionElement(target)?.SetAttribute("InitializeOnly", initializeOnly ? "true" : "false");
    }

    /// <summary>Points the target's definition at another source (nothing when the target acquires nothing).</summary>
    public void SetAcquisitionSource(PnPObjectProperty target, PnPProperty source, bool? initializeOnly, string relationshipConstraint)
    {
      XmlElement element = FindAcquisitionElement(target);
      if (element != null)
        SetAcquisitionSource(element, source, initializeOnly ?? false, relationshipConstraint);
    }

    private static void SetAcquisitionSource(XmlElement element, PnPProperty source, bool initializeOnly, string relationshipConstraint)
    {
      PnPObjectProperty objectSource = source as PnPObjectProperty;
      element.SetAttribute("Source", objectSource != null ? "Object" : source is PnPDrawingProperty ? "Drawing" : "Project");
      if (objectSource != null)
        element.SetAttribute("SourceClass", objectSource.ClassName);
      else
        element.RemoveAttribute("SourceClass");
      element.SetAttribute("SourceProperty", source.PropertyName);
      element.SetAttribute("InitializeOnly", initializeOnly ? "true" : "false");
      if (string.IsNullOrEmpty(relationshipConstraint))
        element.RemoveAttribute("RelationshipConstraint");
      else
        element.SetAttribute("RelationshipConstraint", relationshipConstraint);
    }

    private XmlElement FindAcquisitionElement(PnPObjectProperty target)
    {
      XmlElement section = DocumentElement?.SelectSingleNode(AcquisitionsSection) as XmlElement;
      return target == null || section == null ? null : section.SelectNodes("Acquisition").OfType<XmlElement>().FirstOrDefault(def =>
        string.Equals(def.GetAttribute("TargetClass"), target.ClassName, StringComparison.OrdinalIgnoreCase)
        && string.Equals(def.GetAttribute("TargetProperty"), target.PropertyName, StringComparison.OrdinalIgnoreCase));
    }
  }
}
