/*
 * Groups default settings for new templates: a category DataSet, an AdvancedSettings object and a
 * unit string.
 */
using System;
using System.Data;

namespace CatalogBuilderUI.Models
{
  [Serializable]
  public class TemplateDefaultSettings
  {
    public DataSet	CatagorySettings	{	get;	set;	}
    public AdvancedSettings	AdvancedSettings	{	get;	set;	}
#region TemplateSettings
    public string	Unit	{	get;	set;	}
#endregion TemplateSettings
    #region Constructors
    /// <summary>
    /// Both constructors build the empty DataSet and AdvancedSettings through Init; this one leaves
    /// Unit null.
    /// </summary>
    public TemplateDefaultSettings()
    {
      Init();
      Unit = null;
    }

    public TemplateDefaultSettings(string strUnit)
    {
      Init();
      Unit = strUnit;
    }
    #endregion Constructors

    #region Members
    private void Init()
    {
      CatagorySettings = new DataSet();
      AdvancedSettings = new AdvancedSettings();
    }

    #endregion Members

  }
}
