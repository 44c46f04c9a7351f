/*
 * Defines the enumerations the report creator uses for message dialogs, report locations,
 * new-report kinds, query sources, output splitting, export targets and variables. Only OutputType
 * and TargetType carry TypeConverter attributes, so tools that honour that attribute convert their
 * values through OutputTypeConverter and TargetTypeConverter instead of the default enum
 * converter.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.ProcessPower.ReportCreatorUtils;

namespace Autodesk.ProcessPower.ReportCreator
{
    public enum MessageFormStyle
    {
        Info,
        Warning,
        Error,
        OkCancel,
        YesNoQuestion,
        YesNoCancelQuestion
    }

    public enum LocationType
    {
        General,
        Project,
        Custom
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal to this assembly; Variables below is
    /// the same.
    /// </summary>
    enum NewReportType
    {
        Blank,
        Template
    }

    public enum QueryType
    {
        PIDClasses,
        Drawings,
        Plant3DClasses
    }

    [TypeConverter(typeof(OutputTypeConverter))]
    public enum OutputType
    {
        OneReportPerProject,
        OneReportPerDrawing,
        OneReportPerObject,
    }

    [TypeConverter(typeof(TargetTypeConverter))]
    public enum TargetType
    {
        Printer,
        Pdf,
        Html,
        Mht,
        Text,
        Csv,
        Xls,
        Rtf,
        Image
    }

    enum Variables
    {
        /// <summary>
        /// Project name.
        /// </summary>
        ProjectName,
        /// <summary>
        /// Project path.
        /// </summary>
        ProjectPath,
        DrawingTitle,
        DrawingPath,
        DrawingName,
        Date,
        Time,
        Counter,
        ReportConfigurationName,
        ObjectPID
    }
}
