using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    /// <summary>
    /// Key of one spec check result: the part family in a spec (with the spec's description). Two keys with
    /// the same family id and spec name are the same entry.
    /// </summary>
    public class PnP3dSpecCheckKey
    {
        public PnP3dSpecCheckKey(string partFamilyId, string specName, string specDescription)
        {
            PartFamilyId = partFamilyId;
            SpecName = specName;
            SpecDescription = specDescription;
        }

        public string PartFamilyId { get; private set; }
        public string SpecName { get; private set; }
        public string SpecDescription { get; private set; }

        public override bool Equals(object obj)
        {
            PnP3dSpecCheckKey other = obj as PnP3dSpecCheckKey;
            return other != null && string.Equals(PartFamilyId, other.PartFamilyId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(SpecName, other.SpecName, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(PartFamilyId ?? string.Empty)
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(SpecName ?? string.Empty);
        }
    }

    /// <summary>One part in the drawing that a spec check result lists.</summary>
    public class PnP3dSpecCheckValueItem : IDisposable
    {
        public PnP3dSpecCheckValueItem(ObjectId partObjectId)
        {
            PartObjectId = partObjectId;
        }

        public ObjectId PartObjectId { get; private set; }

        public void Dispose()
        {
            PartObjectId = ObjectId.Null;
        }
    }
}
