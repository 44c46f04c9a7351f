namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A picklist of plain values, which may be shared between the P&amp;ID and piping parts.</summary>
  public class PnPRegularPicklist : PnPPicklist
  {
  }

  /// <summary>A picklist whose values name symbols; its items are found by value.</summary>
  public class PnPSymbolPicklist : PnPPicklist
  {
    /// <summary>The item of this value, or null.</summary>
    public new PnPSymbolPicklistItem this[string value]
    {
      get { return this.OfType<PnPSymbolPicklistItem>().FirstOrDefault(x => string.Equals(x.Value, value, StringComparison.Ordinal)); }
    }
  }
}

namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class PnPPicklist
  {
    private string m_displayName;

    /// <summary>Whether the list is shared by the P&amp;ID and piping parts.</summary>
    public bool IsShared { get; set; }

    /// <summary>The name the list is shown under; its name until one is set.</summary>
    public string DisplayName
    {
      get { return m_displayName ?? Name; }
      set { m_displayName = value; }
    }

    /// <summary>The item of the value, or null.</summary>
    public PnPPicklistItem this[string value]
    {
      get { return this.FirstOrDefault(x => string.Equals(x.Value, value, StringComparison.Ordinal)); }
    }
  }
}
