/*
 * Holds string constants naming the states, attributes and True/False values recorded for CIP
 * points of the external database dialog. It also provides CreateWayPoint, which returns a new
 * PnPCIPWayPoint tagged with the s_XDB identifier.
 */
using System;

using Microsoft.Win32.SafeHandles;
using System.Windows;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.ExternalDatabase
{
    /// <summary>
    /// The CIP points used in the External Database dialog
    /// </summary>
    public class XDBCIP
    {
        #region Datasource CIP point
        public const string State_DataSource = "DATASOURCE";
        public const string Attribute_Provider = "PROVIDER";
        #endregion Datasource CIP point

        #region Attribute Specification CIP point
        public const string State_Property = "PROPERTY";

        public const string Attribute_MapButtonClicked = "MAPPING";
        public const string Attribute_Migrated = "MIGRATED";
        public const string Attribute_MapPropertiesButtonClicked = "MAPPED";
        #endregion Attribute Specification CIP point

        #region Cip Constants
        /// <summary>
        /// Boolean attribute values are spelled with these two strings rather than stored as bool.
        /// </summary>
        public const string Value_True = "True";
        public const string Value_False = "False";
        #endregion Cip Constants

        public static PnPCIPWayPoint CreateWayPoint(ADPOperationType opType)
        {
            return new PnPCIPWayPoint(PnPCIPWayPoint.s_XDB, "opType", false);
        }
    }
}
