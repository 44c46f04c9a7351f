/*
 * Holds the shared string names that Program uses: output file and folder names, the log column
 * headings, the source column names and the target column names they are copied to, and the log
 * status words. The fields are public static and not readonly, so any code can reassign them.
 */
namespace Autodesk.ProcessPower.PnP3dAPtoCSVConverter;

class Helper
{
    #region Strings

    public static string LogFileName = "Migration_Log.txt";
    public static string BranchTableFileName = "BranchTable.txt";
    public static string BranchTokensTableFileName = "BranchTokensTable.txt";

    public static string TemporaryFolderName = "SpecMigration";
    public static string DataTablesFolderName = "DataTables";
    public static string MiscTablesFolderName = "MiscTables";

    public static string LogFileHeader_FileName = "FileName";
    public static string LogFileHeader_FileType = "FileType";
    public static string LogFileHeader_FolderName = "FolderName";
    public static string LogFileHeader_Status = "Status";

    #region AP TableColumn/Properties

    /// <summary>
    /// Read from every source part table. IsSupportedAutoPlantFile requires this column in the
    /// first listed table.
    /// </summary>
    public static string AP_Prop_ClassName = "CLASS_NAME";

    public static string AP_Prop_BTMainSize = "MainSizeColumn";
    public static string AP_Prop_BTBranchSize = "BranSizeRow";
    /// <summary>
    /// Copied into TOKEN_DEF of the branch table output. Token is read only from SpecBranch_Tokens.
    /// </summary>
    public static string AP_Prop_BTBranchValue = "BranchValue";
    public static string AP_Prop_BTToken = "Token";
    
    #endregion
    #region P3D TableColumn/Properties
    /// <summary>
    /// Appended as an extra last column to each part table output, holding the CLASS_NAME value.
    /// </summary>
    public static string P3D_Prop_ClassName = "CLASS_NAME_DEF";
    public static string P3D_Prop_SizeGuid = "PART_SIZE_ID_DEF";
    public static string P3D_Prop_FamilyGuid = "PART_FAMILY_ID_DEF";

    public static string P3D_Prop_BTMainSize = "MAIN_SIZE_DEF";
    public static string P3D_Prop_BTBranchSize = "BRANCH_SIZE_DEF";
    public static string P3D_Prop_BTToken = "TOKEN_DEF";

    #endregion

    /// <summary>
    /// A failed log row holds ERROR in both the FileType and FolderName columns.
    /// </summary>
    public static string ErrorType_Error = "ERROR";
    public static string ErrorType_Success = "SUCCESS";

    #endregion
}
