// Stand-in for the CAD host's value data types and unit types (Autodesk.AutoCAD.DatabaseServices.DataType / UnitType).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DataType
    {
        Unknown = 0,
        Long = 1,
        Double = 2,
        String = 4,
        Date = 8,
        Point2d = 16,
        Point3d = 32,
        ObjectId = 64,
        Buffer = 128,
        ResultBuffer = 256,
        General = 512,
    }

    public enum UnitType
    {
        Unitless = 0,
        Distance = 1,
        Angle = 2,
        Area = 4,
        Volume = 8,
        Currency = 16,
        Percentage = 32,
    }
}
