namespace PerfMonAgent.Command
{
    /// <summary>
    /// The command given on the command line as /Name; kUsage is also chosen by /?.
    /// </summary>
    enum CommandAction
    {
        kUsage,
        kStart,
        kStop,
        kMonitor
    }
}
