using System;

namespace Autodesk.Storage.Client.Internals
{
    /// <summary>Methods to not throw on dispose of cleanup calls.</summary>
    public static class IgnoreCatch
    {
        /// <summary>Disposes all the items or dealocates them.</summary>
        /// <param name="args">The items to cleanup.</param>
        /// <returns>False, always.</returns>
        public static bool AndDispose(params IDisposable[] args)
        {
            foreach (var item in args)
            {
                // Null entries are skipped, and items are disposed in argument order. The false
                // result lets this run inside a catch filter without catching.
                item?.Dispose();
            }
            return false;
        }
    }
}
