/*
 * Copies P&ID asset styles by name from one drawing database to another with
 * ProjectSymbolStyleUtils.CopyStyle and checks what the copy holds, and checks that renaming a
 * style re-keys its entry in the styles dictionary. Each database is read from a temporary drawing
 * text that starts with the Autodesk_PNP dictionary and its PNP_STYLES child.
 */
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.Styles;
using Xunit;

namespace PnIDObjects.Tests
{
    public class StyleCopyTests
    {
        private const string Dictionaries =
            "DBDictionary handle=40 key=Autodesk_PNP\n" +
            "DBDictionary handle=42 owner=40 key=PNP_STYLES\n";

        private static Database Read(string text)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
            File.WriteAllText(file, text);
            var db = new Database(false, true);
            db.ReadDwgFile(file, FileOpenMode.OpenForReadAndAllShare, false, null);
            return db;
        }

        [Fact]
        public void CopiedStyleTakesTheTargetsNozzleStyleOfTheSameName()
        {
            Database source = Read(Dictionaries +
                "AcPpAssetStyle handle=50 owner=42 key=Nozzle name=Nozzle class=Nozzle\n" +
                "AcPpAssetStyle handle=51 owner=42 key=Tank name=Tank class=Tank join=EndLine autonozzle=true nozzlestyle=#50 scalefactor=3\n");
            // Source Tank (51) points its nozzle style at source Nozzle 50, while the target has
            // its own Nozzle at handle 60.
            Database target = Read(Dictionaries + "AcPpAssetStyle handle=60 owner=42 key=Nozzle name=Nozzle class=Nozzle\n");

            ObjectId copyId = ProjectSymbolStyleUtils.CopyStyle("Tank", false, source, target);

            using (Transaction tr = target.TransactionManager.StartTransaction())
            {
                var copy = (AssetStyle)tr.GetObject(copyId, OpenMode.ForRead);
                Assert.Equal("Tank", copy.ClassName);
                Assert.Equal(3, copy.ScaleFactor);
                Assert.True(copy.AutoNozzle);
                // The copied Tank's nozzle style is the target's Nozzle 60, matched by name, not
                // source Nozzle 50.
                Assert.Equal(0x60, copy.AutoNozzleStyleId.Handle.Value);
                // The copy is filed in the target's styles dictionary under the key Tank.
                Assert.Equal(copyId, ((DBDictionary)tr.GetObject(DictionaryUtils.GetStylesDictionaryId(target, OpenMode.ForRead), OpenMode.ForRead)).GetAt("Tank"));
            }
            // A second copy of Tank gives a null id once the target holds Tank, and Pump, a name
            // the source lacks, gives a null id too.
            Assert.True(ProjectSymbolStyleUtils.CopyStyle("Tank", false, source, target).IsNull);
            Assert.True(ProjectSymbolStyleUtils.CopyStyle("Pump", false, source, target).IsNull);
        }

        [Fact]
        public void CopiedStyleKeepsItsColorAndSymbolPath()
        {
            Database source = Read(Dictionaries +
                "AcPpAssetStyle handle=51 owner=42 key=Tank name=Tank class=Tank symbol=TANK symbolpath=Symbols.dwg colormethod=195 colorindex=3\n");
            Database target = Read(Dictionaries);

            ObjectId copyId = ProjectSymbolStyleUtils.CopyStyle("Tank", false, source, target);

            using (Transaction tr = target.TransactionManager.StartTransaction())
            {
                var copy = (AssetStyle)tr.GetObject(copyId, OpenMode.ForRead);
                Assert.Equal("Symbols.dwg", copy.SymbolPath);
                // The color index 3 from the source text survives the copy, along with the symbol
                // path.
                Assert.Equal(3, copy.Color.ColorIndex);
            }
        }

        [Fact]
        public void RenamedStyleIsFiledUnderItsNewName()
        {
            Database db = Read(Dictionaries + "AcPpAssetStyle handle=50 owner=42 key=Tank name=Tank class=Tank\n");
            ObjectId dictId = DictionaryUtils.GetStylesDictionaryId(db, OpenMode.ForRead);

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var dictionary = (DBDictionary)tr.GetObject(dictId, OpenMode.ForRead);
                ((Style)tr.GetObject(dictionary.GetAt("Tank"), OpenMode.ForWrite)).Name = "tmp0";
                tr.Commit();
            }

            // A new transaction reads the committed rename: the Tank key is gone and the style is
            // found under tmp0.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var dictionary = (DBDictionary)tr.GetObject(dictId, OpenMode.ForRead);
                Assert.False(dictionary.Contains("Tank"));
                Assert.Equal("tmp0", ((Style)tr.GetObject(dictionary.GetAt("tmp0"), OpenMode.ForRead)).Name);
            }
        }
    }
}
