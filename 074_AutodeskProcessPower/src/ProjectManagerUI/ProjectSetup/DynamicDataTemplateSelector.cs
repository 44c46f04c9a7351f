/*
 * Template selector adding nothing to DataTemplateSelector, so it keeps the base behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class DynamicDataTemplateSelector : DataTemplateSelector
    {
    }

}
