/*
 * Holds one attribute line of an ATR file. The constructor splits a line such as "Attribute5
 * LineNumber" into Attribute "Attribute5" and Property "LineNumber". Save writes back only those
 * two values, so the position, height, style and justification values live only in memory.
 */
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class ATRData
    {
        private const string SEPARATOR = " ";
        private const string ATTRIBUTE = "Attribute";
        private const string EOL = "\r\n";

        // ATR Line Data
        public string Attribute { get; set; }
        public string Property { get; set; }
        public string DisplayName { get; set; }
        public Point3d Position { get; set; }
        public double Height { get; set; }

        public int AttributeId
        {
            // Removes every "Attribute" substring and parses what is left, so "Attribute12" gives
            // 12; any other leftover text makes Int32.Parse throw.
            get { return System.Int32.Parse(Attribute.Replace(ATTRIBUTE, "")); }
        }

        // Text Style Information
        public ObjectId Id { get; set; } = ObjectId.Null;
        public ObjectId TextStyleId { get; set; } = ObjectId.Null;

        // Attachment point
        public AttachmentPoint Justify { get; set; } = AttachmentPoint.BaseLeft;

        public ATRData(string parseString)
        {
            var splits = parseString.Split(SEPARATOR);
            // A line with no space leaves both Attribute and Property null.
            if (splits.Length < 2) return;
            Attribute = splits[0];
            // Property is everything after the first token, trimmed, so a value with inner spaces
            // stays whole.
            Property = parseString.Substring(Attribute.Length).Trim();
        }

        public ATRData()
        {

        }

        public ATRData(int attId)
        {
            Attribute = ATTRIBUTE + attId.ToString();
        }


        /// <summary>
        /// Copies every value except Attribute, which is built from attId.
        /// </summary>
        public ATRData CloneWithNewAttributeId(int attId)
        {
            return new ATRData(attId)
            {
                Property = Property,
                DisplayName = DisplayName,
                Height = Height,
                Id = Id,
                Position = Position,
                Justify = Justify,
                TextStyleId = TextStyleId
            };
        }

        public void Save(StringBuilder builder)
        {
            var strRecord = Attribute + SEPARATOR + Property;
            builder.Append(strRecord + EOL);
        }
    }
}
