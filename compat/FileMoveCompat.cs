// The .NET Core 3 File.Move(source, destination, overwrite) call, for code built on net48.
namespace System.IO
{
    internal static class FileMoveCompat
    {
        extension(File)
        {
            public static void Move(string sourceFileName, string destFileName, bool overwrite)
            {
                if (overwrite && File.Exists(destFileName)) File.Delete(destFileName);
                File.Move(sourceFileName, destFileName);
            }
        }
    }
}
