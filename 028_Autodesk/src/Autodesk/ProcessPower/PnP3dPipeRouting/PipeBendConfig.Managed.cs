using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
    /// <summary>
    /// The pipe bend defaults of the current project: per nominal size a bend radius and the two tangent lengths, kept
    /// in the piping part's bend defaults file (PipingProject.PipeBendConfigFile, else PipeBendDefaultValues.txt in the
    /// part's folder), one line "size radius L1 L2" per size. All objects share one set of values.
    /// </summary>
    public class PipeBendConfig
    {
        public struct BendValues
        {
            public BendValues(double r, double l1, double l2)
            {
                Radius = r;
                L1 = l1;
                L2 = l2;
            }

            public double Radius { get; }
            public double L1 { get; }
            public double L2 { get; }
        }

        private static readonly SortedDictionary<double, BendValues> s_values = new SortedDictionary<double, BendValues>();
        private static string s_file;

        /// <summary>Loads the project's values; bReload reads the file again even when loaded.</summary>
        public PipeBendConfig(bool bReload)
        {
            string file = ConfigFile();
            if (!bReload && s_file == file)
                return;
            s_values.Clear();
            s_file = file;
            if (file == null || !File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split(new[] { ' ', '\t', ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                double[] numbers = new double[4];
                if (parts.Length >= 4 && Enumerable.Range(0, 4).All(i => double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i])))
                    s_values[numbers[0]] = new BendValues(numbers[1], numbers[2], numbers[3]);
            }
        }

        /// <summary>The values by nominal size, smallest first.</summary>
        public IDictionary<double, BendValues> Values
        {
            get { return s_values; }
        }

        public void SetValues(double size, BendValues val)
        {
            s_values[size] = val;
        }

        public void Save()
        {
            if (s_file == null)
                throw new System.Exception("No project is open.");
            File.WriteAllLines(s_file, s_values.Select(v => string.Join(" ", new[] { v.Key, v.Value.Radius, v.Value.L1, v.Value.L2 }
                .Select(d => d.ToString("R", CultureInfo.InvariantCulture)))));
        }

        private static string ConfigFile()
        {
            PipingProject piping = PlantApplication.CurrentProject == null ? null : PlantApplication.CurrentProject.ProjectParts["Piping"] as PipingProject;
            if (piping == null)
                return null;
            return string.IsNullOrEmpty(piping.PipeBendConfigFile) ? Path.Combine(piping.ProjectDirectory ?? string.Empty, "PipeBendDefaultValues.txt") : piping.PipeBendConfigFile;
        }
    }
}
