using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>Whether an ortho view is being edited (system variable PLANTORTHOEDITING).</summary>
    public enum OrthoEditState : short
    {
        NOORTHOEDIT = 0,
    }

    /// <summary>The helpers the workspace ribbon calls: the current view type, scale lists, the temporary ortho drawing.</summary>
    public static partial class UIUtils
    {
        /// <summary>The view type that takes the drawing's current view.</summary>
        public const string s_CurrentView = "Current";

        public static bool IsDoubleEqual(double value1, double value2)
        {
            return Math.Abs(value1 - value2) < 1e-9;
        }

        /// <summary>The scales offered, largest first (the same list for metric and imperial projects).</summary>
        public static void GetSortedStyleAnnotationScaleList(ref List<AnnotationScale> scaleList, bool isMetric)
        {
            GetScaleList(null, out List<AnnotationScale> scales);
            scaleList = scales.OrderByDescending(s => s.Scale).ToList();
        }

        /// <summary>The names of the scales offered in the active drawing.</summary>
        public static void GetAllScaleNamesFromDrawing(ref StringCollection scaleNames)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            GetScaleList(doc == null ? null : doc.Database, out List<AnnotationScale> scales);
            scaleNames = new StringCollection();
            foreach (AnnotationScale scale in scales)
                scaleNames.Add(scale.Name);
        }

        /// <summary>The scale of that name among the scales offered (the ortho part's); null when none has it.</summary>
        public static void GetAnnotationScaleFromName(string name, ProjectManager.Project orthoPart, out AnnotationScale annotationScale)
        {
            annotationScale = GetAnnotationScaleFromName(name);
        }

        /// <summary>Whether the name holds a character names may not: wild cards and the host's symbol-name separators.</summary>
        public static bool HasSpecialCharacters(string name)
        {
            return name != null && name.IndexOfAny("<>/\\\":;?*|,=`".ToCharArray()) >= 0;
        }

        /// <summary>The temporary drawing the current ortho view is edited in; empty without one.</summary>
        public static void GetTempOrthoDWG(ref string tempOrthoDwg)
        {
            PlantOrthoView view = Commands.OrthoView;
            tempOrthoDwg = view == null ? string.Empty : view.TempFileName ?? string.Empty;
        }

        /// <summary>True while the active document is one of the current view's reference models (as while they are saved).</summary>
        public static bool IsDocActiveDuringRefModelsSave()
        {
            PlantOrthoView view = Commands.OrthoView;
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            if (view == null || doc == null || view.SelectedModels == null)
                return false;
            foreach (string model in view.SelectedModels)
                if (string.Equals(model, doc.Name, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }
    }
}
