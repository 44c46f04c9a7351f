using System.ComponentModel;

namespace Autodesk.ProcessPower.ReportCreatorUtils
{
    #region public enumerations
    //========================================================================================================================    
    public enum StandardType
    {
        /// <summary>
        /// Zero is Unknown, so a default or unset value never reads as a real standard.
        /// </summary>
        Unknown = 0,
        DIN,
        ISA,
        ISO,
        JIS,
        PIP
    };

    //========================================================================================================================
    [TypeConverter(typeof(SortOrderTypeConverter))]
    public enum SortOrderType
    {
        /// <summary>
        /// Unsorted.
        /// </summary>
        None,
        /// <summary>
        /// Sorts the values in an ascending order.
        /// </summary>
        Ascending,
        /// <summary>
        /// Sorts the values in an descending order.
        /// </summary>
        Descending
    };

    //========================================================================================================================    
    public enum ErrorCode
    {
        /// <summary>
        /// Values are implicit from zero, so a new code must be added at the end or every later
        /// number shifts.
        /// </summary>
        AcadException = 0,
        InvalidXmlFile,
        InvalidXPathExpression,
        XmlNodeNotFound,
        NoValidXmlNodeFound,
        ClassDefinitionNotFound,
        ClassDefinitionColumnNotFound,
        BaseTableNotFound,
        FailedToOpenDatabase,
        DatabaseDoesNotExist,
        DatabaseAlreadyOpenedInExclusiveMode,
        FailedToWriteDataInDatabase,
        FailedToGenerateViewData,
        FileNotFound
    };
    //========================================================================================================================
    enum Category
    {
        /// <summary>
        /// A class or a property in Class Hierarchy.
        /// </summary>
        ClassOrProperty = 0,
        /// <summary>
        /// A report in Report Files view.
        /// </summary>
        Report,
        /// <summary>
        /// These three follow Report, so their values are implicit; inserting a member before them
        /// renumbers them.
        /// </summary>
        ProjectProperty,
        ProjectCategory,
        DrawingProperty
    };

    #endregion public enumerations
}
