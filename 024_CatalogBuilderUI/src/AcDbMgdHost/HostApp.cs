/*
 * Resolves file lookups for a database host. It maps the requested file kind to a default
 * extension, then asks the Windows SearchPath function to find the file, first along the standard
 * search order and then in the folders named by the ACAD environment variable. Both registry root
 * keys are expanded from the same environment variable, so the user and machine roots are always
 * equal.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Text;


namespace AcDbMgdHost
{
    /// <summary>
    /// The user defined host application services object
    /// </summary>
    class HostApp : HostApplicationServices
    {
        /// <summary>
        /// Win32 search that returns the length of the found path copied into lpBuffer, or zero
        /// when nothing is found.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int SearchPath(string lpPath, string lpFileName,
                                            string lpExtension, int nBufferLength,StringBuilder lpBuffer, out IntPtr lpFilePart);

        public override string FindFile(string fileName, Database database,FindFileHint hint)
        {
            string strExt;
            // SearchPath appends the extension only when fileName has none, so a PatternFile hint
            // with "hatch" looks for "hatch.pat". Hints without a case pass null, and the name is
            // searched as given.
            switch (hint)
            {
                case FindFileHint.XRefDrawing:
                    {
                        strExt = ".dwg";
                        break;
                    }
                case FindFileHint.TrueTypeFontFile:
                    {
                        strExt = ".ttf";
                        break;
                    }
                case FindFileHint.CompiledShapeFile:
                    {
                        strExt = ".shx";
                        break;
                    }
                case FindFileHint.PatternFile:
                    {
                        strExt = ".pat";
                        break;
                    }
                case FindFileHint.ArxApplication:
                    {
                        strExt = ".dbx";
                        break;
                    }
                case FindFileHint.FontMapFile:
                    {
                        strExt = ".fmp";
                        break;
                    }
                default:
                    {
                        strExt = null;
                        break;
                    }
            }
            // The buffer capacity of 260 matches the length passed to SearchPath as nBufferLength.
            StringBuilder strBuf = new StringBuilder(260, 260);
            IntPtr nPerghPtr;
            if ((SearchPath(null, fileName, strExt, 260, strBuf, out nPerghPtr) == 0))
            {
                //Search the AutoCAD environment path also
                if((SearchPath(Environment.ExpandEnvironmentVariables("%ACAD%"), fileName, strExt, 260, strBuf, out nPerghPtr) == 0))
                {
                    // Null tells the caller the file was found in neither location.
                    return null;
                }
            }

            return strBuf.ToString();
        }

        public override string UserRegistryProductRootKey
        {
            get
            {
                return Environment.ExpandEnvironmentVariables("%PRODUCTREGROOT%");
            }
        }


        public override string MachineRegistryProductRootKey
        {
            get
            {
                return Environment.ExpandEnvironmentVariables("%PRODUCTREGROOT%");
            }
        }
    }
}
