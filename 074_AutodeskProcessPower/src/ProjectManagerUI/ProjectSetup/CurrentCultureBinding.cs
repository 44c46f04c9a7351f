using System.Globalization;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    // XAML extension that sets the ConverterCulture to whatever the current culture in the app is so you can just use it like a regular binding
    public class CurrentCultureBinding : Binding
    {
        public CurrentCultureBinding()
        {
            // The culture is captured when the binding is constructed. A later change to
            // CurrentCulture doesn't reach it.
            ConverterCulture = CultureInfo.CurrentCulture;
        }
    }
}
