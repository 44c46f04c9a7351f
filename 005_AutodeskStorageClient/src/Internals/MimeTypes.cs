namespace Autodesk.Storage.Client.Internals
{
    /// <summary>The internal implementation of <see cref="IMimeTypes"/>, simply passes through to the package.</summary>
    public class MimeTypes : IMimeTypes
    {
        /// <inheritdoc />
        public string GetMimeType(string filename)
        {
            // There is no handling of its own here: the result is whatever MimeMapping returns for
            // the name.
            return MimeMapping.MimeUtility.GetMimeMapping(filename);
        }
    }
}
