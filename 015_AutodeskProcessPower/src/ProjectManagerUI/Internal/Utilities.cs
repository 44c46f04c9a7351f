using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;

namespace Autodesk.ProcessPower.ProjectManagerUI.Internal
{
    public static class Utilities
    {
        #region Utilities - Document

        /// <summary>
        /// Adds a blank document only when no document is open, and closes it unsaved on Dispose.
        /// If documents are already open, it adds and closes nothing.
        /// </summary>
        public class UnnamedZeroDocDocument : IDisposable
        {
            private Document m_doc;
            public UnnamedZeroDocDocument()
            {
                DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
                // if no documents are open, open a blank one for activating the dialog
                if (docs.Count == 0)
                {
                    // If adding fails, m_doc stays null and Dispose has nothing to close.
                    try
                    {
                        // Open blank document
                        // this method opens the blank document without sending notification events, so the blank document is managed 'silently'
                        m_doc = Autodesk.AutoCAD.ApplicationServices.DocumentCollectionExtension.Add(docs, "");
                    }
                    catch { }
                }
            }

            public void Dispose()
            {
                if (m_doc != null)
                {
                    try
                    {
                        // calling close here is useful for assuring that the drawing will be released if there are other plugins that hold a lock on the opened document, but
                        // relies on the fact that the document is still manageable at this point, ex. OrthoUpdateCommands.PurgeIfAnon() can fail at times if the user attempts
                        // to access more than one menu option at a time, but that won't happen very often if at all, and usually only happens when being hacky.
                        Autodesk.AutoCAD.ApplicationServices.DocumentExtension.CloseAndDiscard(m_doc);
                    }
                    catch { }
                }
            }
        }

        public static Document ZeroDocOpenDocument(DocumentCollection col, string fileName, bool forReadOnly)
        {
            return Autodesk.AutoCAD.ApplicationServices.DocumentCollectionExtension.Open(col, fileName, forReadOnly);
        }

        #endregion

        private static string s_hkcuProductKey;

        /// <summary>
        /// Returns defaultValue if the read throws, but a missing key comes back as null.
        /// </summary>
        private static object TryGetHKCUProductValue(string name, object defaultValue)
        {
            // Built once from the host's per-user registry root and reused on later calls.
            if (null == s_hkcuProductKey)
                s_hkcuProductKey = @"HKEY_CURRENT_USER\" + HostApplicationServices.Current.UserRegistryProductRootKey;
            object value = defaultValue;
            try
            {
                value = Microsoft.Win32.Registry.GetValue(s_hkcuProductKey, name, defaultValue);
            }
            catch (Exception)
            {
            }
            return value;
        }

        /// <summary>
        /// Gives the path of Project.xml in the folder stored under the named value, e.g.
        /// "Plants\P1" yields "Plants\P1\Project.xml". It gives an empty string when the value is
        /// missing, is not a string, or the file is absent.
        /// </summary>
        private static string TryGetHKCUProjectPath(string name)
        {
            string projectPath = string.Empty;
            try
            {
                string directory = (string)TryGetHKCUProductValue(name, string.Empty);
                if (!String.IsNullOrEmpty(directory))
                {
                    string path = System.IO.Path.Combine(directory, "Project.xml");
                    if (System.IO.File.Exists(path))
                    {
                        projectPath = path;
                    }
                }
            }
            catch (Exception)
            {
            }
            return projectPath;
        }


        /// <summary>
        /// Read from the registry on every access; nothing is cached.
        /// </summary>
        public static string DefaultProjectPath
        {
            get { return TryGetHKCUProjectPath("DefaultProject"); }
        }

        public static string SampleProjectPath
        {
            get { return TryGetHKCUProjectPath("SampleProject"); }
        }

        public static Boolean ReturnedFromIsometricEdit
        {
            get { return Commands.m_bReturnedFromIsometricEdit; }
        }

        public static Boolean ReturnedFromOrthographicEdit
        {
            get { return Commands.m_bReturnedFromOrthographicEdit; }
        }
    }
}
