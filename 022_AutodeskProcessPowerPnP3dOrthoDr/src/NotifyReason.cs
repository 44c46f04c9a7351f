/*
 * Declares the notification reasons and the handler delegate that receives NotifyPMEventArgs.
 */
namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
  public enum NotifyReason
  {
    DwgCreation,
    ViewCreation,
    ViewValidate,
    ViewUpdate
  }

  public delegate void NotifyPMEventHandler(object sender, NotifyPMEventArgs args);
}
