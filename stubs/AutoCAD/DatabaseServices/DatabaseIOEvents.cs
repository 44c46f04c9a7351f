// Stand-in for the host's drawing save events (Autodesk.AutoCAD.DatabaseServices): Database.BeginSave and SaveComplete,
// raised by Database.SaveAs with the file written.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);

    public sealed partial class Database
    {
        public event DatabaseIOEventHandler BeginSave;
        public event DatabaseIOEventHandler SaveComplete;
    }
}
