using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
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
        public void ComponentAnnotationSchemes_LabelTheItemAndWeldNumbers()
        {
            // HW-410: a weld neck flange, three pipes and two elbows, butt welded.
            File.Copy(Path.Combine(Bin, "HW-410.pcf"), Path.Combine(m_folder, "HW-410.pcf"));
            foreach (string file in new[] { "Iso.dwt", "PropertyTranslationMapping.xml" })
                File.Copy(Path.Combine(Bin, file), Path.Combine(m_folder, file));
            // The shipped configuration with a text style and the component schemes 030's settings name:
            // the item number on the numbered parts, the weld number on the shop welds.
            XDocument config = XDocument.Load(Path.Combine(Bin, "IsoConfigMetric.xml"));
            XElement annotations = config.Descendants("Annotations").Single();
            annotations.Element("AnnotationStyles").Add(new XElement("AnnotationStyle", new XAttribute("Name", "Text"), new XAttribute("TextStyle", "Standard")));
            XElement Scheme(string name, string filter, string format, string field) => new XElement("Component", new XAttribute("Name", name),
                new XAttribute("Filter", filter), new XAttribute("AnnotationStyle", "Text"), new XAttribute("Format", format), new XElement("Fields", new XElement("Field", field)));
            annotations.Element("AnnotationSchemes").Add(Scheme("PartNumber", "ISNULL(PartNumber, '') <> ''", "{0}", "PartNumber"), Scheme("WeldNumberShop", "WeldShopItem", "W{0}", "WeldNumber"));
            config.Save(Path.Combine(m_folder, "IsoConfig.xml"));

            string output = Run("/regroot:Software/PlantIso", "/config:IsoConfig.xml", "HW-410.pcf", "out");

            Assert.Contains("out/HW-410.dwg", output);
            // The bill of materials' numbers (flange 1, pipes 2, elbows 3) and the five welds' numbers drawn as texts.
            Assert.Equal(new[] { "1", "2", "2", "2", "3", "3", "W1", "W2", "W3", "W4", "W5" }, File.ReadLines(Path.Combine(m_folder, "out", "HW-410.dwg"))
                .Where(l => l.StartsWith("MText ")).Select(l => Regex.Match(l, "contents=(\\S+)").Groups[1].Value).OrderBy(t => t));
        }
    }
}
