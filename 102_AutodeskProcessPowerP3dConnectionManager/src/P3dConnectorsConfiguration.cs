using System.Collections;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.P3dConnectionManager
{
    /// <summary>
    /// The joints (connection types) a piping project knows, as kept in its DefaultConnectorsConfig.xml.
    /// </summary>
    [Serializable]
    public class P3dConnectorsConfiguration
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(P3dConnectorsConfiguration));

        public P3dJointCollection Joints { get; set; } = new P3dJointCollection();

        public static P3dConnectorsConfiguration FromXmlFile(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName))
                return (P3dConnectorsConfiguration)s_serializer.Deserialize(reader);
        }

        public void ToXmlFile(string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName))
                s_serializer.Serialize(writer, this);
        }
    }

    /// <summary>A joint: its name and the end conditions (end codes) of the parts it joins on either side.</summary>
    [Serializable]
    public class P3dJoint
    {
        public string Name { get; set; } = string.Empty;

        [XmlArrayItem("EndCondition", typeof(string))]
        public ArrayList EndConditions1 { get; set; } = new ArrayList();

        [XmlArrayItem("EndCondition", typeof(string))]
        public ArrayList EndConditions2 { get; set; } = new ArrayList();
    }

    [Serializable]
    public class P3dJointCollection : List<P3dJoint>
    {
    }
}
