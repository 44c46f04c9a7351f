/*
 * Sorts CategoryGrouping objects by the category order set in a pipe part specification's class
 * order settings; any pair where either item is not a CategoryGrouping compares as equal.
 */
using Autodesk.ProcessPower.PartsRepository.Specification;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary;

internal class CategoryOrderComparer : System.Collections.IComparer
{
    private PipePartSpecification m_PipePartSpec;

    public CategoryOrderComparer (PipePartSpecification ppSpec)
    {
        m_PipePartSpec = ppSpec;
    }

    public int Compare (object x, object y)
    {
        if (!(x is CategoryGrouping))
            return 0;

        if (!(y is CategoryGrouping))
            return 0;

        CategoryGrouping cgX = (CategoryGrouping) x;
        CategoryGrouping cgY = (CategoryGrouping) y;
        // The order comes from the specification settings, not from comparing the names as text.
        return m_PipePartSpec.SpecSettings.ClassOrder.CompareCategories (cgX.m_sCategoryName, cgY.m_sCategoryName);
    }
}
