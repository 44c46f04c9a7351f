using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;
using PnPSQLServerConverter.Properties;

namespace PnPSQLServerConverter
{
    /// <summary>
    /// Start: PnPSQLServerConverter project.xml eConvert|eCopy|eMove server databasePrefix [userId password].
    /// Each project part's database goes to databasePrefix_partName on the server (Windows security
    /// unless a user and password are given); on a failure the parts done so far are reverted.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            OperateType operation;
            // Operation names are matched case-insensitively; eNone parses but is rejected here.
            if (args.Length < 4 || !Enum.TryParse(args[1], true, out operation) || operation == OperateType.eNone)
            {
                Console.Error.WriteLine("usage: PnPSQLServerConverter project.xml eConvert|eCopy|eMove server databasePrefix [userId password]");
                // Exit codes: 2 for bad arguments, 1 for any later failure, 0 on success.
                return 2;
            }
            // Six or more arguments select a SQL login; with exactly five, the fifth is ignored
            // and Windows security is used.
            DatabaseParams target = new DatabaseParams { Server = args[2], Database = args[3], Security = args.Length < 6 };
            if (!target.Security)
            {
                target.UserID = args[4];
                target.Password = args[5];
            }

            string prjName = string.Empty;
            List<ProjectPart> prjParts = new List<ProjectPart>();
            if (!ConvertUtils.ParseProject(args[0], ref prjName, prjParts))
                return 1;
            if (prjParts.Count == 0)
            {
                ConvertUtils.ShowMessage(Resources.IDS_NO_PROJECTPARTS, Resources.IDS_ERROR_DLG_TITLE);
                return 1;
            }

            string msg = string.Empty;
            if (!ConvertUtils.TestSQLConnection(target.Server, target.UserID, target.Password, ref msg))
            {
                ConvertUtils.ShowMessage(msg, Resources.IDS_ERROR_DLG_TITLE);
                return 1;
            }
            // Indexes line up with prjParts and are reused below; prefix "Plant" and part "PnId"
            // give "Plant_PnId".
            string[] dbnames = prjParts.ConvertAll(p => target.Database + "_" + p.Name).ToArray();
            bool connectionFailed;
            // All target names are checked before any part is touched, so a clash stops the run
            // with nothing to revert.
            if (!ConvertUtils.TestSQLServerDatabaseNames(target.Server, target.UserID, target.Password, dbnames, out connectionFailed, ref msg))
            {
                ConvertUtils.ShowMessage(connectionFailed ? msg : Resources.IDS_FailedToCreateDatabase, Resources.IDS_ERROR_DLG_TITLE);
                return 1;
            }

            // Anything other than eConvert or eCopy is treated as a move, matching the branch
            // below.
            int optype = operation == OperateType.eConvert ? ConvertUtils.CONVERT : operation == OperateType.eCopy ? ConvertUtils.COPY : ConvertUtils.MOVE;
            for (int i = 0; i < prjParts.Count; i++)
            {
                ProjectPart part = prjParts[i];
                part.TargetDatabase = new DatabaseParams { Server = target.Server, Database = dbnames[i], Security = target.Security, UserID = target.UserID, Password = target.Password };
                bool done;
                if (operation == OperateType.eConvert)
                    done = ConvertUtils.ConvertToSQLServerDatabase(part.TargetDatabase, part.DataCacheFilePath, ref msg);
                else
                {
                    // The part's data cache file is already a link to its server database.
                    PnPDatabaseLink source = PnPDatabaseLink.FromXmlFile(part.DataCacheFilePath);
                    // Only server, database and security mode come from the link; the user and
                    // password are the ones given for the target.
                    DatabaseParams sourceParams = new DatabaseParams
                    {
                        Server = source.GetParameter("Data Source") as string,
                        Database = source.GetParameter("Initial Catalog") as string,
                        Security = Convert.ToBoolean(source.GetParameter("Integrated Security")),
                        UserID = target.UserID,
                        Password = target.Password
                    };
                    done = operation == OperateType.eCopy
                        ? ConvertUtils.CopySQLServerDatabase(sourceParams, part.TargetDatabase, part.DataCacheFilePath, ref msg)
                        : ConvertUtils.MoveSQLServerDatabase(sourceParams, part.TargetDatabase, part.DataCacheFilePath, ref msg);
                }
                if (!done)
                {
                    ConvertUtils.ShowMessage(msg, optype == ConvertUtils.CONVERT ? Resources.IDS_CONVERT_FAIL_DLG_TITLE : optype == ConvertUtils.COPY ? Resources.IDS_COPY_FAIL_DLG_TITLE : Resources.IDS_MOVE_FAIL_DLG_TITLE);
                    // The whole part list is passed, including parts after the failing one that
                    // were never processed.
                    ConvertUtils.RevertChanges(prjParts, optype);
                    return 1;
                }
            }
            ConvertUtils.ShowMessage(optype == ConvertUtils.CONVERT ? Resources.IDS_CONVERT_SUCCESS_MSG : optype == ConvertUtils.COPY ? Resources.IDS_COPY_SUCCESS_MSG : Resources.IDS_MOVE_SUCCESS_MSG,
                optype == ConvertUtils.CONVERT ? Resources.IDS_CONVERT_SUCCESS_TITLE : optype == ConvertUtils.COPY ? Resources.IDS_COPY_SUCCESS_TITLE : Resources.IDS_MOVE_SUCCESS_TITLE);
            return 0;
        }
    }
}
