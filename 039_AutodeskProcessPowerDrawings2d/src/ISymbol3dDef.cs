namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>
    /// A named 3D symbol definition and the entity that is its geometry.
    /// </summary>
    public interface ISymbol3dDef
    {
        string Name { get; }
        Autodesk.AutoCAD.DatabaseServices.Entity Geometry { get; }
    }
}
