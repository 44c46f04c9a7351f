namespace PerfMonAgent.Utility
{
    /// <summary>
    /// Exit codes of the agent. kOk is 0; Start returns the monitor's id negated on success.
    /// </summary>
    enum ReturnCode
    {
        kOk = 0,
        kNoConfig,
        kNoAcEvents,
        kLoggerFailed,
        kCantSaveConfig,
        kCantLaunchMonitor,
        kProxyAuthenticationRequired
    }
}
