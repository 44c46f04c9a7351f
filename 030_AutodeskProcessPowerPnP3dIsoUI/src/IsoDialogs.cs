using System.Collections.Generic;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    /// <summary>The iso dialogs Commands sets up and shows (WPF windows), with the lines they list.</summary>
    internal static class IsoDialogs
    {
        private static SelectQuickIso s_selectQuickIso;
        private static ProductionIsoCreate s_productionIso;
        private static ExportPCF s_exportPcf;
        private static PCFtoIsoDlg s_pcfToIso;
        private static List<string> s_lines = new List<string>();
        private static List<string> s_checkedLines = new List<string>();
        private static bool s_filterChecked;

        public static void CreateSelectQuickIso() => s_selectQuickIso = new SelectQuickIso();

        public static void CreateProductionIso() => s_productionIso = new ProductionIsoCreate();

        public static void CreateExportPcf() => s_exportPcf = new ExportPCF();

        public static void SetLines(List<string> lines)
        {
            s_lines = lines ?? new List<string>();
            s_selectQuickIso?.setFullLines(s_lines);
            s_productionIso?.setFullLines(s_lines);
            s_exportPcf?.setFullLines(s_lines);
        }

        public static void SetCheckedLines(List<string> lines)
        {
            s_checkedLines = (lines ?? new List<string>()).Select(l => l.Split(';')[0]).ToList();
            s_selectQuickIso?.setCheckedListBox_Lines(s_checkedLines);
            s_productionIso?.setCheckedListBox_Lines(s_checkedLines);
            s_exportPcf?.setCheckedListBox_Lines(s_checkedLines);
        }

        public static void SetFilterChecked(bool filterChecked)
        {
            s_filterChecked = filterChecked;
            s_selectQuickIso?.setFilterOnlyChecked(filterChecked);
            s_productionIso?.setFilterOnlyChecked(filterChecked);
            s_exportPcf?.setFilterOnlyChecked(filterChecked);
        }

        public static void SetIsoTypes()
        {
            string[] isoTypes = PnPIsoFilePathsManager.GetIsoTypes() ?? new string[0];
            string current = ISOUIUtils.GetCurrentIsoStyle();
            s_productionIso?.setAvailableIsoTypes(isoTypes);
            s_pcfToIso?.setAvailableIsoTypes(isoTypes);
            if (!string.IsNullOrEmpty(current))
            {
                s_productionIso?.setSelectedIsoType(current);
                s_pcfToIso?.setSelectedIsoType(current);
            }
        }

        public static void ShowQuickIsoByLineNumber()
        {
            if (s_selectQuickIso == null)
                CreateSelectQuickIso();
            while (Application.ShowModalWindow(s_selectQuickIso) == true)
            {
                IsoUserSettings.PipelinesNames = s_selectQuickIso.SelectedLines;
                IsoUserSettings.PipelinesPnPIDs = s_selectQuickIso.SelectedLines.Select(l => LineId(l) ?? l).ToList();
                var create = new QuickIsoCreate();
                create.setAvailableIsoTypes(PnPIsoFilePathsManager.GetIsoTypes() ?? new string[0]);
                string current = ISOUIUtils.GetCurrentIsoStyle();
                if (!string.IsNullOrEmpty(current))
                    create.setSelectedIsoType(current);
                create.setLabelSelectedLines(string.Join(", ", IsoUserSettings.PipelinesNames));
                Application.ShowModalWindow(create);
                if (!create.UserReselect)
                    break;
                CreateSelectQuickIso();
                SetLines(s_lines);
                SetCheckedLines(s_checkedLines);
                SetFilterChecked(s_filterChecked);
            }
            s_selectQuickIso = null;
        }

        public static void ShowProductionIso()
        {
            if (s_productionIso == null)
                CreateProductionIso();
            Application.ShowModalWindow(s_productionIso);
            s_productionIso = null;
        }

        public static void ShowExportPcf()
        {
            if (s_exportPcf == null)
                CreateExportPcf();
            Application.ShowModalWindow(s_exportPcf);
            s_exportPcf = null;
        }

        public static void ShowPcfToIso()
        {
            s_pcfToIso = new PCFtoIsoDlg();
            SetIsoTypes();
            Application.ShowModalWindow(s_pcfToIso);
            s_pcfToIso = null;
        }

        public static void ShowAllLines() => s_selectQuickIso?.setFullLines(s_lines);

        public static void ShowLinesOf(List<string> lineNumbers) =>
            s_selectQuickIso?.setFullLines(s_lines.Where(l => lineNumbers.Contains(l.Split(';')[0])).ToList());

        private static string LineId(string lineName)
        {
            string entry = s_lines.FirstOrDefault(l => l.Split(';')[0] == lineName);
            string[] parts = entry?.Split(';');
            return parts != null && parts.Length > 1 && parts[1].Length > 0 ? parts[1] : null;
        }
    }
}
