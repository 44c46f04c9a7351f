/*
 * Holds two DataSets of default values, one for port properties and one for sizes, each created
 * empty on construction.
 */
using System;
using System.Data;

namespace CatalogBuilderUI.Models
{
  [Serializable]
  public class AdvancedSettings
  {
    public DataSet PortPropertyDefaultSettings	{	get;	set;	}
    public DataSet SizeDefaultSettings	{	get;	set;	}

    public AdvancedSettings()
    {
      Init();
    }
    private void Init()
    {
      PortPropertyDefaultSettings = new DataSet();
      SizeDefaultSettings = new DataSet();
    }
  }
}
