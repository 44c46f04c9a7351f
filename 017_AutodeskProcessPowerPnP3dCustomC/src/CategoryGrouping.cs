/*
 * Holds one category of a spec sheet: its name, its row in the spec sheet editor, and the list of
 * class groupings under it.
 */
using System.Collections;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary;

internal class CategoryGrouping
{
    public string m_sCategoryName;
    public SpecSheetEditorRow m_SSERCategoryRow;
    public ArrayList m_ALClassGrouping;

    public CategoryGrouping (string strCategoryName, SpecSheetEditorRow SSERCategoryRow, ArrayList ALClassGrouping)
    {
        m_sCategoryName = strCategoryName;
        m_SSERCategoryRow = SSERCategoryRow;
        m_ALClassGrouping = ALClassGrouping;
    }
}
