using System.Security.Permissions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using msclr.interop;
using Autodesk.ProcessPower.Exceptions;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.Styles;

namespace Autodesk.ProcessPower.PnIDObjects
{
    /// <summary>
    /// Copies the project's symbol styles between drawings.
    /// </summary>
    public partial class ProjectSymbolStyleUtils
    {
        /// <summary>
        /// Copies the graphical (or, with bAnno, annotation) style of that name from sourceDb's style dictionary into
        /// targetDb's. The styles it names (nozzle, flow arrow) are taken by name from the target's styles. Returns the
        /// copy's id, or the null id when the source has no such style or the target already has one.
        /// </summary>
        public static unsafe ObjectId CopyStyle(string name, bool bAnno, Database sourceDb, Database targetDb)
        {
            ObjectId sourceDictId = bAnno ? DictionaryUtils.GetAnnotationStylesDictionaryId(sourceDb, OpenMode.ForRead)
                                          : DictionaryUtils.GetStylesDictionaryId(sourceDb, OpenMode.ForRead);
            if (sourceDictId.IsNull)
                return ObjectId.Null;
            ObjectId targetDictId = bAnno ? DictionaryUtils.GetAnnotationStylesDictionaryId(targetDb, OpenMode.ForWrite)
                                          : DictionaryUtils.GetStylesDictionaryId(targetDb, OpenMode.ForWrite);
            using (Transaction tSource = sourceDb.TransactionManager.StartOpenCloseTransaction())
            using (Transaction tTarget = targetDb.TransactionManager.StartTransaction())
            {
                DBDictionary sourceDict = (DBDictionary)tSource.GetObject(sourceDictId, OpenMode.ForRead);
                DBDictionary targetDict = (DBDictionary)tTarget.GetObject(targetDictId, OpenMode.ForWrite);
                if (!sourceDict.Contains(name) || targetDict.Contains(name))
                    return ObjectId.Null;
                Style source = tSource.GetObject(sourceDict.GetAt(name), OpenMode.ForRead) as Style;
                if (source == null)
                    return ObjectId.Null;

                global::AcPpStyle* native = global::Module1.CloneStyle(source.GetImpObj());
                Style copy = (Style)System.Activator.CreateInstance(source.GetType(),
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
                    new object[] { (System.IntPtr)native, true }, null);
                if (copy is AssetStyle assetStyle)
                    assetStyle.GetImpObj()->AutoNozzleStyleId = global::Module1.ToNativeId(StyleInTarget(tSource, assetStyle.AutoNozzleStyleId, tTarget, targetDb));
                if (copy is LineStyle lineStyle)
                {
                    lineStyle.GetImpObj()->FlowArrowStyleId = global::Module1.ToNativeId(StyleInTarget(tSource, lineStyle.FlowArrowStyleId, tTarget, targetDb));
                    lineStyle.GetImpObj()->MlineStyleId = global::Module1.ToNativeId(ObjectId.Null);
                }
                ObjectId id = targetDict.SetAt(name, copy);
                tTarget.AddNewlyCreatedDBObject(copy, true);
                tTarget.Commit();
                return id;
            }
        }

        /// <summary>The target's graphical style with the name of the source's style (null when none).</summary>
        private static ObjectId StyleInTarget(Transaction tSource, ObjectId sourceStyleId, Transaction tTarget, Database targetDb)
        {
            if (sourceStyleId.IsNull)
                return ObjectId.Null;
            Style style = tSource.GetObject(sourceStyleId, OpenMode.ForRead) as Style;
            ObjectId dictId = DictionaryUtils.GetStylesDictionaryId(targetDb, OpenMode.ForRead);
            if (style == null || dictId.IsNull)
                return ObjectId.Null;
            DBDictionary dict = (DBDictionary)tTarget.GetObject(dictId, OpenMode.ForRead);
            return dict.Contains(style.Name) ? dict.GetAt(style.Name) : ObjectId.Null;
        }
    }
}
