/*
 * Describes one user-defined property attached to a class: its name, display name, type, length
 * and default value, all kept as strings.
 */
using System;

namespace CatalogBuilderUI.Models
{
  [Serializable]
  public class UserDefinedProperty
  {
    public string	ClassName	{	get;	set;	}
    public string	PropertyName	{	get;	set;	}
    public string	PropertyDisplayName	{	get;	set;	}
    public string	PropertyType	{	get;	set;	}
    public string	PropertyLength	{	get;	set;	}
    public string	PropertyDefaultValue	{	get;	set;	}

    /// <summary>
    /// Sets every field to an empty string; XmlSerializer needs a parameterless constructor to load
    /// these from XML.
    /// </summary>
    public UserDefinedProperty()
    {
      ClassName = string.Empty;
      PropertyName = string.Empty;
      PropertyDisplayName = string.Empty;
      PropertyType = string.Empty;
      PropertyLength = string.Empty;
      PropertyDefaultValue = string.Empty;
    }
    /// <summary>
    /// Stores the arguments exactly as given with no checks, so null arguments stay null.
    /// </summary>
    public UserDefinedProperty(string className, string propertyName, string propertyDisplayName, string propertyType, string propertyLength, string propertyDefaultValue)
    {
      ClassName = className;
      PropertyName = propertyName;
      PropertyDisplayName = propertyDisplayName;
      PropertyType = propertyType;
      PropertyLength = propertyLength;
      PropertyDefaultValue = propertyDefaultValue;
    }
  }
}
