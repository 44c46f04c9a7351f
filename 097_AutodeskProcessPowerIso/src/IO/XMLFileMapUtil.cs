using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.IO
{
    /// <summary>
    /// The map files written beside the drawings of a run: where the congestion split cut the
    /// model (SplitPointMap.xml, one entry per split point the solvers report) and where each
    /// component of the model before the split starts (StartPointMap.xml).
    /// </summary>
    public static class XMLFileMapUtil
    {
        public const string SplitPointMapFile = "SplitPointMap.xml";
        public const string StartPointMapFile = "StartPointMap.xml";

        private static readonly List<string> s_splitPointInfos = new List<string>();

        /// <summary>
        /// The model as it was before splitting.
        /// </summary>
        public static IsoModel Model { get; set; }

        public static void CleanSplitPointInfos() => s_splitPointInfos.Clear();

        public static void AddSplitPointInfos(IEnumerable<string> infos) => s_splitPointInfos.AddRange(infos.Where(i => !string.IsNullOrEmpty(i)));

        public static void SerializeSplitPointMap(string outputPath)
        {
            var map = new XElement("SplitPointMap", s_splitPointInfos.Distinct().Select(i => new XElement("SplitPoint", i)));
            // the split runs before the writers make the output folder
            Directory.CreateDirectory(outputPath);
            map.Save(Path.Combine(outputPath, SplitPointMapFile));
        }

        /// <summary>
        /// Writes each component's id, class and start point; nothing when no model was kept.
        /// </summary>
        public static void SerializeStartPointMap(string outputPath)
        {
            if (Model == null || string.IsNullOrEmpty(outputPath))
                return;
            var map = new XElement("StartPointMap", new XAttribute("Model", Model.ToString() ?? string.Empty),
                Model.Components.Where(c => c.Model != null).OrderBy(c => c.Id).Select(c => new XElement("Component",
                    new XAttribute("Id", c.Id),
                    new XAttribute("Class", c.Model.ClassName ?? c.Model.GetType().Name),
                    new XAttribute("Start", string.Join(",", c.Model.Start.Point.ToArray().Select(v => v.ToString("R", CultureInfo.InvariantCulture)))))));
            map.Save(Path.Combine(outputPath, StartPointMapFile));
        }
    }
}
