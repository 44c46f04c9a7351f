/*
 * Tests the DwgViewList type, which is reached only through reflection. The type is loaded by its
 * assembly-qualified name, with errors thrown if it is missing. One test reads a drawing whose
 * Xrecord stores pairs of a view name (group code 1) and an entity handle (group code 330), then
 * reads views by name, by id and by zero-based index. The other test shows that GetViewList(db,
 * false) returns null when the drawing has no list, and that passing true creates one in the named
 * objects dictionary.
 */
using System;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace Drawings2d.Tests
{
    public class DwgViewListTests
    {
        private static readonly Type ViewListType = Type.GetType("Autodesk.ProcessPower.Drawings2d.DwgViewList, Autodesk.ProcessPower.Drawings2d", true);

        /// <summary>
        /// GetViewList is static, so it is invoked with a null target.
        /// </summary>
        private static object GetViewList(Database db, bool create) =>
            ViewListType.GetMethod("GetViewList").Invoke(null, new object[] { db, create });

        private static Database ReadDrawing(string text)
        {
            // The drawing text is written to a temporary file so that ReadDwgFile can load it.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
            File.WriteAllText(path, text);
            var db = new Database(false, true);
            db.ReadDwgFile(path, FileOpenMode.OpenForReadAndAllShare, true, null);
            return db;
        }

        [Fact]
        public void ViewsAreReadFromTheNamedObjectsDictionary()
        {
            Database db = ReadDrawing(
                "Line handle=2A start=0,0,0 end=1,0,0\n" +
                "Line handle=2B start=0,1,0 end=1,1,0\n" +
                "Xrecord key=DwgViewList data=1:Front data=330:#2A data=1:Top data=330:#2B\n");
            db.TryGetObjectId(new Handle(0x2A), out ObjectId front);
            db.TryGetObjectId(new Handle(0x2B), out ObjectId top);
            object viewList = GetViewList(db, false);

            Assert.Equal(top, ViewListType.GetMethod("get_Viewport").Invoke(viewList, new object[] { "Top" }));
            // A view name that is not in the list gives ObjectId.Null rather than an exception.
            Assert.Equal(ObjectId.Null, ViewListType.GetMethod("get_Viewport").Invoke(viewList, new object[] { "Side" }));
            Assert.Equal("Front", ViewListType.GetProperty("ViewName").GetValue(viewList, new object[] { front }));
            Assert.Equal(2u, ViewListType.GetProperty("NumViews").GetValue(viewList));
            // The array holds GetView's two out arguments, and reflection writes their values back
            // into it. Index 1 is the second view, Top.
            object[] args = { 1u, null, ObjectId.Null };
            Assert.True((bool)ViewListType.GetMethod("GetView").Invoke(viewList, args));
            Assert.Equal("Top", args[1]);
            Assert.Equal(top, args[2]);
            args = new object[] { 2u, "x", top };
            // With two views, index 2 is out of range: GetView returns false and sets the name to
            // null.
            Assert.False((bool)ViewListType.GetMethod("GetView").Invoke(viewList, args));
            Assert.Null(args[1]);
        }

        [Fact]
        public void MissingListIsCreatedOnlyOnRequest()
        {
            var db = new Database(true, true);
            Assert.Null(GetViewList(db, false));

            object created = GetViewList(db, true);

            Assert.NotNull(created);
            Assert.Equal(0u, ViewListType.GetProperty("NumViews").GetValue(created));
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                Assert.True(nod.Contains("DwgViewList"));
                tr.Commit();
            }
        }
    }
}
