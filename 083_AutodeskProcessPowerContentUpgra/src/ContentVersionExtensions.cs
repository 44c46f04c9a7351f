namespace Autodesk.ProcessPower.ContentUpgrade
{
    /// <summary>
    /// ContentVersion's checks in the extension form the spec and catalog editor (018) calls them in.
    /// </summary>
    public static class ContentVersionExtensions
    {
        public static string FileVersion(this string file) => ContentVersion.FileVersion(file);
        public static string RepositoryVersion(this Autodesk.ProcessPower.PartsRepository.PartsRepository repository) => ContentVersion.RepositoryVersion(repository);
        public static bool IsCurrentVersion(this string version) => ContentVersion.IsCurrentVersion(version);
        public static bool IsKnownVersion(this string version) => ContentVersion.IsKnownVersion(version);
    }
}
