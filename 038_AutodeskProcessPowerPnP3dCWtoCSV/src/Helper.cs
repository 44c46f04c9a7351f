/*
 * Collects the fixed names the converter shares, as static string fields: the temporary folder,
 * the output subfolders, the log file, the log's column headings, property keys, and the status
 * and error messages that Program writes to the log or shows to the user. The class has no
 * behavior of its own.
 */
using System.IO;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dCWtoCSVConverter
{
    class Helper
    {
        public Helper() { }

        // Constant strings
        public static string LogFileName = "Migration_Log.txt";
        public static string BranchTableFileName = "BranchTable.txt";
        public static string BranchTokensTableFileName = "BranchTokensTable.txt";
        /// <summary>
        /// Created under the system temporary path. Program deletes and recreates this folder at
        /// the start of each run, so earlier output there is removed.
        /// </summary>
        public static string TemporaryFolderName = "SpecMigration";
        /// <summary>
        /// Subfolder of each spec output folder that receives one text table per converted part
        /// section.
        /// </summary>
        public static string DataTablesFolderName = "DataTables";
        public static string MiscTablesFolderName = "MiscTables";
        /// <summary>
        /// The four log columns, in this order. Every log row Program writes has four fields in the
        /// same order.
        /// </summary>
        public static string LogFileHeader_FileName = "FileName";
        public static string LogFileHeader_FileType = "FileType";
        public static string LogFileHeader_FolderName = "FolderName";
        public static string LogFileHeader_Status = "Status";

        public static string AP_Prop_ClassName = "CLASS_NAME";
        public static string AP_Prop_GType = "GTYPE";
        public static string AP_Prop_SType = "STYPE";
        public static string AP_Prop_Catalog = "CATALOG";
        public static string AP_Prop_ShortDesc = "SHORT_DESC";
        /// <summary>
        /// AP_Prop_Schedule and AP_Prop_Facing hold separate keys, so each lookup returns its own
        /// value.
        /// </summary>
        public static string AP_Prop_Schedule = "SCHEDULE";
        public static string AP_Prop_Rating = "RATING";
        public static string AP_Prop_Facing = "FACING";
        public static string AP_Prop_EndCond1 = "END_COND_1";
        public static string AP_Prop_Manufacturer = "MANU_FACT";
        public static string AP_Prop_MainSize = "MAIN_SIZE";
        public static string AP_Prop_RunSize = "RUN_SIZE";
        public static string AP_Prop_BranchSize = "BRAN_SIZE";
        public static string AP_Prop_SystemId = "SYS_ID";
        public static string AP_Prop_BTMainSize = "MainSizeColumn";
        public static string AP_Prop_BTBranchSize = "BranSizeRow";
        public static string AP_Prop_BTBranchValue = "BranchValue";
        public static string AP_Prop_BTToken = "Token";

        /// <summary>
        /// Program declares its own P3D_Prop_ClassName with the same value and uses that one for
        /// the first header column.
        /// </summary>
        public static string P3D_Prop_ClassName = "CLASS_NAME_DEF";
        public static string P3D_Prop_SizeGuid = "PART_SIZE_ID_DEF";
        public static string P3D_Prop_FamilyGuid = "PART_FAMILY_ID_DEF";
        public static string P3D_Prop_BTMainSize = "MAIN_SIZE_DEF";
        public static string P3D_Prop_BTBranchSize = "BRANCH_SIZE_DEF";
        public static string P3D_Prop_BTToken = "TOKEN_DEF";

        /// <summary>
        /// Written into the Status column on success, and into the FileType and FolderName columns
        /// of a failed file's row.
        /// </summary>
        public static string ErrorType_Error = "ERROR";
        public static string ErrorType_Success = "SUCCESS";
        /// <summary>
        /// These messages become exception text. Main shows each in a message box and writes it
        /// into the Status column of the failing file's log row.
        /// </summary>
        public static string ErrorType_InvalidFilePath = "Invalid file path.";
        public static string ErrorType_DoesNotExist = "File does not exist.";
        public static string ErrorType_InvalidFileType = "Invalid file type.";
        public static string ErrorType_CannotOpenFile = "Cannot open file.";
        public static string ErrorType_CannotOpenDataFile = "Cannot open Spec\\DataFile.tbl file.";
        public static string ErrorType_FileTypeUndeter = "Cannot determine file type.";
        public static string ErrorType_ConversionFail = "Conversion Failed.";
        public static string ErrorType_CannotFindTemp = "Cannot get to temporary storage location.";
    }
}
