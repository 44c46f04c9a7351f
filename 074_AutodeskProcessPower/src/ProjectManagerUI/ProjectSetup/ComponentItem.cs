/*
 * Holds one selectable component entry: an internal name, a display text, a checked flag and
 * whether a checkbox is shown. The constructor defaults to unchecked with the checkbox visible,
 * and every value stays settable afterwards.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class ComponentItem
    {
        public ComponentItem(string name, string displayName, bool bChecked = false, bool showCheckbox = true)
        {
            IsChecked = bChecked;
            Name = name;
            DisplayName = displayName;
            ShowCheckbox = showCheckbox;
        }

        public bool IsChecked { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool ShowCheckbox { get; set; }
    }
}
