/*
 * Two ortho ribbon commands. ChooseModelCommand reads the offsets and rotation held in the shared
 * PnPRibbonUI.orthoCubeControls and adds reference models to the current ortho view.
 * CancelOrthoCreationCommand abandons an ortho in progress. It clears the implied selection and
 * the ortho edit state, closes the ortho cube, makes the source drawing active again and then
 * closes the ortho view document.
 */
using System;
using Autodesk.Windows;
using Orth = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.ProcessPower.P3dUI;
using MisaVia.PnP3dWorkspace;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows;
using Orthodrawings = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.AutoCAD.Geometry;

namespace MisaVia.PnP3dWorkspace
{
    public class ChooseModelCommand : OrthoCommand
    {
        public override void Execute(object parameter)
        {
            // To insert 3D models into ortho drawing
            PlantOrthoView orthoView = Orth.Commands.OrthoView;

            // With no ortho view in progress the command does nothing.
            if (orthoView == null)
                return;

            // Add references
            OrthoCubeTextBoxData orthoCubeData = PnPRibbonUI.orthoCubeControls;

            // The three offset values become the X, Y and Z of one displacement vector; the
            // rotation is passed separately.
            orthoView.AddRefModels(new Vector3d(orthoCubeData.OffsetDistanceX, orthoCubeData.OffsetDistanceY, orthoCubeData.OffsetDistanceZ), orthoCubeData.OffsetRotation);
        }
    }

    public class CancelOrthoCreationCommand : OrthoCommand
    {
        public override void Execute(object parameter)
        {
            try
            {
                Document currentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (currentDoc != null)
                {
                    // A null id array is passed as the implied selection; any exception here is
                    // swallowed so the cancel still reaches the ortho cleanup below.
                    ObjectId[] oIds = null;
                    currentDoc.Editor.SetImpliedSelection(oIds);
                }
            }
            catch
            {
                // Do nothing;
            }

            // Clear Ortho editing state
            Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.SetOrthoEditing((short)Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.OrthoEditState.NOORTHOEDIT);
            Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedPostCommandPrompt();

            //Close the created Ortho
            Orthodrawings.PlantOrthoView view = Orth.Commands.OrthoView;

            if (view == null)
                return;

            PlantOrthoCube orthoCube = view.OrthoCube;
            if (orthoCube != null)
            {
                orthoCube.OnCloseDoc();
            }

            // Determine the document we need to switch back to
            string modelDwgName = view.Is2DWorkflow ? view.CurrentOrthoDwgName : view.Model3DName;

            // Names are compared ordinally, ignoring case, and the first match becomes active. If
            // none matches, the active document stays as it is and the view is still closed.
            foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                if (string.Compare(doc.Name, modelDwgName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
                    break;
                }
            }
            view.CloseOrthoViewDoc();
        }
    }
}
