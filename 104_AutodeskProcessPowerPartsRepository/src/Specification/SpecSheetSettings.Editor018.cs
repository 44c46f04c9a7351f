namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>A class name and the name the sheet shows in its place.</summary>
    public class AliasName
    {
        public AliasName(string name, string alias)
        {
            Name = name;
            Alias = alias;
        }

        public string Name { get; private set; }
        public string Alias { get; private set; }
    }

    public partial class SpecSheetAliasNames
    {
        /// <summary>Sets (or replaces) the class's alias; an empty alias removes it.</summary>
        public void AddNewAlias(AliasName alias)
        {
            if (string.IsNullOrEmpty(alias.Alias))
                Remove(alias.Name);
            else
                this[alias.Name] = alias.Alias;
        }
    }

    public partial class SpecSheetClassOrder
    {
        /// <summary>Moves the class one place up among its category's classes (listing the category's classes first if needed).</summary>
        public void MoveUp(string category, string className)
        {
            Move(category, className, -1);
        }

        public void MoveDown(string category, string className)
        {
            Move(category, className, 1);
        }

        /// <summary>Moves the category one place up among the categories (its classes' places swap with the other's).</summary>
        public void MoveUp(string category)
        {
            MoveCategory(category, -1);
        }

        public void MoveDown(string category)
        {
            MoveCategory(category, 1);
        }

        private void MoveCategory(string category, int step)
        {
            if (!Exists(item => item.Category == category))
                Add(new SpecSheetClassOrderItem(category, string.Empty));
            List<string> categories = this.Select(item => item.Category).Distinct().ToList();
            int at = categories.IndexOf(category);
            int to = at + step;
            if (to < 0 || to >= categories.Count)
                return;
            categories[at] = categories[to];
            categories[to] = category;
            List<SpecSheetClassOrderItem> items = categories.SelectMany(c => this.Where(item => item.Category == c)).ToList();
            Clear();
            AddRange(items);
        }

        private void Move(string category, string className, int step)
        {
            if (!Exists(item => item.Category == category && item.ClassName == className))
                Add(new SpecSheetClassOrderItem(category, className));
            List<int> places = Enumerable.Range(0, Count).Where(i => this[i].Category == category).ToList();
            int at = places.FindIndex(i => this[i].ClassName == className);
            int to = at + step;
            if (to < 0 || to >= places.Count)
                return;
            SpecSheetClassOrderItem item = this[places[at]];
            this[places[at]] = this[places[to]];
            this[places[to]] = item;
        }
    }
}

namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>A note of a group (class) of the spec sheet, as the editor writes it (a spec note).</summary>
    public class GroupNote : SpecNote
    {
        public GroupNote(string groupName, string note)
            : base(groupName, note)
        {
        }
    }
}
