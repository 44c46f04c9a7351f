/*
 * Two WPF template selectors choose which named DataTemplate the add dialog shows for a bound
 * AddDialogData: StandardSelector for the standard tab and AdvancedSeletor for the advanced tab.
 * Both look up the template key with FindResource on the container element. That lookup searches
 * the element's own resources, then its ancestors', then the application's. A key that is not
 * found throws instead of returning null. A null result means the selector picks no template.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Data selector for standard add dialog.
    /// </summary>
    public class StandardSelector : DataTemplateSelector
    {
        /// <summary>
        /// Select data template depends on add dialog data type.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            DataTemplate template = null;

            if (item == null)
            {
                return template;
            }

            // FindResource exists only on FrameworkElement, so any other container returns null
            // and skips the lookup.
            if (!(container is FrameworkElement frameworkElement))
            {
                return template;
            }

            if (!(item is AddDialogData data))
            {
                return template;
            }

            // DialogType is checked before the runtime type, so an AddAnnotationData whose
            // DialogType is Dimenssion still gets the dimension template.
            if (data.DialogType == DialogType.Dimenssion)
            {
                template = (DataTemplate)frameworkElement.FindResource("dimenssionStandard");
            }
            else if (item is AddAnnotationData annotationDialog)
            {
                // Any other annotation scheme, or an AddDialogData that is not annotation data and
                // not a dimension, leaves the template null.
                if (annotationDialog.AnnotationSchemeType == AnnotationSchemeType.PipingText)
                {
                    template = (DataTemplate)frameworkElement.FindResource("annotationStandardPiping");
                }
                else if (annotationDialog.AnnotationSchemeType == AnnotationSchemeType.PropertyChange)
                {
                    template = (DataTemplate)frameworkElement.FindResource("annotationStandardProperty");
                }
            }

            return template;
        }
    }

    /// <summary>
    /// Data selector for Advanced add dialog template.
    /// </summary>
    public class AdvancedSeletor : DataTemplateSelector
    {
        /// <summary>
        /// Select data template according to dialog type
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            DataTemplate template = null;

            FrameworkElement frameworkElement = container as FrameworkElement;

            if (frameworkElement == null)
            {
                return template;
            }

            AddDialogData data = item as AddDialogData;
            // A null item also ends up here, because the as-cast gives null, so no separate null
            // check is needed.
            if (data == null)
            {
                return template;
            }

            if (data.DialogType == DialogType.Dimenssion)
            {
                template = (DataTemplate)frameworkElement.FindResource("dimenssionAdvanced");
            }
            else
            {
                // Every dialog type other than Dimenssion gets the annotation template here, with
                // no check on the runtime type or scheme as the standard selector has.
                template = (DataTemplate)frameworkElement.FindResource("annotationAdvanced");
            }

            return template;
        }
    }
}
