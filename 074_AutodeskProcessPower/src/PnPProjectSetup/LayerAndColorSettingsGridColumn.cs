namespace Autodesk.ProcessPower.PnPProjectSetup
{
  /// <summary>The columns of the layer and colour page's colour grid: the property value and its colour.</summary>
  internal static class LayerAndColorSettingsGridColumn
  {
    public const int COLUMN_PIPESIZE = 0;
    public const int COLUMN_COLOR = 1;
  }
}
