using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnP3dPipeRoutingUI
{
    public static partial class P3dTagInvokeUtil
    {
        /// <summary>
        /// Asks for a new line number and adds a line group with it (a P3dLineGroup row of the piping part, Tag and
        /// Number, other columns from the table's template values); with bSetCurrent it becomes the current line
        /// number. False when cancelled, empty, already a line group's number, or without a piping part.
        /// </summary>
        public static bool acppAssignLineNumberTag(bool bSetCurrent, string defaultTag)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ProjectManager.Project part = PlantApplication.ProjectPart("Piping");
            DataLinksManager dlm = part == null ? null : part.DataLinksManager;
            if (doc == null || dlm == null)
                return false;
            PnPDatabase db = dlm.GetPnPDatabase();
            PnPTable table = db.Tables["P3dLineGroup"];
            if (table == null)
                return false;
            PromptStringOptions options = new PromptStringOptions("\nNew line number") { AllowSpaces = false };
            if (!string.IsNullOrEmpty(defaultTag))
                options.DefaultValue = defaultTag;
            PromptResult result = doc.Editor.GetString(options);
            string tag = result.Status == PromptStatus.OK ? result.StringResult.Trim() : null;
            if (string.IsNullOrEmpty(tag))
                return false;
            foreach (PnPRow existing in table.Select())
                if (table.AllColumns.Contains("Tag") && string.Equals(Convert.ToString(existing["Tag"]), tag, StringComparison.Ordinal))
                {
                    doc.Editor.WriteMessage("\nLine number " + tag + " exists already.");
                    return false;
                }
            db.StartTransaction();
            PnPRow row = table.NewRow();
            foreach (PnPColumn column in table.AllColumns)
            {
                string value = table.GetColumnAttribute(column.Name, "value");
                if (!string.IsNullOrEmpty(value))
                    row[column] = value;
            }
            foreach (string name in new[] { "Tag", "Number" })
                if (table.AllColumns.Contains(name))
                    row[name] = tag;
            table.Rows.Add(row);
            db.CommitTransaction();
            if (bSetCurrent)
                new P3dUI.UISettings().CurrentLineNumber = tag;
            return true;
        }
    }
}
