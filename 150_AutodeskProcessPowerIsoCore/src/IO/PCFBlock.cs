using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Autodesk.ProcessPower.Iso.IO
{
    /// <summary>
    /// One block of a PCF file: the header line (name and value) and the indented attribute lines
    /// under it, an attribute name possibly standing several times (END-POINT).
    /// </summary>
    public class PCFBlock
    {
        public const string SPOOL_NUMBER = "SPOOL-NUMBER";

        /// <summary>
        /// Attribute lines that give a block's category (CATEGORY is set to the line's name).
        /// </summary>
        public static readonly string[] CATEGORIES = { "FABRICATION-ITEM", "ERECTION-ITEM", "OFFSHORE-ITEM" };

        /// <summary>
        /// Attribute lines that hold a position (x y z first).
        /// </summary>
        public readonly string[] POINTS = { "END-POINT", "END-POINT-2", "CENTRE-POINT", "CENTRE-POINT-2", "BRANCH1-POINT", "BRANCH2-POINT", "CO-ORDS", "TAP-CO-ORDS" };

        public string HeaderName { get; set; }

        public string HeaderValue { get; set; }

        public NameValueCollection Attributes { get; } = new NameValueCollection();

        public void AddAttribute(string name, string value)
        {
            Attributes.Add(name, value);
        }

        /// <summary>
        /// The CO-ORDS point, or null.
        /// </summary>
        public double[] Coordinate => ParsePoint(Attributes.GetValues("CO-ORDS")?.FirstOrDefault());

        /// <summary>
        /// The CENTRE-POINT, or null.
        /// </summary>
        public double[] CenterPoint => ParsePoint(Attributes.GetValues("CENTRE-POINT")?.FirstOrDefault());

        public string Branch1ConnectionType => ConnectionTypeOf(Attributes.GetValues("BRANCH1-POINT")?.FirstOrDefault());

        public string Branch2ConnectionType => ConnectionTypeOf(Attributes.GetValues("BRANCH2-POINT")?.FirstOrDefault());

        /// <summary>
        /// Half a unit of the last decimal the block's coordinates are written with: points of the
        /// block closer than this are the same point. 0 when the block has no point.
        /// </summary>
        public double Precision
        {
            get
            {
                int decimals = -1;
                foreach (string name in POINTS)
                {
                    foreach (string value in Attributes.GetValues(name) ?? new string[0])
                    {
                        foreach (string coordinate in Fields(value).Take(3))
                        {
                            int point = coordinate.IndexOf('.');
                            int count = point < 0 ? 0 : coordinate.Length - point - 1;
                            decimals = decimals < 0 ? count : Math.Min(decimals, count);
                        }
                    }
                }
                return decimals < 0 ? 0 : 0.5 * Math.Pow(10, -decimals);
            }
        }

        /// <summary>
        /// The block as PCF text: the header, then each attribute indented on its own line.
        /// </summary>
        public string ToText()
        {
            var text = new StringBuilder();
            text.Append(HeaderName);
            if (!string.IsNullOrEmpty(HeaderValue))
                text.Append("    ").Append(HeaderValue);
            text.Append("\r\n");
            foreach (string name in Attributes.AllKeys)
            {
                foreach (string value in Attributes.GetValues(name) ?? new string[] { null })
                {
                    text.Append("    ").Append(name);
                    if (!string.IsNullOrEmpty(value))
                        text.Append("    ").Append(value);
                    text.Append("\r\n");
                }
            }
            return text.ToString();
        }

        public static string[] Fields(string value)
        {
            return (value ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        public static double[] ParsePoint(string value)
        {
            string[] fields = Fields(value);
            if (fields.Length < 3)
                return null;
            var point = new double[3];
            for (int i = 0; i < 3; i++)
            {
                if (!double.TryParse(fields[i], NumberStyles.Float, CultureInfo.InvariantCulture, out point[i]))
                    return null;
            }
            return point;
        }

        private static string ConnectionTypeOf(string value)
        {
            string[] fields = Fields(value);
            return fields.Length >= 5 ? fields[4] : null;
        }
    }

    public class MultiPortValveBlock : PCFBlock
    {
    }

    public class AngleValveBlock : PCFBlock
    {
    }

    public class ReferenceDimensionBlock : PCFBlock
    {
    }
}
