// Stand-in for the host database's SaveAs with the drawing's security (password/signature) parameters, and those
// parameters: the stand-in's drawings carry no security, so the file is written in the current format.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed class SecurityParameters
    {
    }

    public sealed partial class Database
    {
        public void SaveAs(string fileName, SecurityParameters security) => SaveAs(fileName, DwgVersion.Current);
    }
}
