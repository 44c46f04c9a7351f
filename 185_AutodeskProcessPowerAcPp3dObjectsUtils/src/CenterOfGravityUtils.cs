using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.AcPp3dObjectsUtils
{
    /// <summary>Checks the parts of a centre-of-gravity snapshot before it is placed.</summary>
    public static partial class CenterOfGravityUtils
    {
        /// <summary>
        /// Lists the plant parts among the ids without a weight (pipes: without a linear weight); true when any is
        /// listed. Other objects are passed over.
        /// </summary>
        public static bool ValidateCenterOfGravity(ObjectIdCollection partIds, ObjectIdCollection missingWeightIds, ObjectIdCollection editedIds, ObjectIdCollection missingLinearWeightIds)
        {
            bool failed = false;
            foreach (ObjectId id in partIds)
            {
                double weight;
                if (id.IsNull || !(id.GetObject(OpenMode.ForRead) is Part part) || CenterOfGravity.TryGetWeight(part, out weight))
                    continue;
                (part is Pipe ? missingLinearWeightIds : missingWeightIds).Add(id);
                failed = true;
            }
            return failed;
        }
    }
}
