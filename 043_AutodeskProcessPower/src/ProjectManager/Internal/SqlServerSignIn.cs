/*
 * Reads SQL Server connection settings from a database link file, or from the "PnId" part of a
 * plant project, and shows a modal dialog that collects SQL credentials. GetSqlAuthInfoFromProject
 * looks up that part and passes its data cache file to GetSqlAuthInfoFromDcf, which fills the out
 * values and reports whether SQL authentication rather than integrated security is in use.
 * GetUserSqlServerSignIn pre-fills the dialog with the caller's values. It returns the edited
 * values only when the user confirms.
 */
using System;

using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.ProjectManager.Internal
{
    public static class SqlServerSignIn
    {
        /// <summary>
        /// The out values are set before any check, so an early false return still leaves
        /// dataSource, username and password null and dbName empty.
        /// </summary>
        public static bool GetSqlAuthInfoFromDcf(
            out string dataSource,
            out string dbName,
            out string username,
            out string password,
            string fileName)
        {
            dataSource = null;
            dbName = String.Empty;
            username = null;
            password = null;

            if (String.IsNullOrEmpty(fileName))
            {
                return false;
            }

            PnPDatabaseLink dbLink = PnPDatabaseLink.FromXmlFile(fileName);
            dataSource = dbLink.GetParameter("Data Source") as string;
            dbName = dbLink.GetParameter("Initial Catalog") as string;
            // The user name and password stay null when the link lacks them, even if the method
            // then returns true.
            if(dbLink.Contains(PnPDatabaseLink.UserIDParam))
            {
                username = dbLink.GetParameter(PnPDatabaseLink.UserIDParam) as string;
            }
            if (dbLink.Contains(PnPDatabaseLink.PasswordParam))
            {
                password = dbLink.GetParameter(PnPDatabaseLink.PasswordParam) as string;
            }

            // This unboxes the parameter, so a missing or non-bool "Integrated Security" value
            // throws instead of returning false.
            bool isWindowsAuth = (bool)(object)dbLink.GetParameter("Integrated Security");
            return !isWindowsAuth;
        }

        public static bool GetSqlAuthInfoFromProject(
            out string dataSource,
            out string dbName,
            out string username,
            out string password,
            PlantProject prj)
        {
            dataSource = null;
            dbName = String.Empty;
            username = null;
            password = null;

            if (prj == null)
            {
                return false;
            }

            string name = "PnId";
            // Only the "PnId" part's data cache file is consulted, and a missing part gives false
            // with the default out values.
            Project proj = prj.ProjectParts[name];
            if (proj == null)
            {
                return false;
            }

            return GetSqlAuthInfoFromDcf(out dataSource, out dbName, out username, out password, proj.DataCacheFile);
        }

        public static bool GetUserSqlServerSignIn(ref string username, ref string password, System.Windows.Forms.IWin32Window owner, System.Drawing.Icon dialogIcon, string projectName)
        {
            // The using block disposes the form, so the values are read from its fields before the
            // block ends.
            using (Internal.frmSqlServerSignIn frmSignIn = new Internal.frmSqlServerSignIn(projectName))
            {
                if (dialogIcon != null)
                {
                    frmSignIn.Icon = dialogIcon;
                }


                // The form's setters ignore null, so null inputs leave whatever text the form's
                // resources put in the fields.
                frmSignIn.Username = username;
                frmSignIn.Password = password;

                System.Windows.Forms.DialogResult result;
                if (owner != null)
                {
                    result = frmSignIn.ShowDialog(owner);
                }
                else
                {
                    result = frmSignIn.ShowDialog();
                }

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    username = frmSignIn.Username;
                    password = frmSignIn.Password;
                    return true;
                }
            }
            // These lines are reached only when the dialog closes without OK. The caller's
            // existing values are overwritten with null.
            username = null;
            password = null;
            return false;
        }
    }
}
