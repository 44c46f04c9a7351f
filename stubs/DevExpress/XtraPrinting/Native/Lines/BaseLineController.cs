// Stands in for DevExpress.XtraPrinting.Native.Lines.BaseLineController (DevExpress is not
// served): what one line of an options dialog edits (a property of the options; none for a
// separator).
using System;
using System.Reflection;

namespace DevExpress.XtraPrinting.Native.Lines
{
    public class BaseLineController
    {
        public BaseLineController(object options, PropertyInfo property)
        {
            Options = options;
            Property = property;
        }

        public object Options { get; }

        public PropertyInfo Property { get; }

        public static ILine[] GetLines(BaseLineController[] controllers, LineFactoryBase factory)
        {
            return Array.ConvertAll(controllers, factory.CreateLine);
        }
    }
}
