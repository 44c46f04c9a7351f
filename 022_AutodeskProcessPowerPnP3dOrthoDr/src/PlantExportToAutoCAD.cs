/*
 * Declares an internal class that has only an empty constructor.
 */
namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
  internal class PlantExportToAutoCAD
  {
    public PlantExportToAutoCAD()
    {
    }
  }
}
