// Stands in for DevExpress.XtraPrinting.Native.ExportOptionsControllers.ExportOptionsControllerBase
// (DevExpress is not served): gathers the lines of an export options dialog, one per setting of
// the options.
using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.XtraPrinting.Localization;
using DevExpress.XtraPrinting.Native.Lines;

namespace DevExpress.XtraPrinting.Native.ExportOptionsControllers
{
    public abstract class ExportOptionsControllerBase
    {
        /// <summary>The caption of this kind's options dialog.</summary>
        protected abstract PreviewStringId CaptionStringId { get; }

        public static void AddSeparatorToList(List<BaseLineController> controllers)
        {
            controllers.Add(new BaseLineController(null, null));
        }

        protected void CollectLineControllers(ExportOptionsBase options, List<ExportOptionKind> optionKinds, List<BaseLineController> controllers)
        {
            foreach (PropertyInfo property in options.GetType().GetProperties())
            {
                if (!property.CanWrite || !Enum.TryParse(property.Name, out ExportOptionKind kind))
                    continue;
                optionKinds.Add(kind);
                controllers.Add(new BaseLineController(options, property));
            }
        }
    }
}
