/*
 * Base ICommand for the ISO ribbon commands. CanExecute always returns true and Execute does
 * nothing, so subclasses override Execute to do their work. RaiseCanExecuteChanged lets callers
 * tell bound controls to ask CanExecute again, and CanIsoInfoCmdsBeExectued holds the shared
 * preconditions that subclasses check before sending a command.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.ComponentModel;
using System.Windows.Input;
using acAppSerVices= Autodesk.AutoCAD.ApplicationServices;
using AcEd = Autodesk.AutoCAD.EditorInput;
using acDbSerVices= Autodesk.AutoCAD.DatabaseServices;
using Pnp3dIsoUI = Autodesk.ProcessPower.PnP3dIsoUI;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// iso command. base class.
    /// </summary>
    public class IsoCommand : ICommand
    {
        #region ICommand implementation
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
        }
        #endregion

        /// <summary>
        /// Checks, in this order, that the current drawing is a piping drawing, that it has an
        /// entity, and that the block editor is not open. The first check that fails writes its
        /// message to the editor and returns false.
        /// </summary>
        protected bool CanIsoInfoCmdsBeExectued(AcEd.Editor editor)
        {
            if (!Utils.IsCurrentDrawingPiping())
            {
                editor.WriteMessage("\n" + Properties.Resources.IDS_ISO_WARNING_MSG_NOT_3D_DRAWING + "\n");
                return false;
            }

            if (!Autodesk.ProcessPower.PnP3dIsoUI.ISOUIUtils.DwgHasEntity())
            {
                editor.WriteMessage("\n" + Properties.Resources.IDS_ISO_WARNING_MSG_NO_ENTITY + "\n");
                return false;
            }

            if (Utils.IsInBlockEditor())
            {
                editor.WriteMessage("\n" + Properties.Resources.IDS_ISO_WARNING_NOT_ALLOWED_IN_BLOCKEDITOR + "\n");
                return false;
            }

            return true;
        }
    }
}
