/*
 * Runs the APtoCSV converter program as a separate process and reads the tab-separated
 * Migration_Log.txt it writes under its SpecMigration temp folder.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace SpecConverters.Tests
{
    public class APtoCSVTests
    {
        const string Exe = "Autodesk.ProcessPower.PnP3dAPtoCSVConverter.exe";

        [Fact]
        public void EachFileGetsALogRowWithTheCheckItFailed()
        {
            string dir = ConverterRuns.NewFolder();
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "x");
            File.WriteAllText(Path.Combine(dir, "spec.mdb"), "not a database");

            // The arguments are an empty path, a file that does not exist, a non-.mdb file and an
            // .mdb file that is not a database. Each gets one log row in the order given, after
            // the header.
            string output = ConverterRuns.Run(Exe, dir, "", "missing.mdb", "notes.txt", "spec.mdb");

            string[] log = File.ReadAllLines(Path.Combine(output, "Migration_Log.txt"));
            // The header may start with a byte order mark, which is trimmed before comparing.
            Assert.Equal("FileName\tFileType\tFolderName\tStatus", log[0].TrimStart('\uFEFF'));
            Assert.Equal("\tERROR\tERROR\tThe file path is not valid.", log[1]);
            Assert.Equal("missing.mdb\tERROR\tERROR\tThe file does not exist.", log[2]);
            Assert.Equal("notes.txt\tERROR\tERROR\tThe file is not an .mdb file.", log[3]);
            // Only the start of the message is compared, because the rest comes from the database
            // engine.
            Assert.StartsWith("spec.mdb\tERROR\tERROR\tThe Microsoft Access database engine", log[4]);
        }

        [Fact]
        public void NoArgumentWritesNoLog()
        {
            string dir = ConverterRuns.NewFolder();
            string output = ConverterRuns.Run(Exe, dir);
            // Called with no argument, the program does not create the SpecMigration folder.
            Assert.False(Directory.Exists(output));
        }
    }
}
