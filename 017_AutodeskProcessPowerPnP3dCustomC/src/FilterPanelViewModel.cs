/*
 * Declares a callback type for non-column filter changes that carries a nullable flag.
 */
namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{

    public delegate void NonColumnFilterChanged(bool? changed);
}
