/*
 * Holds one shared instance of each catalog builder command in static fields, which are created
 * when the class is first used. Read-only static properties hand these out, so every caller
 * receives the same command object. The commands are grouped into template, family and other
 * actions. Adding a command means adding both a field and a property that returns it.
 */
namespace CatalogBuilderUI
{
    public class CatalogBuilderCommands
    {
        #region Template Menu Commands

        /// <summary>
        /// Template commands. Each field is set once by its initializer and is not reassigned
        /// anywhere in this class.
        /// </summary>
        static TemplateNewCmd m_TemplateNewCmd = new TemplateNewCmd();
        static TemplateOpenCmd m_TemplateOpenCmd = new TemplateOpenCmd();
        static TemplateSaveCmd m_TemplateSaveCmd = new TemplateSaveCmd();
        static TemplateSaveAsCmd m_TemplateSaveAsCmd = new TemplateSaveAsCmd();

        public static TemplateNewCmd TemplateNew { get { return m_TemplateNewCmd; } }
        public static TemplateOpenCmd TemplateOpen { get { return m_TemplateOpenCmd; } }
        public static TemplateSaveCmd TemplateSave { get { return m_TemplateSaveCmd; } }
        public static TemplateSaveAsCmd TemplateSaveAs { get { return m_TemplateSaveAsCmd; } }

        #endregion

        #region Family Menu Commands

        /// <summary>
        /// Family commands, built the same way as the template commands.
        /// </summary>
        static FamilyNewCmd m_FamilyNewCmd = new FamilyNewCmd();
        static FamilyDuplicateCmd m_FamilyDuplicateCmd = new FamilyDuplicateCmd();
        static FamilyDeleteCmd m_FamilyDeleteCmd = new FamilyDeleteCmd();

        public static FamilyNewCmd FamilyNew { get { return m_FamilyNewCmd; } }
        public static FamilyDuplicateCmd FamilyDuplicate { get { return m_FamilyDuplicateCmd; } }
        public static FamilyDeleteCmd FamilyDelete { get { return m_FamilyDeleteCmd; } }

        #endregion

        #region Other Commands

        /// <summary>
        /// The remaining commands. BuildCatalog returns the BuildCatalogCmd that opens workbooks in
        /// the build dialog, Settings opens the settings dialog and Help opens the help topic.
        /// </summary>
        static PropertyEditorCmd m_PropertyEditorCmd = new PropertyEditorCmd();
        static ExportToExcelCmd m_ExportToExcelCmd = new ExportToExcelCmd();
        static BuildCatalogCmd m_BuildCatalogCmd = new BuildCatalogCmd();
        static SettingsCmd m_SettingsCmd = new SettingsCmd();
        static HelpCmd m_HelpCmd = new HelpCmd();

        public static PropertyEditorCmd PropertyEditor { get { return m_PropertyEditorCmd; } }
        public static ExportToExcelCmd ExportToExcel { get { return m_ExportToExcelCmd; } }
        public static BuildCatalogCmd BuildCatalog { get { return m_BuildCatalogCmd; } }
        public static SettingsCmd Settings { get { return m_SettingsCmd; } }
        public static HelpCmd Help { get { return m_HelpCmd; } }

        #endregion
    };
}
