/*
 * Describes one table by name, schema and display text; ToString returns the display text for any
 * control that shows the item.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    public class TableItem
    {
        public string Name { get; set; }
        public string Schema { get; set; }
        public string DisplayName { get; set; }

        public override string ToString()
        {
            // Name and Schema play no part here, so items with equal DisplayName look identical.
            return DisplayName;
        }
    }
}
