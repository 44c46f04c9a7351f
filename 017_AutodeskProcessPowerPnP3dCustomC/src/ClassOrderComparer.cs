/*
 * Sorts ClassGrouping objects within one category by the class order in a pipe part
 * specification's settings; a null or non-ClassGrouping item makes the pair compare equal.
 */
using Autodesk.ProcessPower.PartsRepository.Specification;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary;

internal class ClassOrderComparer (PipePartSpecification ppSpec, string strCategoryName) : System.Collections.IComparer
{
    private PipePartSpecification m_PipePartSpec = ppSpec;
    /// <summary>
    /// Fixed for the comparer's life, so one instance sorts the classes of a single category.
    /// </summary>
    private string m_CategoryName = strCategoryName;

    public int Compare (object? x, object? y)
    {
        ClassGrouping cgX = x as ClassGrouping;
        ClassGrouping cgY = y as ClassGrouping;
        if (cgX == null || cgY == null)
            return 0;

        return m_PipePartSpec.SpecSettings.ClassOrder.CompareClasses (m_CategoryName, cgX.m_sClassName, cgY.m_sClassName);
    }
}
