/*
 * Writes a spec file, a data-file table and a library folder into a new folder, runs the CW-to-CSV
 * converter exe on them through ConverterRuns, and checks the tab-separated part table it
 * produces. The first case checks the log, the header, size filtering and text conversion. The
 * second checks that a row wider than the others does not disturb the rows read before it.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace SpecConverters.Tests
{
    public class CWtoCSVTests
    {
        const string Exe = "Autodesk.ProcessPower.PnP3dCWtoCSVConverter.exe";

        [Fact]
        public void SpecSectionsBecomePartTablesOfTheSizesInRange()
        {
            string dir = ConverterRuns.NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "lib", "LIB", "VLV"));
            // VLV150 points at the VLV subfolder and the file "gate", limited to sizes 1 to 4; the
            // table name GATE_VLV150_VLV joins the upper-cased file, the section and the
            // subfolder.
            File.WriteAllText(Path.Combine(dir, "test.spc"),
                "[INFORMATION]\nLIBRARYSUBDIRECTORY=LIB\n[NOTES]\nNOTE=SKIPPED\n[VLV150]\nDATAFILESUBDIRECTORY=VLV\nDATAFILENAME=gate\nSTARTSIZE=1\nENDSIZE=4\n");
            File.WriteAllText(Path.Combine(dir, "DataFile.tbl"), "[VLV]\nDESC=GATE%%D VALVE\nWIDTH=W\nHEIGHT=H\n");
            // Sizes 2, 3 and 6: only 2 and 3 fall in 1 to 4, so the table has a header plus two
            // rows, three lines in all.
            File.WriteAllText(Path.Combine(dir, "lib", "LIB", "VLV", "GATE.VLV"),
                ";; gate valves\n=SIZE WIDTH HEIGHT\n(HEADER)\n(2 10 20)\n(3 15.5 25)\n(6 30 40)\n");

            string output = ConverterRuns.Run(Exe, dir, "test.spc", "lib", "DataFile.tbl");

            string[] log = File.ReadAllLines(Path.Combine(output, "Migration_Log.txt"));
            Assert.EndsWith("SUCCESS", log[1]);
            string[] table = File.ReadAllLines(Path.Combine(output, "test", "DataTables", "GATE_VLV150_VLV.txt"));
            // TrimStart removes a U+FEFF byte order mark from the first line.
            Assert.Equal(new[] { "CLASS_NAME_DEF", "LIBRARYSUBDIRECTORY", "DATAFILESUBDIRECTORY", "DATAFILENAME", "STARTSIZE", "ENDSIZE", "DESC", "WIDTH", "HEIGHT" },
                table[0].TrimStart('\uFEFF').Split('\t'));
            Assert.Equal(3, table.Length);
            // The size-3 row: after the six spec columns, DESC shows %%D as a degree sign, and
            // WIDTH and HEIGHT hold 3 and 15.5.
            Assert.Equal("VLV150\tLIB\tVLV\tGATE\t1\t4\tGATE° VALVE\t3\t15.5", table[2]);
            // INFORMATION and NOTES produce no table files.
            Assert.Single(Directory.GetFiles(Path.Combine(output, "test", "DataTables")));
        }

        [Fact]
        public void PartsReadBeforeAWideRowKeepTheirValues()
        {
            string dir = ConverterRuns.NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "lib", "LIB", "VLV"));
            File.WriteAllText(Path.Combine(dir, "test.spc"),
                "[INFORMATION]\nLIBRARYSUBDIRECTORY=LIB\n[VLV150]\nDATAFILESUBDIRECTORY=VLV\nDATAFILENAME=gate\nSTARTSIZE=1\nENDSIZE=10\n");
            File.WriteAllText(Path.Combine(dir, "DataFile.tbl"), "[VLV]\nWIDTH=W\nHEIGHT=H\n");
            // The last row has 16 values, more than the table's first width.
            File.WriteAllText(Path.Combine(dir, "lib", "LIB", "VLV", "GATE.VLV"),
                "(HEADER)\n(2 10 20)\n(3 15 25)\n(4 11 21 1 1 1 1 1 1 1 1 1 1 1 1 1)\n");

            string output = ConverterRuns.Run(Exe, dir, "test.spc", "lib", "DataFile.tbl");

            string[] table = File.ReadAllLines(Path.Combine(output, "test", "DataTables", "GATE_VLV150_VLV.txt"));
            // Skip(6) drops the spec columns; every row keeps exactly two values, the wide size-4
            // row included.
            Assert.Equal(new[] { "2\t10", "3\t15", "4\t11" }, table.Skip(1).Select(row => string.Join("\t", row.Split('\t').Skip(6))));
        }
    }
}
