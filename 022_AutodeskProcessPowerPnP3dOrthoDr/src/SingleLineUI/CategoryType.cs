/*
 * Declares five category values, All through Sizes, with no behavior attached.
 */
namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI
{
  public enum CategoryType
  {
    All,
    LineNumbers,
    Properties,
    Selection,
    Sizes
  }
}
