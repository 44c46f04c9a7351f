/*
 * Numbers branch grid columns from zero; eLast, five, follows the final column and serves as an
 * exclusive loop bound.
 */
using Autodesk.ProcessPower.DataObjects;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary;

public enum BranchGridColumnIndex
{
    ePartType = 0,
    eSpecPart,
    eAddPart,
    eLegendSymol,
    eLegendName,
    eLast
}

public enum PartTypesKind
{
    eNormal = 0,
    eAddPartTwoPort,
}
