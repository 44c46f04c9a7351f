/*
 * Shows the MHT export options dialog on a cloned copy of the options. The caller's object
 * receives the edited values through Assign only when the dialog returns OK. The dialog lines come
 * from the base controller's line controllers plus a trailing separator, and the form caption is
 * the localized text for CaptionStringId.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Localization;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraPrinting.Native.ExportOptionsControllers;
using DevExpress.XtraPrinting.Native.Lines;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ReportCreator
{
    class MhtExportOptionsControllerEx : MhtExportOptionsController
    {
        /// <summary>
        /// Declared with new, so it hides the base method: a call through an
        /// MhtExportOptionsController reference still runs the base dialog.
        /// </summary>
        public new DialogResult ShowOptionsDialog(MhtExportOptions options)
        {
            PrintingSystem ps = new PrintingSystem();
            ExportOptionsBase clonedOptions = ExportOptionsHelper.CloneOptions(options);
            List<BaseLineController> controllers = new List<BaseLineController>();
            List<ExportOptionKind> optionsInfo = new List<ExportOptionKind>();
            //get custom options info
            CollectLineControllers(clonedOptions, optionsInfo, controllers);
            AddSeparatorToList(controllers);
            BaseLine[] lines = Array.ConvertAll(BaseLineController.GetLines(
                  controllers.ToArray(), new LineFactory()), line => (BaseLine)line);
            DialogResult result = DialogRunner.ShowDialog(
                new LinesForm(lines, null, PreviewLocalizer.GetString(CaptionStringId))
                );
            if (result == DialogResult.OK)
            {
                options.Assign(clonedOptions);
            }
            return result;
        }
    }
}
