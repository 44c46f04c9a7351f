using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.ProcessPower.Ortho.Config;
using Autodesk.ProcessPower.PlantInstance;



namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
  public partial class OrthoThemeContext
  {
    //--------------------------------------------------------------------------------
    #region Public Properties

    /// <summary>
    /// Gets or sets collection of dimension styles
    /// </summary>
    public StringCollection DimensionStyles { get; set; }

    /// <summary>
    /// Gets or sets collection of multileader styles
    /// </summary>
    public StringCollection MLeaderStyles { get; set; }

    /// <summary>
    /// Gets or sets collection of text styles
    /// </summary>
    public StringCollection TextStyles { get; set; }

    /// <summary>
    /// Gets or sets collection of Layer Names
    /// </summary>
    public StringCollection LayerNames { get; set; }

    /// <summary>
    /// Gets or sets the layer mapping
    /// </summary>
    public Dictionary<string, string> layerMappingDic { get; set; }

    
    /// <summary>
    /// Gets or sets whether use layer as model
    /// </summary>
    public bool BeUseLayerAsModel
    { get; set; }

    /// <summary>
    /// Gets or sets dimension style
    /// </summary>
    public string DimensionStyle { get; set; }

    
    /// <summary>
    /// Gets or sets text style
    /// </summary>
    public string TextStyle { get; set; }

    /// <summary>
    /// Gets or sets mleader style
    /// </summary>
    public string LeaderStyle { get; set; }

    #endregion

    //-------------------------------------------------------------------------
    #region Private properties

    /// <summary>
    /// Ortho Configuration definition
    /// </summary>
    private OrthoConfigDefinition? m_configDef;

    /// <summary>
    /// This stays false (imperial) when there is no current project or no piping part.
    /// </summary>
    bool IsMetric;

    #endregion
    public OrthoThemeContext(OrthoConfigDefinition def)
    {
      // The project unit is read before the config is applied.
      InitializeProjectUnit();
      Initialize(def);
    }

    // Get the current project unit.
    // true -- metric, false -- imperial
    private void InitializeProjectUnit()
    {
      // Identify whether it is in metric or imperial
      ProjectManager.PlantProject? proj = PlantApplication.CurrentProject;
      if (proj == null)
        return;

      // The "Piping" part must actually be a PipingProject. Otherwise the unit is left at its
      // default.
      P3dProjectParts.PipingProject? piping =
          proj.ProjectParts["Piping"] as P3dProjectParts.PipingProject;
      if (piping == null)
        return;

      // Any units type other than Imperial counts as metric.
      if (piping.ProjectUnitsType == ProjectManager.ProjectUnitsType.Imperial)
      {
        IsMetric = false;
      }
      else
      {
        IsMetric = true;
      }
    }

    //-------------------------------------------------------------------------
    private void Initialize(OrthoConfigDefinition def)
    {
      // The collections are always created, even when def is null. In that case the style names
      // stay null because InitializeDefaultTheme returns early.
      m_configDef = def;
      DimensionStyles = new();
      MLeaderStyles = new();
      TextStyles = new();
      LayerNames = new();
      layerMappingDic = new();
      GetStylesNames();
      InitializeDefaultTheme();
      InitializeDefaultLayerMapping();
    }

    //-------------------------------------------------------------------------
    private void InitializeDefaultTheme()
    {
      if (m_configDef == null)
        return;

      

      OrthoThemeContextStyle ts = m_configDef.DefaultTheme.ThemeContext ?? new OrthoThemeContextStyle();
      DimensionStyle = ts.DimensionStyle;
      TextStyle = ts.TextStyle;
      LeaderStyle = ts.MultileaderStyle;
    }

    //-------------------------------------------------------------------------
    private void InitializeDefaultLayerMapping()
    {

      if (m_configDef == null)
        return;

      // Clearing first lets a repeated call rebuild the mapping from the config alone.
      layerMappingDic.Clear();

      if (m_configDef.DefaultTheme.Symbols?.LayerSchemes != null)
      foreach (OrthoSymbolLayerScheme s in m_configDef.DefaultTheme.Symbols.LayerSchemes)
      {   
        // If several schemes share a name, the last one read wins.
        if (this.layerMappingDic.Keys.Contains(s.Name))
        {
          this.layerMappingDic[s.Name] = s.LayerName;
        }
        else
        {
          layerMappingDic.Add(s.Name, s.LayerName);
        }
      }

      this.BeUseLayerAsModel = m_configDef.DefaultTheme.BeUseLayerAsModel;
      
    }
  }
}
