/*
 * Declares four change kinds (Added, Removed, Modified, None) and a handler delegate that takes a
 * sender and a PainterStyleEventArgs.
 */
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
    public enum PainterStyleOperation {Added, Removed, Modified, None} ;
    public delegate void PainterStyleModifiedEventHandler(object sender,
                                 PainterStyleEventArgs args);
}
