/*
 * Answers whether a joint type or an end code is already used in the current project's Piping
 * part. Joint types are looked up as rows of the P3dConnector database table. End codes are looked
 * up in the joint definitions of a configuration XML file in that part's directory.
 */
using System;
using System.IO;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    public class ConnectionHelper
    {
        private const string JointsConfigXmlFileName = "DefaultConnectorsConfig.xml";

        public static bool IsJointTypeInUse(string sJointType)
        {
            PlantProject oProject = PlantApplication.CurrentProject;
            // A missing project, part, database or table is reported as not in use.
            if (oProject == null) return false;

            Project oProjPart = oProject.ProjectParts["Piping"];
            if (oProjPart == null) return false;

            PnPDatabase oDb = oProjPart.DataLinksManager.GetPnPDatabase();
            if (oDb == null) return false;

            PnPTable oP3dConnectorTable = oDb.Tables["P3dConnector"];
            if (oP3dConnectorTable == null) return false;

            // Single quotes are doubled for the filter syntax, so O'X becomes JointType='O''X'; a
            // null type is matched as an empty string.
            string filter = string.Format("JointType='{0}'", (sJointType ?? string.Empty).Replace("'", "''"));

            PnPRow[] oRows = oP3dConnectorTable.Select(filter);

            if (oRows == null || oRows.Length < 1)
                return false;

            return true;
        }

        public static bool IsEndCodeInUse(string sEndCode, ref string sJointType)
        {
            PlantProject oProject = PlantApplication.CurrentProject;
            if (oProject == null) return false;

            Project oProjPart = oProject.ProjectParts["Piping"];
            if (oProjPart == null) return false;

            P3dJointCollection joints = null;
            try
            {
                // Any failure to read or parse the file is caught and reported as not in use.
                joints = P3dConnectorsConfiguration.FromXmlFile(Path.Combine(oProjPart.ProjectDirectory, JointsConfigXmlFileName)).Joints;
            }
            catch
            {
                return false;
            }
            // Each joint's first end conditions are checked before its second. The first
            // case-insensitive match wins and puts that joint's name in sJointType, which is
            // otherwise left untouched.
            foreach (P3dJoint joint in joints)
            {
                foreach (object endCode in joint.EndConditions1)
                {
                    if (endCode != null)
                        if (string.Compare(endCode.ToString(),sEndCode,StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            sJointType = joint.Name;
                            return true;
                        }
                }
                foreach (object endCode in joint.EndConditions2)
                {
                    if (endCode != null)
                        if (string.Compare(endCode.ToString(), sEndCode, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            sJointType = joint.Name;
                            return true;
                        }
                }
            }
           
            return false;
        }
    }
}
