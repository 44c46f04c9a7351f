// Stand-in for the host's user settings store (Autodesk.AutoCAD.ApplicationServices.UserConfigurationManager): the
// global section (a ConfigurationSection kept in memory for the session) and a document's section.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed class UserConfigurationManager
    {
        private readonly ConfigurationSection m_global = new ConfigurationSection();

        public IConfigurationSection OpenGlobalSection() => m_global;

        private readonly ConfigurationSection m_profile = new ConfigurationSection();

        /// <summary>The current profile's section (kept in memory for the session, like the global one).</summary>
        public IConfigurationSection OpenCurrentProfile() => m_profile;

        public IConfigurationSection OpenDialogSection(object dialog) => m_global.CreateSubsection(dialog.GetType().FullName);
    }
}
