using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.IO;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Process-wide layout store keyed by alias strings. The Save and Load methods work only on the
    /// in-memory collection; ToXmlFile and FromXmlFile move it to and from disk. Every in-memory
    /// call swallows all exceptions, so handling layouts never interrupts the UI.
    /// </summary>
    public static class UserSettings
    {
        #region Constants & Fields

        static private string mruProjectsSettingsName = "MostRecentlyUsedProjectsSettings";
        static private UserSettingsCollection m_settings = new UserSettingsCollection();

        #endregion

        #region Public Functions

        //Save the form settings to the user settings collection  - it is done in the memory
        public static void SaveFormSettings(string formAlias, Form form)
        {
            try
            {
                m_settings.Add(formAlias, new UserSettingsCollection.FormSettings(form));
            }
            catch (Exception)
            {
                //Ignore any problems
            }
        }

        //Load the form settings from the user settings collection - it is done in the memory
        public static bool LoadFormSettings(string formAlias, Form form)
        {
            try
            {
                m_settings.LookupApply<UserSettingsCollection.FormSettings, Form>(formAlias, form);
            }
            catch (Exception)
            {
                //Ignore any problems
            }

            // This and the other Load methods always return false, whether or not stored settings
            // were found and applied.
            return false;
        }

        //Save the splitter settings to the user settings collection  - it is done in the memory
        public static void SaveSplitterSettings(string formAlias, string splitterAlias, SplitContainer splitter)
        {
            try
            {
                // Control entries are keyed "form.control". For example, "Main" and "Split1" give
                // the key "Main.Split1".
                m_settings.Add(formAlias + '.' + splitterAlias, new UserSettingsCollection.SplitterSettings(splitter));
            }
            catch (Exception)
            {
                //Ignore any problems
            }
        }

        //Load the splitter settings from the user settings collection - it is done in the memory
        public static bool LoadSplitterSettings(string formAlias, string splitterAlias, SplitContainer splitter)
        {
            try
            {
                m_settings.LookupApply<UserSettingsCollection.SplitterSettings, SplitContainer>(formAlias + '.' + splitterAlias,
                    splitter);
            }
            catch (Exception)
            {
                //Ignore any problems
            }

            return false;
        }

        //Save the list view settings to the user settings collection  - it is done in the memory
        public static void SaveListViewSettings(string formAlias, string listViewAlias, ListView listView)
        {
            try
            {
                m_settings.Add(formAlias + '.' + listViewAlias, new UserSettingsCollection.ListViewSettings(listView));
            }
            catch (Exception)
            {
                //Ignore any problems
            }
        }

        //Load the list view settings from the user settings collection - it is done in the memory
        public static bool LoadListViewSettings(string formAlias, string listViewAlias, ListView listView)
        {
            try
            {
                m_settings.LookupApply<UserSettingsCollection.ListViewSettings, ListView>(formAlias + '.' + listViewAlias,
                    listView);
            }
            catch (Exception)
            {
                //Ignore any problems
            }

            return false;
        }

        //Save the data grid view settings to the user settings collection  - it is done in the memory
        public static void SaveDataGridViewSettings(string formAlias, string gridViewAlias, DataGridView dgv)
        {
            try
            {
                m_settings.Add(formAlias + '.' + gridViewAlias, new UserSettingsCollection.DataGridViewSettings(dgv));
            }
            catch (Exception)
            {
                //Ignore any problems
            }
        }

        //Load the  data grid view settings from the user settings collection - it is done in the memory
        public static bool LoadDataGridViewSettings(string formAlias, string dataGridViewAlias, DataGridView dgv)
        {
            try
            {
                m_settings.LookupApply<UserSettingsCollection.DataGridViewSettings, DataGridView>(formAlias + "." + dataGridViewAlias,
                    dgv);
            }
            catch (Exception)
            {
                //Ignore any problems
            }

            return false;
        }

        //Get the most recently used projects (mru)
        public static StringCollection GetMostRecentlyUsedProjects()
        {
            StringCollection mruProjects = new StringCollection();

            try
            {
                m_settings.LookupApply<UserSettingsCollection.MostRecentlyUsedProjectsSettings, StringCollection>(
                    mruProjectsSettingsName, mruProjects);

                // An empty stored list falls back to AutocadUtils.MostRecentlyUsedAutocadProjects.
                // On any failure, the list gathered so far is returned, which may be empty.
                if (mruProjects.Count == 0)
                {
                    mruProjects = AutocadUtils.MostRecentlyUsedAutocadProjects();
                }
            }
            catch (Exception)
            {
                //Ignore any problems
            }

            return mruProjects;
        }

        //Save the most recently used project (mru)
        public static void SaveMostRecentlyUsedProjects(StringCollection mruProjects)
        {
            try
            {
                m_settings.Add(mruProjectsSettingsName, new UserSettingsCollection.MostRecentlyUsedProjectsSettings(mruProjects));
            }
            catch (Exception)
            {
                //Ignore any problems
            }
        }

        //Load the user settings from the last known place we saved them to
        public static void FromXmlFile()
        {
            string allusersSettingsFilePath = ReportCreatorConstants.UserSettingsFilePath;
            // A missing file leaves the in-memory settings unchanged and raises no error.
            if (File.Exists(allusersSettingsFilePath))
            {
                UserSettingsStorage.FromXmlFile(allusersSettingsFilePath, m_settings);
            }
        }

        public static void ToXmlFile()
        {
            // Unlike the in-memory calls, failures here are not caught and reach the caller.
            UserSettingsStorage.ToXmlFile(ReportCreatorConstants.UserSettingsFilePath, m_settings);
        }

        #endregion
    }
}
