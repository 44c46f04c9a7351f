using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace PnPIso.Tests
{
    /// <summary>
    /// PnPIso.exe run as a user runs it (mono, from a working folder, relative input and output folders).
    /// </summary>
    public class PnPIsoTests : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "PnPIsoTests-" + Guid.NewGuid().ToString("N"));

        public PnPIsoTests() => Directory.CreateDirectory(m_folder);

        public void Dispose() => Directory.Delete(m_folder, true);

        private string Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "PnPIso.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = m_folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void WithoutArgumentsShowsUsage()
        {
            Assert.StartsWith("Usage: PnPIso", Run());
        }

        [Fact]
        public void FolderWithoutPcfIsReported()
        {
            Directory.CreateDirectory(Path.Combine(m_folder, "empty"));
            Assert.Contains("No PCF file found at empty.", Run("/regroot:Software/PlantIso", "empty"));
        }

        [Fact]
        public void PcfFolderBecomesTheListedDrawings()
        {
            Directory.CreateDirectory(Path.Combine(m_folder, "in"));
            File.Copy(Path.Combine(Bin, "TwoLines.pcf"), Path.Combine(m_folder, "in", "TwoLines.pcf"));

            // No /config: the IsoConfig.xml beside the program; the output folder is made by the run.
            string output = Run("/regroot:Software/PlantIso", "in", "out/isos");

            string[] listed = output.Split('\n').Select(l => l.Trim()).Where(l => l.EndsWith(".dwg")).ToArray();
            Assert.Equal(new[] { "out/isos/L-100.dwg", "out/isos/L-200.dwg" }, listed);
            string l200 = File.ReadAllText(Path.Combine(m_folder, "out", "isos", "L-200.dwg"));
            // The valve's and reducer's symbols, and the bill of materials from the PCF's MATERIALS.
            Assert.Contains("block=VBFL", l200);
            Assert.Contains("block=RCBW", l200);
            Assert.Contains("cell=\"GATE VALVE 80\" cell=V80 cell=1", l200);
            // The PCF's material only: no row for the welds and end flanges the run adds.
            Assert.Equal(new[] { "1,PIPE SMLS 80,P80,1", "2,FLANGE WN 80,FL80,2", "3,GATE VALVE 80,V80,1", "4,REDUCER CONC 80X50,R80,1", "5,PIPE SMLS 50,P50,1" },
                File.ReadAllLines(Path.Combine(m_folder, "out", "isos", "L-200.csv")).Skip(2));
            Assert.True(File.Exists(Path.Combine(m_folder, "out", "isos", "SplitPointMap.xml")));
        }

        [Fact]
        public void ConfigThatIsNoFile_StopsTheRun()
        {
            File.Copy(Path.Combine(Bin, "TwoLines.pcf"), Path.Combine(m_folder, "TwoLines.pcf"));

            string output = Run("/regroot:Software/PlantIso", "/config:NoSuch.xml", "TwoLines.pcf", "out");

            Assert.Contains("Error: Iso generation will be stopped due to the missing isogen config file name NoSuch.xml.", output);
            Assert.False(Directory.Exists(Path.Combine(m_folder, "out")));
        }

        [Fact]
        public void RelativeConfig_IsReadForEachPcfOfTheFolder()
        {
            Directory.CreateDirectory(Path.Combine(m_folder, "in"));
            File.Copy(Path.Combine(Bin, "TwoLines.pcf"), Path.Combine(m_folder, "in", "TwoLines.pcf"));
            File.WriteAllText(Path.Combine(m_folder, "in", "HW-410.pcf"), "UNITS-BORE MM\nUNITS-CO-ORDS MM\nPIPELINE-REFERENCE HW-410\n" +
                "PIPE\n    END-POINT 0 0 0 150 BW\n    END-POINT 3000 0 0 150 BW\n    ITEM-CODE P150\n");
            string sub = Directory.CreateDirectory(Path.Combine(m_folder, "sub")).FullName;
            foreach (string file in new[] { "IsoConfigMetric.xml", "Iso.dwt", "PropertyTranslationMapping.xml" })
                File.Copy(Path.Combine(Bin, file), Path.Combine(sub, file));

            string output = Run("/regroot:Software/PlantIso", "/config:sub/IsoConfigMetric.xml", "in", "out");

            // Every PCF of the folder drawn, each with the bill of materials the configuration asks for.
            Assert.Equal(new[] { "out/HW-410.dwg", "out/L-100.dwg", "out/L-200.dwg" }, output.Split('\n').Select(l => l.Trim()).Where(l => l.EndsWith(".dwg")).OrderBy(l => l));
            Assert.Equal(new[] { "1,,P150,1" }, File.ReadAllLines(Path.Combine(m_folder, "out", "HW-410.csv")).Skip(2));
            Assert.True(File.Exists(Path.Combine(m_folder, "out", "L-100.csv")));
        }

        [Fact]
        public void ShippedConfiguration_DrawsEachLineInItsAreaWithFittingsAtSymbolSize()
        {
            // CW-200: a 200 NB line (flange, pipe, elbow, pipe, field weld, pipe, elbow, pipe, flange, globe valve);
            // DR-50: a 2 in line with a rising leg.
            File.Copy(Path.Combine(Bin, "Lines.pcf"), Path.Combine(m_folder, "Lines.pcf"));

            Assert.Contains("out/DR-50.dwg", Run("/regroot:Software/PlantIso", "/config:" + Path.Combine(Bin, "IsoConfigMetric.xml"), "Lines.pcf", "out"));

            var toView = Matrix3d.WorldToPlane(new Vector3d(1, 1, 1));
            foreach (var line in new[] { ("CW-200", new[] { "3500", "4000", "4300" }), ("DR-50", new[] { "1576", "1800", "2076" }) })
            {
                var read = new Database(false, true);
                read.ReadDwgFile(Path.Combine(m_folder, "out", line.Item1 + ".dwg"), FileOpenMode.OpenForReadAndAllShare, true, null);
                using (Transaction tr = read.TransactionManager.StartTransaction())
                {
                    var entities = ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(read), OpenMode.ForRead)).Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).ToList();
                    // The legs dimensioned to the elbows' centres with the PCF's lengths.
                    var dimensions = entities.OfType<RotatedDimension>().ToList();
                    Assert.Equal(line.Item2, dimensions.Select(d => d.DimensionText).OrderBy(t => t));
                    var symbols = entities.OfType<BlockReference>().Where(b => !(b is Table)).ToList();
                    var pipes = entities.OfType<Polyline>().Select(p => new[] { p.StartPoint, p.EndPoint }).ToList();
                    // Seen along the view direction, the pipes, the symbols and the run's measured points (its ends
                    // among them) lie in the drawing area (origin 0,300, 800 x 500).
                    var points = dimensions.SelectMany(d => new[] { d.XLine1Point, d.XLine2Point }).Concat(symbols.Select(b => b.Position)).Concat(pipes.SelectMany(p => p));
                    Assert.All(points.Select(p => p.TransformBy(toView)),
                        p => Assert.True(p.X > -1e-6 && p.X < 800 + 1e-6 && p.Y > 300 - 1e-6 && p.Y < 800 + 1e-6, line.Item1 + " " + p));
                    // Each elbow at its symbol's size (1 unit at the symbols' scale 1): its pipes end within it; the pipes longer than any symbol (2 units at most).
                    Assert.All(symbols.Where(b => b.Name == "ELBW"), b => Assert.Equal(2, pipes.SelectMany(p => p).Count(p => p.DistanceTo(b.Position) <= 1)));
                    Assert.All(pipes, p => Assert.True(p[0].DistanceTo(p[1]) > 3, line.Item1 + " pipe " + p[0].DistanceTo(p[1])));
                }
            }
        }
    }
}
