// Stands in for DevExpress.XtraPrinting.Native.ExportOptionsHelper (DevExpress is not served).
using System;

namespace DevExpress.XtraPrinting.Native
{
    public static class ExportOptionsHelper
    {
        /// <summary>A new options object of the same kind holding the same settings.</summary>
        public static ExportOptionsBase CloneOptions(ExportOptionsBase options)
        {
            ExportOptionsBase clone = (ExportOptionsBase)Activator.CreateInstance(options.GetType());
            clone.Assign(options);
            return clone;
        }
    }
}
