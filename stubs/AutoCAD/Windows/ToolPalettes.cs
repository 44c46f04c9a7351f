// Stand-in for the host's tool palettes (Autodesk.AutoCAD.Windows.ToolPalette): palettes by name, each holding its
// tools (a name, a description and the properties the tool keeps). The host runner's TOOLPALETTES shows the palette
// window (TPSTATE 1), TOOLPALETTESCLOSE hides it (TPSTATE 0).
namespace Autodesk.AutoCAD.Windows.ToolPalette
{
    public class ToolPaletteManager
    {
        public static ToolPaletteManager Manager { get; } = new ToolPaletteManager();

        public List<Palette> Palettes { get; } = new List<Palette>();

        /// <summary>The palette of that name (without case), or null.</summary>
        public Palette FindPalette(string name)
        {
            return Palettes.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Takes the palette of that name away; false when there is none.</summary>
        public bool RemovePalette(string name)
        {
            return Palettes.RemoveAll(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) > 0;
        }
    }

    public class Palette
    {
        public Palette(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public List<Tool> Tools { get; } = new List<Tool>();
    }

    public class Tool
    {
        public Tool(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
