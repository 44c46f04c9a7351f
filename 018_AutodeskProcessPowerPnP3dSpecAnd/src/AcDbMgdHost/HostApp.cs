/*
 * Resolves file lookups for the AutoCAD database host. FindFile maps the lookup hint to a default
 * extension, then asks the Windows SearchPath function twice: first with the standard search
 * order, then in the directories named by the ACAD environment variable. Both registry root keys
 * come from the PRODUCTREGROOT environment variable.
 */
namespace AcDbMgdHost
{
    using Autodesk.AutoCAD.DatabaseServices;
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    class HostApp : Autodesk.AutoCAD.DatabaseServices.HostApplicationServices
    {
        [DllImport("kernel32.dll", EntryPoint = "SearchPath")]
        static extern int SearchPath(string lpPath, string lpFileName, string lpExtension, int nBufferLength, StringBuilder lpBuffer, out IntPtr lpFilePart);

        public override string FindFile(string fileName, Database database, FindFileHint hint)
        {
            string format = null;
            // Hints not listed here leave format null, so the name is searched exactly as given;
            // e.g. "txt" with CompiledShapeFile is sought as "txt.shx".
            switch (hint)
            {
                case FindFileHint.CompiledShapeFile: format = ".shx"; break;
                case FindFileHint.TrueTypeFontFile: format = ".ttf"; break;
                case FindFileHint.PatternFile: format = ".pat"; break;
                case FindFileHint.ArxApplication: format = ".dbx"; break;
                case FindFileHint.FontMapFile: format = ".fmp"; break;
                case FindFileHint.XRefDrawing: format = ".dwg"; break;
            }
            StringBuilder buf = new StringBuilder(260, 260);
            IntPtr filePart;
            // SearchPath returns 0 when nothing is found, so the ACAD search runs only after the
            // default search fails, and null means neither found it.
            if (SearchPath(null, fileName, format, 260, buf, out filePart) == 0
                && SearchPath(Environment.ExpandEnvironmentVariables("%ACAD%"), fileName, format, 260, buf, out filePart) == 0)
                return null;
            return buf.ToString();
        }

        public override string UserRegistryProductRootKey => Environment.ExpandEnvironmentVariables("%PRODUCTREGROOT%");
        public override string MachineRegistryProductRootKey => Environment.ExpandEnvironmentVariables("%PRODUCTREGROOT%");
    }
}
