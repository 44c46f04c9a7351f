/*
 * Maps a file name to a MIME type string.
 */
namespace Autodesk.Storage.Client.Internals
{
    public interface IMimeTypes
    {
        string GetMimeType(string filename);
    }
}
