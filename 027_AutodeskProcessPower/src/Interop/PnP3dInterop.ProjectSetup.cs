using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.ProjectManager;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>What the project setup's mapping and class pages (074) ask of both parts' classes.</summary>
    public partial class PnP3dInterop
    {
        /// <summary>The P&amp;ID class's properties (its columns but the system ones) with their display names.</summary>
        public static void GetPIDPropertiesForClass(string className, StringCollection propertyNames, StringCollection displayNames)
        {
            Project project = GetPIDProject();
            PnPDatabase db = project == null ? null : project.DataLinksManager.GetPnPDatabase();
            if (db == null || string.IsNullOrEmpty(className) || !db.Tables.Contains(className))
                return;
            AppStringTableReader reader = project.OwnerPlantProject.GetStringTableReader();
            foreach (PnPColumn column in db.Tables[className].AllColumns)
            {
                if (column.IsSystem)
                    continue;
                string displayName = column.Name;
                if (!reader.FindLocalizedString(AppStringTableReader.StringTableType.PID_CLASS_USER_NAME, className, column.Name, ref displayName) || string.IsNullOrEmpty(displayName))
                    displayName = column.Name;
                propertyNames.Add(column.Name);
                displayNames.Add(displayName);
            }
        }

        /// <summary>The P&amp;ID class's display name; the class name when it has none.</summary>
        public static string PIDClassDisplayName(string className)
        {
            Project project = GetPIDProject();
            string displayName = className;
            if (project == null || !project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.PID_CLASS_USER_NAME, className, ref displayName) || string.IsNullOrEmpty(displayName))
                return className;
            return displayName;
        }

        /// <summary>Whether objects of the P&amp;ID class carry a tag (the class has a Tag property).</summary>
        public static bool PIDClassHasTag(string className)
        {
            Project project = GetPIDProject();
            PnPDatabase db = project == null ? null : project.DataLinksManager.GetPnPDatabase();
            return db != null && !string.IsNullOrEmpty(className) && db.Tables.Contains(className) && db.Tables[className].AllColumns.Contains("Tag");
        }

        /// <summary>The block of the P&amp;ID class's graphical style in the drawing's styles; a null id when there is none.</summary>
        public static ObjectId GetPIDClassBlock(Database db, string className)
        {
            Project project = GetPIDProject();
            PnPDatabase pnpDb = project == null ? null : project.DataLinksManager.GetPnPDatabase();
            if (db == null || pnpDb == null || string.IsNullOrEmpty(className) || !pnpDb.Tables.Contains(className))
                return ObjectId.Null;
            string styleName = pnpDb.Tables[className].GetTableAttributeValue("GraphicalStyleName");
            ObjectId dictionaryId = DictionaryUtils.GetStylesDictionaryId(db, OpenMode.ForRead);
            if (string.IsNullOrEmpty(styleName) || dictionaryId.IsNull)
                return ObjectId.Null;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                DBDictionary styles = (DBDictionary)tr.GetObject(dictionaryId, OpenMode.ForRead);
                if (!styles.Contains(styleName))
                    return ObjectId.Null;
                Styles.Style style = tr.GetObject(styles.GetAt(styleName), OpenMode.ForRead) as Styles.Style;
                return style == null ? ObjectId.Null : style.BlockTableRecord;
            }
        }

        /// <summary>
        /// The properties of the 3D classes (each once, in the order met) with their display names; validationOnly tells for
        /// each whether it can only be compared, not written to the 3D object (read-only or calculated).
        /// </summary>
        public static void Get3dPropertiesForClasses(StringCollection classNames, StringCollection propertyNames, StringCollection displayNames, List<bool> validationOnly)
        {
            Project project = Get3dProject();
            PnPDatabase db = project == null ? null : project.DataLinksManager.GetPnPDatabase();
            if (db == null || classNames == null)
                return;
            foreach (string className in classNames)
            {
                if (string.IsNullOrEmpty(className) || !db.Tables.Contains(className))
                    continue;
                StringCollection names = new StringCollection();
                StringCollection classDisplayNames = new StringCollection();
                Get3dPropertiesForClass(className, names, classDisplayNames);
                for (int i = 0; i < names.Count; i++)
                {
                    if (propertyNames.Contains(names[i]))
                        continue;
                    PnPColumn column = db.Tables[className].AllColumns[names[i]];
                    propertyNames.Add(names[i]);
                    displayNames.Add(classDisplayNames[i]);
                    validationOnly.Add(column != null && (column.IsReadOnly || column.IsExpression));
                }
            }
        }

        /// <summary>The large preview image of the 3D class (Thumbnails/&lt;class&gt;_large.png, else its thumbnail); null when none.</summary>
        public static string GetLarge3dPreviewImage(string className)
        {
            return GetSizedPreviewImage(className, "_large");
        }

        public static string GetSmall3dPreviewImage(string className)
        {
            return GetSizedPreviewImage(className, "_small");
        }

        private static string GetSizedPreviewImage(string className, string suffix)
        {
            Project project = Get3dProject();
            if (project == null || string.IsNullOrEmpty(className))
                return null;
            string file = Path.Combine(project.ProjectDirectory, "Thumbnails", className + suffix + ".png");
            return File.Exists(file) ? file : GetThumbnail3dPreviewImage(className);
        }
    }
}
