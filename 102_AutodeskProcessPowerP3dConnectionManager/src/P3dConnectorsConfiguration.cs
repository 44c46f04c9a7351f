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

        /// <summary>Settings of all joints (074's pipe bend page: bends are joined to pipe by welds, as fittings).</summary>
        public P3dJointsConfiguration JointsConfiguration { get; set; } = new P3dJointsConfiguration();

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

        public string Description { get; set; } = string.Empty;

        [XmlArrayItem("PartType", typeof(string))]
        public ArrayList PartTypes1 { get; set; } = new ArrayList();

        [XmlArrayItem("PartType", typeof(string))]
        public ArrayList PartTypes2 { get; set; } = new ArrayList();

        /// <summary>The fasteners (gaskets, bolt sets ...) the joint places.</summary>
        [XmlArrayItem("JointElement", typeof(P3dJointElement))]
        public ArrayList JointElements { get; set; } = new ArrayList();

        /// <summary>The fitting (adapter) a complex joint places between the two ends.</summary>
        [XmlArrayItem("FittingElement", typeof(P3dJointElement))]
        public ArrayList FittingElements { get; set; } = new ArrayList();

        /// <summary>The query the two ends' properties must meet (E1.Size=E2.Size ...); empty: none.</summary>
        public string MatchCondition { get; set; } = string.Empty;

        public string OptionalMatchCondition { get; set; } = string.Empty;

        public bool IsImperialMetric { get; set; }

        public double SlopeTolerance { get; set; }

        public double OffsetTolerance { get; set; }
    }

    [Serializable]
    public class P3dJointsConfiguration
    {
        public bool ConnectPipeToBendWithWeld { get; set; }
    }

    /// <summary>A part a joint places: its part type, the ports it connects in and out, and the filter that picks it.</summary>
    [Serializable]
    public class P3dJointElement
    {
        public P3dJointElement()
        {
        }

        public P3dJointElement(string partType, string portIn, string portOut, string filter)
        {
            PartType = partType;
            PortIn = portIn;
            PortOut = portOut;
            Filter = filter;
        }

        public string PartType { get; set; } = string.Empty;

        public string PortIn { get; set; } = string.Empty;

        public string PortOut { get; set; } = string.Empty;

        public string Filter { get; set; } = string.Empty;
    }

    [Serializable]
    public class P3dJointCollection : List<P3dJoint>
    {
    }
}
