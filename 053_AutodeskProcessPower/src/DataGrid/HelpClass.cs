// Disable missing XML comment warning
#pragma warning disable CS1591

namespace Autodesk.ProcessPower.DataGrid;

/// <summary>
/// Utility class to invoke the help file (help.xml).
/// </summary>
/// <remarks>
/// Each help topic is represented by a unique topic ID. The topic
/// IDs are constants in this class.
/// </remarks>
internal class HelpHookup
{
    public const string HELP_TOPIC_ID_DATAMANAGERPROJECTREPORTS = "DataManagerProjectReports";
    public const string HELP_TOPIC_ID_DATAMANAGER_CMD = "DATAMANAGER";

    /// <summary>
    /// global:: is required because this class's own name HelpHookup would otherwise hide the
    /// ProcessPower-level HelpHookup.
    /// </summary>
    public static void InvokeHelp(string topicID)
    {
        global::Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID);
    }
}

/// <summary>
/// Interface to invoke help
/// </summary>
public static class HelpClass
{
    /// <summary>
    /// Invokes help topic
    /// </summary>
    /// <param name="sTopic">Help topic Id</param>
    public static void InvokeHelp(string sTopic)
    {
        // Public entry point that forwards to the internal HelpHookup.
        HelpHookup.InvokeHelp(sTopic);
    }
}
