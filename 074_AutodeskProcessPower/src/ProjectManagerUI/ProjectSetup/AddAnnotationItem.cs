/*
 * Add-dialog result that also records which annotation scheme type it is for.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class AddAnnotationItem : AddDialogItem
    {
        public AnnotationSchemeType AnnotationType { get; set; }
    }
}
