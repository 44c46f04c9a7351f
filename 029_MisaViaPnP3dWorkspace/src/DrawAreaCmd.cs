/*
 * Ribbon command that runs the isometric draw-area command in the active document, adding option
 * _R when the isometric commands report that a draw area already exists.
 */
using adWin = Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.AutoCAD.ApplicationServices.Core;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace MisaVia.PnP3dWorkspace
{
    public class DrawAreaCmd : IsoCommand
    {
        public override void Execute(object parameter)
        {
            if (Utils.IsInBlockEditor())
                return;

            Commands.invoker = Commands.InvokerSource.FromISOEDITOR;

            Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
            // With no active document there is nothing to send the command to, so it returns.
            if (null == doc)
                return;

            // The existence flag chooses between the plain command and the _R variant.
            if (Commands.m_doesDrawAreaExist == false)
                doc.SendStringToExecute("\x03\x03" + "_.PLANTISOTBDRAWAREA" + "\n", true, false, false);
            else
                doc.SendStringToExecute("\x03\x03" + "_.PLANTISOTBDRAWAREA" + " _R" + "\n", true, false, false);
        }
    }
}
