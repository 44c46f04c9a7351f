/*
 * Exports iso models as Graphviz DOT graph files. Write reads each model from Source until the
 * stream ends and builds the component graph for the current RelationType. It attaches
 * FormatVertex and FormatEdge so nodes and edges get readable labels, generates the file and
 * records its path in GeneratedFiles. WriteModel does the same for one given model and file name.
 * The static Save builds a throwaway Controller with a memory source holding a clone of the model
 * and this writer as output, then runs the controller's Init, ProcessInput and Terminate in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using QuickGraph;
using QuickGraph.Graphviz;
using QuickGraph.Graphviz.Dot;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Factory;

namespace Autodesk.ProcessPower.Iso.IO
{
    public class DOTWriter : ControlledService, IFileWriter<IsoModel>
    {
        /// <summary>
        /// Paths written by the latest Write call. The list is cleared at the start of each Write,
        /// and WriteModel never adds to it.
        /// </summary>
        private List<string> _generatedFiles;

        public string OutputPath { get; set; }
        public IEnumerable<string> GeneratedFiles
        {
            get { return _generatedFiles; }
        }

        public RelationType RelationType { get; set; }
        /// <summary>
        /// Chooses which representation of each IsoComponent the vertex labels describe, through
        /// the indexer used in FormatVertex.
        /// </summary>
        public ModelType ModelType { get; set; }
        /// <summary>
        /// Number of decimal places used when rounding label coordinates. Math.Round throws if this
        /// is outside 0 to 15.
        /// </summary>
        public int CoordinateDecimals { get; set; }

        public ISource<IsoModel> Source { get; set; }

        public DOTWriter(Controller controller)
            : base(controller)
        {
            _generatedFiles = new List<string>();
            RelationType = RelationType.Piping;
            ModelType = ModelType.Centerline;
            CoordinateDecimals = 4;
        }

        public void Write()
        {
            VerifyInitialized();

            // The checks come before the Clear below, so a call that throws leaves the previous
            // GeneratedFiles in place.
            if (Source == null) { throw new SourceNullException(); }
            if (string.IsNullOrEmpty(OutputPath))
            {
                throw new OutputNotSpecifiedException();
            }

            //clear OutputFiles
            _generatedFiles.Clear();

            //check for outputPath
            if (!Directory.Exists(OutputPath))
            {
                // CreateDirectory also creates any missing parent directories.
                Directory.CreateDirectory(OutputPath);
            }
            while(!Source.EndOfStream)
            {
                IsoModel model = Source.Read();
                string path = Util.RemoveInvalidFileNameChars(model.FileName);
                // An empty name after sanitising would point the output at OutputPath itself, so a
                // random name is used instead.
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.GetRandomFileName();
                }
                path = Path.Combine(OutputPath, path);
                IBidirectionalGraph<IsoComponent, Relation<IsoComponent>> g = model.GetGraph(RelationType);
                GraphvizAlgorithm<IsoComponent, Relation<IsoComponent>> graph = new
                GraphvizAlgorithm<IsoComponent, Relation<IsoComponent>>(g);
                // The handlers must be attached before Generate, which raises them once per vertex
                // and edge while it builds the DOT text.
                graph.FormatVertex += new FormatVertexEventHandler<IsoComponent>(FormatVertex);
                graph.FormatEdge += new FormatEdgeAction<IsoComponent, Relation<IsoComponent>>(FormatEdge);
                
                graph.Generate(new FileDotEngine(), path);
                _generatedFiles.Add(path);
            }
        }

        /// <summary>
        /// Unlike Write, this skips VerifyInitialized, needs OutputPath to already exist, uses
        /// fileName without sanitising it and does not record the path.
        /// </summary>
        public void WriteModel(IsoModel isomodel, string fileName, RelationType relation = RelationType.Piping)
        {
            if (isomodel == null) { throw new SourceNullException(); }
            if (string.IsNullOrEmpty(OutputPath) || !Directory.Exists(OutputPath))
            { throw new OutputNotSpecifiedException(); }

            string path = Path.Combine(OutputPath, fileName);
            IBidirectionalGraph<IsoComponent, Relation<IsoComponent>> g = isomodel.GetGraph(relation);
            GraphvizAlgorithm<IsoComponent, Relation<IsoComponent>> graph = new
            GraphvizAlgorithm<IsoComponent, Relation<IsoComponent>>(g);
            graph.FormatVertex += new FormatVertexEventHandler<IsoComponent>(FormatVertex);
            graph.FormatEdge += new FormatEdgeAction<IsoComponent, Relation<IsoComponent>>(FormatEdge);

            graph.Generate(new FileDotEngine(), path);
        }

        /// <summary>
        /// Each coordinate is rounded on its own. For example, (1.23456, 2.5, 7.00001) with 4
        /// decimals becomes (1.2346, 2.5, 7).
        /// </summary>
        private Point3d Round(Point3d point, int decimals)
        {
            return new Point3d(Math.Round(point.X, decimals),
                Math.Round(point.Y, decimals), Math.Round(point.Z, decimals));
        }

        //Specify Edge text information
        private void FormatEdge(object sender, FormatEdgeEventArgs<IsoComponent, Relation<IsoComponent>> e)
        {
            e.EdgeFormatter.Font = System.Drawing.SystemFonts.DialogFont;
            // A Connection carries the names of the points it joins, so its label reads "Type
            // (source|target)". Any other relation is labelled with its type only.
            Connection<IsoComponent> c = e.Edge as Connection<IsoComponent>;
            if (c != null)
            {
                e.EdgeFormatter.Label.Value = string.Format("{0} ({1}|{2})", c.Type,
                    c.SourcePointName, c.TargetPointName);
            }
            else
            {
                e.EdgeFormatter.Label.Value = e.Edge.Type.ToString();
            }
        }

        //Specify Vertex text information and styling
        private void FormatVertex(object sender, FormatVertexEventArgs<IsoComponent> e)
        {
            IsoComponent iso = e.Vertex;
            // When the component has no representation for ModelType, the handler returns early
            // and the vertex keeps the default formatting.
            Component centerline = iso[ModelType];
            Fitting fitting = centerline as Fitting;

            if (centerline == null) { return; }

            //Format Information Label
            StringBuilder str = new StringBuilder();
            // The label is "Id: TypeName", plus " (ClassName | SymbolName) " for fittings, then "
            // [start, end]" with rounded points. Fittings therefore get two spaces before the
            // bracket.
            str.Append(iso.Id);
            str.Append(": ");
            str.Append(centerline.GetType().Name);
            if (fitting != null)
            {
                str.Append(" (");
                str.Append(fitting.ClassName);
                str.Append(" | ");
                str.Append(fitting.SymbolName);
                str.Append(") ");
            }
            str.Append(" [");
            str.Append(Round(centerline.Start.Point, CoordinateDecimals).ToString());
            str.Append(", ");
            str.Append(Round(centerline.End.Point, CoordinateDecimals).ToString());
            str.Append("]");

            e.VertexFormatter.Label = str.ToString();
            e.VertexFormatter.Shape = GraphvizVertexShape.Rectangle;
            e.VertexFormatter.FixedSize = false;
            e.VertexFormatter.Font = System.Drawing.SystemFonts.DialogFont;
        }

        /// <summary>
        /// format is a composite format string applied to the file name. For example, "{0}_graph"
        /// with line number "L-100" and no FileName gives "L-100_graph". The clone keeps these name
        /// changes off the caller's model.
        /// </summary>
        public static void Save(IsoModel model, string path, string format)
        {
            Controller ctrl = new Controller();
            if (model.Controller != null && model.Controller.Config.Settings != null)
            { ctrl.Config.Settings = model.Controller.Config.Settings; }
            
            //Supply Model
            var msource = new DWGWriter.MemorySource(ctrl);
            // The FileName changes below are made on the same object that was just enqueued.
            var sourceModel = model.Clone();
            msource.Enqueue(sourceModel);
            if (string.IsNullOrEmpty(sourceModel.FileName))
            { sourceModel.FileName = sourceModel.LineNumber; }
            if (!string.IsNullOrEmpty(format))
            { sourceModel.FileName = string.Format(format, sourceModel.FileName); }

            //Export to designated location
            var writer = new DOTWriter(ctrl);
            writer.OutputPath = path;

            //Setup Factories
            ctrl.EntityFactory = new IsoEntityFactory(ctrl);

            //Register IO
            ctrl.Input = msource;
            // The writer becomes the controller's output, so the controller drives it instead of
            // the caller calling Write.
            ctrl.Output = writer;

            //Write out graph
            ctrl.Init();
            ctrl.ProcessInput();
            ctrl.Terminate();
        }
    }
}
