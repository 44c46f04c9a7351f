// Stand-in for more of the CAD host's entity properties (Autodesk.AutoCAD.DatabaseServices.Entity.LinetypeId /
// LinetypeScale / MaterialId / PlotStyleName / PlotStyleNameId, PlotStyleDescriptor): kept on the entity; LinetypeId
// is the linetype table record of the entity's linetype name.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class Entity
    {
        private double m_linetypeScale = 1;
        private ObjectId m_materialId;
        private string m_plotStyleName = "ByLayer";

        public ObjectId LinetypeId
        {
            get
            {
                if (Database == null)
                    return ObjectId.Null;
                var table = (LinetypeTable)Database.LinetypeTableId.Object;
                return table.Has(Linetype) ? table[Linetype] : ObjectId.Null;
            }
            set => Linetype = value.IsNull ? "ByLayer" : ((SymbolTableRecord)value.Object).Name;
        }

        public double LinetypeScale { get => m_linetypeScale; set { AssertWriteEnabled(); m_linetypeScale = value; } }
        public ObjectId MaterialId { get => m_materialId; set { AssertWriteEnabled(); m_materialId = value; } }
        public string PlotStyleName { get => m_plotStyleName; set { AssertWriteEnabled(); m_plotStyleName = value; } }
        public PlotStyleDescriptor PlotStyleNameId { get => new PlotStyleDescriptor(m_plotStyleName); set => PlotStyleName = value.Name; }
    }

    /// <summary>An entity's plot style, by name.</summary>
    public struct PlotStyleDescriptor
    {
        public PlotStyleDescriptor(string name) { Name = name; }
        public string Name { get; }
    }
}
