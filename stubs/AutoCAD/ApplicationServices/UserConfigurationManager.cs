// Stand-in for the CAD host's user profile store (Autodesk.AutoCAD.ApplicationServices.UserConfigurationManager):
// one settings section (ConfigurationSection, in Windows/PaletteSet.cs) per dialog class, kept in memory for the life
// of the host.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed class UserConfigurationManager
    {
        private readonly ConfigurationSection m_root = new ConfigurationSection();

        /// <summary>The section of a dialog, by its class name.</summary>
        public IConfigurationSection OpenDialogSection(object dialog) => m_root.CreateSubsection(dialog.GetType().FullName);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static UserConfigurationManager UserConfigurationManager { get; } = new UserConfigurationManager();
    }
}
