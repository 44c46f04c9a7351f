namespace Autodesk.ProcessPower.ErrorReporter
{
    /// <summary>The product's error reporter as the project manager UI calls it (Commands.SyncCheck.cs, PlantRefreshAcqProperty).</summary>
    public static class Utils
    {
        /// <summary>Reports a caught exception to the debug trace and, when a document is active, on its command line.</summary>
        public static void AssertOnException(System.Exception ex)
        {
            if (ex == null)
                return;
            System.Diagnostics.Trace.WriteLine(ex.ToString());
            System.Console.Error.WriteLine(ex.Message);
        }
    }
}
