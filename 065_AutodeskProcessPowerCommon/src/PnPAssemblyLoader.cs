using System;
using System.IO;
using System.Reflection;

namespace Autodesk.ProcessPower.Common;

public class PnPAssemblyLoader
{
    /// <summary>
    /// Adds the AssemblyResolve handler to the current application domain.
    /// </summary>
    public static void AddAssemblyResolveHandler()
    {
        AppDomain domain = AppDomain.CurrentDomain;
        domain?.AssemblyResolve += LoadRelatedAssembly;
    }
    /// <summary>
    /// Prepends the root directory to the PATH environment variable.
    /// </summary>
    public static void UpdateEnvironmentVariable()
    {
        AddPathToEnv(AcadRoot());
    }
    /// <summary>
    /// Adds path of value new path to the environment of PATH
    /// </summary>
    public static void AddPathToEnv(string newpath)
    {
        if (string.IsNullOrEmpty(newpath))
            return;
        string pathVar = Environment.GetEnvironmentVariable("PATH");
        // The ";" separator assumes a Windows PATH; an unset PATH leaves a trailing separator.
        Environment.SetEnvironmentVariable("PATH", newpath + ";" + pathVar);
    }

    /// <summary>
    /// Resolves a requested assembly from the directory above the loaded dll.
    /// </summary>
    private static Assembly LoadRelatedAssembly(
    object? sender,
    ResolveEventArgs args)
    {
        var reqAssembly = new AssemblyName(args.Name);
        // Only the simple name is used, so version, culture and public key token in the request
        // are ignored and any file with that name is loaded.
        string rqrdPath = Path.Combine(AcadRoot(), reqAssembly.Name + ".dll");
        Assembly loadme;

        if (File.Exists(rqrdPath))
            loadme = Assembly.LoadFrom(rqrdPath);
        else
            return null;

        return loadme;
    }
    private static string AcadRoot()
    {
        // Relative to this assembly's file, not the host process, so the root moves with the
        // add-in.
        return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "..");
    }
}
