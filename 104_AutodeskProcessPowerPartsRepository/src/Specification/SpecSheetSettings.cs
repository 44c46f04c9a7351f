using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>How the spec sheet groups its rows: not at all, by part category, or by category and class.</summary>
    public enum PartGrouping
    {
        eNone,
        ePartCategory,
        ePartCategoryAndClass,
    }

    /// <summary>
    /// How a spec's sheet is shown: grouping, headers, the units sizes are shown in and the delimiter of a size
    /// range, the saved order of categories and classes, class aliases and the classes shown without a title.
    /// </summary>
    public partial class SpecSheetSettings
    {
        public PartGrouping SpecSheetGrouping { get; set; } = PartGrouping.ePartCategoryAndClass;
        public bool DisplayHeaders { get; set; } = true;
        public Units SpecSheetUnits { get; set; } = Units.Imperial;
        public string RangeDelimiter { get; set; } = " - ";
        public SpecSheetClassOrder ClassOrder { get; } = new SpecSheetClassOrder();
        public SpecSheetAliasNames AliasNames { get; } = new SpecSheetAliasNames();
        public StringCollection HiddenNames { get; } = new StringCollection();
    }

    /// <summary>A class in a category, as the saved sheet order lists it.</summary>
    public class SpecSheetClassOrderItem
    {
        public SpecSheetClassOrderItem(string category, string className)
        {
            Category = category;
            ClassName = className;
        }

        public string Category { get; private set; }
        public string ClassName { get; private set; }
    }

    /// <summary>
    /// The saved order of the sheet's categories and classes. A category (a class in a category) sorts by its
    /// first place in the list; one not listed comes after the listed ones, by name.
    /// </summary>
    public partial class SpecSheetClassOrder : List<SpecSheetClassOrderItem>
    {
        public int CompareCategories(string category1, string category2)
        {
            return Compare(FindIndex(item => item.Category == category1), FindIndex(item => item.Category == category2), category1, category2);
        }

        public int CompareClasses(string category, string className1, string className2)
        {
            return Compare(FindIndex(item => item.Category == category && item.ClassName == className1),
                           FindIndex(item => item.Category == category && item.ClassName == className2), className1, className2);
        }

        private static int Compare(int index1, int index2, string name1, string name2)
        {
            if (index1 >= 0 && index2 >= 0)
                return index1.CompareTo(index2);
            if (index1 >= 0 || index2 >= 0)
                return index1 >= 0 ? -1 : 1;
            return string.Compare(name1, name2, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>Names the sheet shows in place of class names.</summary>
    public partial class SpecSheetAliasNames : Dictionary<string, string>
    {
        public bool HasAlias(string name)
        {
            return name != null && ContainsKey(name) && !string.IsNullOrEmpty(this[name]);
        }

        public string GetAlias(string name)
        {
            return HasAlias(name) ? this[name] : name;
        }
    }
}
