/*
 * Holds a grid cell position as a row index and a column index.
 */
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary;

public struct AddPartCellIndex
{
    public int RowIndex;
    public int ColIndex;
}
