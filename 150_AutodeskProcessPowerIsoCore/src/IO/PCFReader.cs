using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.IO
{
    /// <summary>
    /// The controller's input: Init reads the PCF at FilePath into one iso model per pipeline
    /// (PIPELINE-REFERENCE), Read hands them on in file order. Header lines before the first
    /// pipeline are each model's global attributes, the MATERIALS section's ITEM-CODE blocks its
    /// materials, and components meeting at a connection point are related there (piping).
    /// </summary>
    public class PCFReader : ControlledService, ISource<IsoModel>
    {
        private const string PipelineReference = "PIPELINE-REFERENCE";
        private const string ItemCode = "ITEM-CODE";

        private readonly Queue<IsoModel> m_models = new Queue<IsoModel>();
        private readonly PCFComponentFactory m_factory = new PCFComponentFactory();

        public PCFReader(Controller controller)
            : base(controller)
        {
        }

        public string FilePath { get; set; }

        public bool EndOfStream => m_models.Count == 0;

        public IsoModel Read() => m_models.Dequeue();

        public override void Init()
        {
            // The engine initializes its controller when the config is set, before any input
            // file: the reader then stays uninitialized and is initialized once FilePath is set.
            if (string.IsNullOrEmpty(FilePath))
                return;

            m_models.Clear();
            m_factory.Init();
            List<PCFBlock> blocks;
            using (StreamReader reader = new StreamReader(FilePath, Encoding.Default))
                blocks = ReadBlocks(reader).ToList();

            foreach (IsoModel model in BuildModels(blocks))
                m_models.Enqueue(model);
            base.Init();
        }

        public override void Terminate()
        {
            m_models.Clear();
            base.Terminate();
        }

        /// <summary>
        /// The units of the header lines before the first pipeline (UNITS-CO-ORDS, UNITS-BORE,
        /// UNITS-BOLT-DIA, UNITS-BOLT-LENGTH).
        /// </summary>
        public static MeasurementSystems ParseUnits(TextReader reader)
        {
            var units = new MeasurementSystems();
            foreach (PCFBlock block in ReadBlocks(reader).TakeWhile(b => b.HeaderName != PipelineReference))
            {
                switch (block.HeaderName)
                {
                    case "UNITS-CO-ORDS": units.Coordinates = new MeasurementSystem(block.HeaderValue); break;
                    case "UNITS-BORE": units.Size = new MeasurementSystem(block.HeaderValue); break;
                    case "UNITS-BOLT-DIA": units.BoltDiameter = new MeasurementSystem(block.HeaderValue); break;
                    case "UNITS-BOLT-LENGTH": units.BoltLength = new MeasurementSystem(block.HeaderValue); break;
                }
            }
            return units;
        }

        /// <summary>
        /// The blocks of a PCF: a line starting in the first column opens a block, the indented
        /// lines after it are its attributes (name, then the rest of the line as value).
        /// </summary>
        public static IEnumerable<PCFBlock> ReadBlocks(TextReader reader)
        {
            PCFBlock block = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;

                string[] parts = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                string value = parts.Length > 1 ? parts[1].Trim() : null;
                if (!char.IsWhiteSpace(line[0]))
                {
                    if (block != null)
                        yield return block;
                    block = new PCFBlock { HeaderName = parts[0], HeaderValue = value };
                }
                else if (block != null)
                {
                    block.AddAttribute(parts[0], value);
                }
            }
            if (block != null)
                yield return block;
        }

        private IEnumerable<IsoModel> BuildModels(List<PCFBlock> blocks)
        {
            var globals = new AttributeDictionary();
            var materials = new NameObjectDictionary<AttributeDictionary>();
            var models = new List<IsoModel>();
            IsoModel model = null;
            bool inMaterials = false;

            foreach (PCFBlock block in blocks)
            {
                if (block.HeaderName == PipelineReference)
                {
                    model = new IsoModel(Controller) { LineNumber = block.HeaderValue, FileName = block.HeaderValue };
                    model.PipelienReferenceAttributes.Add(block.Attributes);
                    models.Add(model);
                    inMaterials = false;
                }
                else if (block.HeaderName == "MATERIALS")
                {
                    inMaterials = true;
                }
                else if (inMaterials && block.HeaderName == ItemCode)
                {
                    materials[block.HeaderValue] = new AttributeDictionary(block.Attributes);
                }
                else if (model == null)
                {
                    globals.Add(block.HeaderName, block.HeaderValue);
                }
                else
                {
                    Component component = m_factory.CreateComponent(block);
                    if (component != null)
                        model.Add(new IsoComponent(component));
                }
            }

            MeasurementSystems units;
            using (var reader = new StreamReader(FilePath, Encoding.Default))
                units = ParseUnits(reader);

            foreach (IsoModel each in models)
            {
                each.GlobalAttributes.Add(globals);
                each.Units = units;
                foreach (string code in each.Components.Select(c => c.Model).OfType<PipeRunComponent>().Select(c => c.Code).Where(c => c != null).Distinct())
                {
                    if (materials.ContainsKey(code))
                        each.Materials[code] = materials[code];
                }
                Connect(each);
                foreach (IsoComponent component in each.Components)
                    component.Representation = component.Model.Clone();
            }
            return models;
        }

        /// <summary>
        /// Relates each two components that have a connection point at the same place (piping),
        /// from the one read first to the other.
        /// </summary>
        private static void Connect(IsoModel model)
        {
            var atPoint = new Dictionary<Point3d, List<Tuple<IsoComponent, IsoPoint3d>>>(Point3dComparer.Default);
            foreach (IsoComponent component in model.Components.ToList())
            {
                foreach (IsoPoint3d point in component.Model.ConnectionPoints.Where(p => p.Diameter != 0 || component.Model is EndConnection))
                {
                    if (!atPoint.TryGetValue(point.Point, out var here))
                        atPoint[point.Point] = here = new List<Tuple<IsoComponent, IsoPoint3d>>();
                    foreach (var other in here.Where(o => o.Item1 != component))
                        model.Relate(RelationType.Piping, other.Item1, component, other.Item2.Name, point.Name);
                    here.Add(Tuple.Create(component, point));
                }
            }
        }
    }
}
