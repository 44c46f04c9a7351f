/*
 * Numbers multi-branch grid columns from zero; eLast, four, follows the final column.
 */
using Autodesk.ProcessPower.DataObjects;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary;

public enum MultiBranchGridColumnIndex
{
    eUseBranch = 0,
    eBranchSymbol,
    eLegendName,
    eUsePriority,
    eLast
}
