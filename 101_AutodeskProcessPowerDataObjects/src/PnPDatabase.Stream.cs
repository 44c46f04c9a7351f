namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPDatabase
    {
        /// <summary>
        /// Opens the database held in a stream (a package part): the stream is copied to a file of the
        /// given name in a new temporary folder, which is opened.
        /// </summary>
        public static PnPDatabase Open(string name, Stream stream)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string fileName = Path.Combine(folder, Path.GetFileName(name));
            using (FileStream file = File.Create(fileName))
                stream.CopyTo(file);
            return Open(fileName);
        }
    }
}
