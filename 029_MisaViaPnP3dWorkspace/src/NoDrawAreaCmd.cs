/*
 * Ribbon command that queues the isometric draw-area command with option _N, unless the block
 * editor is open.
 */
namespace MisaVia.PnP3dWorkspace
{
    using Autodesk.ProcessPower.PnP3dIsoUI;

    public class NoDrawAreaCmd : IsoCommand
    {
        public override void Execute(object parameter)
        {
            if (Utils.IsInBlockEditor())
                return;

            // The caller source is set before queuing so the command sees the iso editor as its
            // caller.
            Autodesk.ProcessPower.PnP3dIsoUI.Commands.invoker = Autodesk.ProcessPower.PnP3dIsoUI.Commands.InvokerSource.FromISOEDITOR;
            Utils.SendStringToExecute("\x03\x03" + "_.PLANTISOTBDRAWAREA _N" + "\n", null, Utils.SenderType.Ribbon);
        }
    }
}
