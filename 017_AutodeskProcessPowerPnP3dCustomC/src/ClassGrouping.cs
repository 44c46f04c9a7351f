/*
 * Holds one class name and the spec sheet rows grouped under it within a category.
 */
using System.Collections;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary;

internal class ClassGrouping
{
    public string m_sClassName;
    public ArrayList m_ALSpecSheetRows;

    public ClassGrouping (string strClassName, ArrayList ALSpecSheetRows)
    {
        m_sClassName = strClassName;
        m_ALSpecSheetRows = ALSpecSheetRows;
    }
}
