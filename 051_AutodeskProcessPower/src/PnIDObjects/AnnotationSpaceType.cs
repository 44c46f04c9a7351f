/*
 * Names the two drawing spaces, model and paper, an annotation can occupy.
 */
namespace Autodesk.ProcessPower.PnIDObjects;

public enum AnnotationSpaceType
{
    ModelSpace = 0,
    PaperSpace = 1
}
