using System;
using System.Collections.Specialized;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.PnP3dPipeRoutingUI
{
    /// <summary>Plant tags of placed parts.</summary>
    public static partial class P3dTagInvokeUtil
    {
        /// <summary>Whether the equipment's tag in the drawing differs from the tag it had before (a new tag was given).</summary>
        public static bool checkTag(ObjectId id, string oldTag)
        {
            if (id.IsNull)
                return false;
            using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Equipment equipment = tr.GetObject(id, OpenMode.ForRead) as Equipment;
                return equipment != null && !string.Equals(equipment.Tag ?? string.Empty, oldTag ?? string.Empty, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Gives the part a tag no other part has: the old tag (or the part's Tag property) when it is free, else the
        /// first free "PartType-n". False only when no part type is given.
        /// </summary>
        public static bool acppAssignPlantTag(string partType, PropertyList partProps, string oldTag, ref string newTag, StringCollection existingTags)
        {
            if (string.IsNullOrEmpty(partType))
                return false;
            string wanted = !string.IsNullOrEmpty(oldTag) ? oldTag : partProps?["Tag"]?.Value;
            if (!string.IsNullOrEmpty(wanted) && (existingTags == null || !existingTags.Contains(wanted)))
            {
                newTag = wanted;
                return true;
            }
            int n = 1;
            while (existingTags != null && existingTags.Contains(partType + "-" + n))
                n++;
            newTag = partType + "-" + n;
            return true;
        }

        /// <summary>
        /// Asks for a new tag of the piping part's row (the data manager's tag cell) and gives it to the row's Tag property;
        /// false when no tag is answered or another row of the row's table already has it.
        /// </summary>
        public static bool acppAssignPlantTag(int rowId)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            ProjectManager.Project part = PlantApplication.ProjectPart("Piping");
            if (doc == null || part == null)
                return false;
            PromptResult answer = doc.Editor.GetString("\nEnter tag: ");
            if (answer.Status != PromptStatus.OK || string.IsNullOrEmpty(answer.StringResult))
                return false;
            DataLinksManager dlm = part.DataLinksManager;
            PnPRow row = dlm.GetPnPDatabase().GetRow(rowId);
            if (row == null || !row.Table.AllColumns.Contains("Tag"))
                return false;
            if (row.Table.Select(string.Format("Tag={0} AND {1}<>{2}", PnPDatabase.ToSQLLiteral(answer.StringResult), PnPDatabase.PnPID, rowId)).Length > 0)
            {
                doc.Editor.WriteMessage("\nThe tag " + answer.StringResult + " is already in use.");
                return false;
            }
            dlm.SetProperties(rowId, new StringCollection { "Tag" }, new StringCollection { answer.StringResult });
            return true;
        }
    }
}
