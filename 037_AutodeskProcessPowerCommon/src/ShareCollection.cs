namespace Autodesk.ProcessPower.Common
{
    /// <summary>This machine as the network knows it (the machine a file is checked out on is compared with it).</summary>
    public static class ShareCollection
    {
        public static string GetComputerName()
        {
            return System.Environment.MachineName;
        }
    }
}
