/*
 * List of user-defined properties whose Contains counts two entries as equal when ClassName and
 * PropertyName match, ignoring case.
 */
using System;
using System.Collections.ObjectModel;

namespace CatalogBuilderUI.Models
{
  [Serializable]
  public class UserDefinedPropertyCollection : Collection<UserDefinedProperty>
  {
    /// <summary>
    /// Hides the base Contains; calls made through a Collection&lt;UserDefinedProperty&gt;
    /// reference still use the base equality check.
    /// </summary>
    public bool Contains(UserDefinedProperty prop)
    {
      foreach (UserDefinedProperty one in this)
      {
        if (string.Compare(prop.ClassName, one.ClassName, StringComparison.OrdinalIgnoreCase) == 0
            && string.Compare(prop.PropertyName, one.PropertyName, StringComparison.OrdinalIgnoreCase) == 0)
          return true;
      }
      return false;
    }
  }
}
