using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.Styles;

/// <summary>
/// Integer values pass to the native line style unchanged.
/// </summary>
[Wrapper("AcPpLineStyle::SlineType")]
public enum SlineType
{
    PolylineType = 0,
    MultilineType = 1,
    // 047's name (LineStyle.SlineType stores it as PolylineType): a plain sline that carries its label.
    linearWithLabel = 100
}
