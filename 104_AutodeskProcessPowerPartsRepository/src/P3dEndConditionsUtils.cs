using System.Xml.Serialization;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// The end conditions configuration in use (none until LoadAndSetInstance reads one), and the
    /// traits of an end condition by name (names compare without case; an unknown end condition
    /// has none of them).
    /// </summary>
    public static class P3dEndConditionsUtils
    {
        private static P3dEndConditionsConfiguration s_instance;

        public static P3dEndConditionsConfiguration Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Reads the configuration file and makes it the one in use.
        /// </summary>
        public static void LoadAndSetInstance(string fileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(P3dEndConditionsConfiguration));
            using (StreamReader reader = new StreamReader(fileName))
                s_instance = (P3dEndConditionsConfiguration)serializer.Deserialize(reader);
        }

        public static bool IsCutbackAllowed(string endCondition)
        {
            P3dEndCondition found = Find(endCondition);
            return found != null && found.CanCutback;
        }

        public static bool IsFlangeLike(string endCondition)
        {
            P3dEndCondition found = Find(endCondition);
            return found != null && found.IsFlangeLike;
        }

        public static bool IsWaferLike(string endCondition)
        {
            P3dEndCondition found = Find(endCondition);
            return found != null && found.IsWaferLike;
        }

        public static bool IsLAPLike(string endCondition)
        {
            P3dEndCondition found = Find(endCondition);
            return found != null && found.IsLAPLike;
        }

        private static P3dEndCondition Find(string endCondition)
        {
            if (s_instance == null || s_instance.EndConditions == null)
                return null;
            return s_instance.EndConditions.FirstOrDefault(e => string.Compare(e.Name, endCondition, StringComparison.OrdinalIgnoreCase) == 0);
        }
    }
}
