namespace PerfMonAgent.Command
{
    /// <summary>
    /// Options given as /Name=value or /Name value. The numbers are the keys the commands read
    /// from their argument dictionaries.
    /// </summary>
    enum CommandOption
    {
        kUserId = 0,
        kPid = 1,
        kConfig = 2,
        kTrace = 3,
        kVernum = 4,
        kFile = 5,
        kDoNotSend = 6,
        kAuthentication = 7,
        kAnalyzeOnly = 8,
        kResultFile = 9,
        kUPIData = 11
    }
}
