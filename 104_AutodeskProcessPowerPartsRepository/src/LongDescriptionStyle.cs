using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// The long description styles of a style file (.lds), an XML file:
    /// &lt;LongDescriptionStyles&gt;&lt;LongDescriptionStyle Name=".."&gt;&lt;Formula PartType="Pipe"&gt;PIPE [NominalDiameter]&lt;/Formula&gt;..
    /// </summary>
    [XmlRoot("LongDescriptionStyles")]
    public class LongDescriptionStyles : List<LongDescriptionStyle>
    {
        private static XmlSerializer s_serializer = new XmlSerializer(typeof(LongDescriptionStyles));

        public static LongDescriptionStyles FromXmlFile(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
                return (LongDescriptionStyles)s_serializer.Deserialize(stream);
        }

        public void ToXmlFile(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
                s_serializer.Serialize(stream, this);
        }
    }

    /// <summary>
    /// A named set of formulas, one per part type.
    /// </summary>
    public class LongDescriptionStyle
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Formula")]
        public List<LongDescriptionFormula> Formulas { get; set; } = new List<LongDescriptionFormula>();

        /// <summary>
        /// The formula of the part type, else of its nearest base type in the repository; null when none.
        /// </summary>
        public LongDescriptionFormula FindFormulaForPartType(PartsRepository repository, string partType)
        {
            PnPTable table = repository != null ? repository.GetPartTable(partType) : null;
            while (partType != null)
            {
                LongDescriptionFormula formula = Formulas.FirstOrDefault(f => string.Equals(f.PartType, partType, StringComparison.OrdinalIgnoreCase));
                if (formula != null)
                    return formula;
                table = table != null ? table.BaseTable : null;
                partType = table != null ? table.Name : null;
            }
            return null;
        }
    }

    /// <summary>
    /// A description text for a part type; each [PropertyName] in it stands for the part's value.
    /// </summary>
    public class LongDescriptionFormula
    {
        [XmlAttribute]
        public string PartType { get; set; }

        [XmlText]
        public string Expression { get; set; }

        public string Execute(Part part)
        {
            return Regex.Replace(Expression ?? string.Empty, @"\[([^\]]+)\]", m => Convert.ToString(part[m.Groups[1].Value]));
        }
    }
}
