/*
 * A Binding that gives its converters the current culture, captured once when the binding is
 * created.
 */
using System.Globalization;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    public class CurrentCultureBinding : Binding
    {
       public CurrentCultureBinding()
        {
            ConverterCulture = CultureInfo.CurrentCulture;
        }
    }
}
