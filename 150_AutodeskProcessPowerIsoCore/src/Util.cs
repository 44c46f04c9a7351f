using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso
{
    /// <summary>
    /// Helpers of the iso parts: tolerant comparisons, parsing, files, and questions about a
    /// model's components.
    /// </summary>
    public static partial class Util
    {
        public const double Epsilon = 1e-6;

        public static bool FuzzyZero(this double value) => System.Math.Abs(value) < Epsilon;

        public static bool FuzzyEqual(this double a, double b) => FuzzyZero(a - b);

        /// <summary>
        /// Parses a number written with a point; on failure leaves value as it was.
        /// </summary>
        public static bool TryParseInvariant(string text, ref double value)
        {
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed))
                return false;
            value = parsed;
            return true;
        }

        public static bool TryParseInvariant(string text, out double value, NumberStyles styles = NumberStyles.Float) =>
            double.TryParse(text, styles, CultureInfo.InvariantCulture, out value);

        public static bool IsApproxParallelTo(Vector3d a, Vector3d b)
        {
            if (a.IsZeroLength() || b.IsZeroLength())
                return false;
            return FuzzyZero(a.GetNormal().CrossProduct(b.GetNormal()).Length);
        }

        public static bool IsApproxCodirectionalTo(Vector3d a, Vector3d b)
        {
            return IsApproxParallelTo(a, b) && a.DotProduct(b) > 0;
        }

        public static void Serialize<T>(Stream stream, T value)
        {
            new XmlSerializer(value.GetType()).Serialize(stream, value);
        }

        /// <summary>
        /// Writes the value as XML to the file, replacing what the file held.
        /// </summary>
        public static void Serialize<T>(string path, T value, bool preserveComments)
        {
            using (var stream = new FileStream(path, FileMode.Create))
                Serialize(stream, value);
        }

        public static string RemoveInvalidFileNameChars(string name)
        {
            if (name == null)
                return null;
            return new string(name.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
        }

        /// <summary>
        /// Puts the text before the file's content (the file is made when missing).
        /// </summary>
        public static void PrependAllText(string path, string text)
        {
            string content = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            File.WriteAllText(path, text + content);
        }

        public static IsoComponent GetIsoComponent(IsoModel model, Component component)
        {
            return model.Components.FirstOrDefault(c => c.Model == component || c.Representation == component);
        }

        public static bool IsEndConnection(Component component) => component is EndConnection;

        public static bool IsElbow(Component component) => component is Elbow;

        public static bool IsOlet(Component component) => component is ThreePortFitting && component.ClassName == "OLET";

        public static bool IsMPVSubComponent(Component component) => component is MultiPortValveSubComponent;

        /// <summary>
        /// A component that stands for the pipeline's continuation on another drawing.
        /// </summary>
        public static bool IsContinuationComponent(IsoComponent component)
        {
            return component.Model?.LayerName == "Continuation";
        }

        public static bool IsPipeSplitMark(Component component)
        {
            return component is EndConnection connection && connection.SplitMark && component.ClassName == "PIPE-SPLIT-MARK";
        }

        public static IEnumerable<IsoComponent> GetAllMultiPortValves(IsoModel model)
        {
            return model.Components.Where(c => c.Representation is MultiPortValve);
        }

        /// <summary>
        /// The component of the model, other than the given one, that has a connection point at the point.
        /// </summary>
        public static IsoComponent OnConnectionPointFindConnectedComponent(IsoModel model, IsoComponent component, Point3d point)
        {
            return model.Components.FirstOrDefault(c => c != component && c.Model != null && c.Model.GetConnectionPoints().Any(p => p.IsEqualTo(point)));
        }
    }
}
