using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.Styles;

/// <summary>
/// Integer values pass to the native line style unchanged.
/// </summary>
[Wrapper("AcPpLineStyle::SlineType")]
public enum SlineType
{
    PolylineType = 0,
    MultilineType = 1
}
