/*
 * Converts spec files into tab-delimited part tables. Main takes spec file paths followed by a
 * library folder and a data file table path. It recreates the temporary output folder, opens the
 * migration log and parses the data file table. Each spec is checked, parsed into sections and
 * given its own output folder. ConvertSpec passes every section except INFORMATION and NOTES to
 * MigratePartTable, which finds the section's numeric data file, reads its part rows and writes
 * those whose size lies within the section's range. One log row is written per spec file, whether
 * it succeeds or fails.
 */
using Autodesk.ProcessPower.PnP3dCWtoCSVConverter;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

namespace Autodesk.ProcessPower.PnP3dCWtoCSVConverter
{
    class Program
    {
        // Table names
        public const string CWX_INFORMATION = "INFORMATION";
        public const string CWX_NOTES = "NOTES";
        /// <summary>
        /// LIBRARYSUBDIRECTORY is read from the INFORMATION section, while DATAFILESUBDIR,
        /// DATAFILENAME, STARTSIZE and ENDSIZE are read from each part section.
        /// </summary>
        public const string CWX_LIBSUBDIR = "LIBRARYSUBDIRECTORY";
        public const string CWX_DATAFILESUBDIR = "DATAFILESUBDIRECTORY";
        public const string CWX_DATAFILENAME = "DATAFILENAME";
        public const string CWX_PROGRAMCODE = "PROGRAMCODE";
        public const string CWX_DATABASEINDEX = "DATABASEINDEX";
        public const string CWX_STARTSIZE = "STARTSIZE";
        public const string CWX_ENDSIZE = "ENDSIZE";
        /// <summary>
        /// Key in the data file table whose value is added to every output row as one shared
        /// column.
        /// </summary>
        public const string CWX_DESC = "DESC";

        public const string P3D_Prop_ClassName = "CLASS_NAME_DEF";
        public const string P3D_Prop_ScriptId = "SCRIPT_ID";

        /// <summary>
        /// Entry point for Specification Migration Utility. 
        /// Takes in an arguments array (mutiple SPC file paths) and also a folder path to datatables.
        /// The script process each of the files as needed and also logs the process in a Migration_Log.txt file 
        /// Each file outputs into an individual udp folder, containing n CSV files of its part family tables
        /// and a datatables folder for its size ranges.
        /// </summary>
        /// <param name="args">Command line arguments</param>
        static void Main( string[] args )
        {
            try
            {
                // With the invariant culture, numbers are parsed and printed with a period as the
                // decimal separator regardless of machine settings. Both the data file values and
                // the output tables depend on this.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                int argCount = args.Count();
                
                // Checks if number of inputs is enough
                if (argCount < 1)
                {
                    throw new Exception( "No File passed in.");
                }

                // Convert into string collection
                StringCollection files = new StringCollection();
                // Every argument except the last two is a spec file. Example: with a.spc b.spc Lib
                // DataFile.tbl, argCount is 4, the files are a.spc and b.spc, the library folder
                // is Lib and the data file table is the last argument.
                files.AddRange(args.Take(argCount-2).ToArray());

                string datatables = args[argCount-2];

                // The temporary folder must exist before the log and the spec folders are created
                // inside it. If it cannot be created, the run ends through the outer catch.
                if (string.IsNullOrEmpty(CreateTempDirectory()))
                {
                    throw new Exception();
                }

                // Open log file for writing
                CsvFileWriter logfileWriter = new CsvFileWriter( GetLogFilePath(), true );
                logfileWriter.Open();
                WriteLogFileHeaderRow( logfileWriter );

                // The data file table is parsed once and shared by every spec file.
                CWXParser datafiletbl = new CWXParser( args[argCount-1] );
                if (!datafiletbl.ReadCWXFile())
                {
                    throw new Exception( Helper.ErrorType_CannotOpenDataFile );
                }

                foreach (var curfile in files)
                {
                    // Each log row starts with the path as given, so a failing file can be
                    // identified.
                    StringCollection linedata = new StringCollection();
                    linedata.Add( curfile);

                    bool? spec = true;
                    try
                    {
                        // Get to file and start checking
                        if (string.IsNullOrEmpty( curfile) )
                        {
                            throw new Exception( Helper.ErrorType_InvalidFilePath );
                        }
                        if (!File.Exists( curfile))
                        {
                            throw new Exception( Helper.ErrorType_DoesNotExist);
                        }
                        // The extension check ignores case, so .SPC also passes.
                        if ( string.Compare(Path.GetExtension(curfile), ".spc", StringComparison.OrdinalIgnoreCase ) != 0)
                        {
                            throw new Exception( Helper.ErrorType_InvalidFileType );
                        }

                        CWXParser file = new CWXParser( curfile);
                        if (!file.ReadCWXFile())
                        {
                            throw new Exception( Helper.ErrorType_CannotOpenFile );
                        }

                        // Read spc and get working directory and names
                        string spec_dir = CreateSpecOrCatalogFolder(Path.GetFileNameWithoutExtension(curfile));
                        // An empty result means the spec's output folder could not be created.
                        if (string.IsNullOrEmpty(spec_dir))
                        {
                            throw new Exception( Helper.ErrorType_CannotFindTemp);
                        }

                        if (!ConvertSpec( file, datafiletbl, spec_dir, datatables ))
                        {
                            throw new Exception( Helper.ErrorType_ConversionFail );
                        }

                        // Success row: path, True, output folder, SUCCESS.
                        linedata.Add( spec.ToString() );
                        linedata.Add( spec_dir);
                        linedata.Add( Helper.ErrorType_Success);
                        logfileWriter.WriteProperties( linedata);
                    }
                    catch (Exception excep)
                    {
                        // Error tracking
                        MessageBox.Show( excep.Message, "Error" );
                        // Failure row: path, ERROR, ERROR, message. The loop then moves on to the
                        // next file, so one bad file does not stop the rest.
                        linedata.Add( Helper.ErrorType_Error);
                        linedata.Add( Helper.ErrorType_Error);
                        linedata.Add( excep.Message);
                        logfileWriter.WriteProperties( linedata);
                        continue;
                    }
                }
                // Closing flushes the log. This point is reached once every file has been handled.
                logfileWriter.Close();
            }
            catch (Exception exc)
            {
                // Generic error that does not fall under any sub folders
                MessageBox.Show( exc.Message, "Error" );
                return;
            }
        }

        /// <summary>
        /// UTF8Encoding(true) affects only the preamble. GetBytes writes no byte order mark, so
        /// each call appends just the text.
        /// </summary>
        private static void AddTextToReport( FileStream fs, string value )
        {
            byte[] info = new UTF8Encoding( true ).GetBytes( value );
            fs.Write( info, 0, info.Length );
        }

        /// <summary>
        /// Returns false only when the spec has no stored sections. MigratePartTable reports no
        /// result, so a section skipped for a missing folder or data file still leaves the spec
        /// marked as converted.
        /// </summary>
        private static bool ConvertSpec( CWXParser fileParser, CWXParser dataFileTlb, string specDirectory, string libraryDirectory )
        {
            StringCollection partTableNames = FetchPartTableNames( ref fileParser, true );
            if (partTableNames == null || partTableNames.Count <= 0)
            {
                return false;
            }

            foreach (var partTableName in partTableNames)
            {
                MigratePartTable( fileParser, dataFileTlb, partTableName, specDirectory, libraryDirectory );
            }
            return true;
        }

        /// <summary>
        /// Returns every section name, INFORMATION and NOTES included. The ref and flag parameters
        /// do not change the result.
        /// </summary>
        private static StringCollection FetchPartTableNames( ref CWXParser fileParser, bool bIsSpec)
        {
            return fileParser.SectionNames;
        }

        /// <summary>
        /// Writes the table for one part section. Each missing folder or file ends the method with
        /// no output and no error.
        /// </summary>
        private static void MigratePartTable(CWXParser fileParser, CWXParser dataFileTlbParser, string tableName, string specDirectory, string libraryDirectory)
        {
            // INFORMATION supplies columns shared by every table, and NOTES is not converted.
            if (string.Compare(tableName, CWX_INFORMATION, StringComparison.OrdinalIgnoreCase) == 0 ||
                                string.Compare(tableName, CWX_NOTES, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Can't create this datatable
                return;
            }

            Dictionary<string, string> information = fileParser.FetchSectionPairs(CWX_INFORMATION);
            Dictionary<string, string> pairs = fileParser.FetchSectionPairs(tableName);

            // LIBRARYSUBDIRECTORY comes from INFORMATION, so all sections of one spec share a
            // library subfolder. The data file folder and name come from the section itself.
            information.TryGetValue(CWX_LIBSUBDIR, out string libSubdir);
            pairs.TryGetValue(CWX_DATAFILESUBDIR, out string datafileSubdir);
            pairs.TryGetValue(CWX_DATAFILENAME, out string datafileName);

            string fullLibPath = Path.Combine(libraryDirectory, libSubdir);
            if (!Directory.Exists(fullLibPath))
            {
                return;
            }

            string datafileNameWithPath = Path.Combine(fullLibPath, datafileSubdir);
            if (!Directory.Exists(datafileNameWithPath))
            {
                return;
            }

            // The data file subfolder name doubles as the file extension. With library folder Lib,
            // LIBRARYSUBDIRECTORY X, DATAFILESUBDIR ABC and DATAFILENAME PART, the path is
            // Lib\X\ABC\PART.ABC.
            string fullFilePath = Path.Combine(datafileNameWithPath, datafileName + "." + datafileSubdir);
            if (!File.Exists(fullFilePath))
            {
                return;
            }

            var cwxDataFileParser = new CWXDataFileParser(fullFilePath);
            if (!cwxDataFileParser.ReadCWXDataFile())
            {
                return;
            }

            // In the same example, a section S1 gives PART_S1_ABC.txt in the spec folder's
            // DataTables subfolder, with any %%D turned into a degree sign.
            string partTableName = string.Format("{0}_{1}_{2}", datafileName, tableName, datafileSubdir);
            partTableName = ReplaceDegreeCharacter(partTableName);
            string outputPartTableFile = Path.Combine(GetDataTablesDirectory(specDirectory), partTableName + ".txt");
            var partTableFileWriter = new CsvFileWriter( outputPartTableFile, true );

            partTableFileWriter.Open();

            // Prints each output path to the console as the table is created.
            Console.WriteLine(outputPartTableFile);

            // Header order must match the value order below: class name, INFORMATION keys, section
            // keys, then DESC and the data file table keys.
            StringCollection propertyNames = new StringCollection();
            propertyNames.Add(P3D_Prop_ClassName);

            // Keys are passed through ProcessSpecialCharacters to form column names. Values keep
            // their characters apart from the %%D replacement.
            foreach (KeyValuePair<string, string> pair in information) {
                propertyNames.Add(ProcessSpecialCharacters(pair.Key));
            }
            
            // Write headers row
            foreach (KeyValuePair<string, string> pair in pairs)
            { 
                propertyNames.Add(ProcessSpecialCharacters(pair.Key));
            }

            int ppCount = 0;
            // The first three characters of the section name select the data file table section. A
            // name shorter than three characters makes Substring throw, and Main then logs that
            // spec file as failed.
            string dataFileType = tableName.Substring(0, 3);

            string commonDesc = string.Empty;
            bool haveCommonDesc = false;

            // Without a matching section, no numeric columns are written and ppCount stays 0.
            if (dataFileTlbParser.HasSection(dataFileType))
            {
                var dataFilePairs = dataFileTlbParser.FetchSectionPairs(dataFileType);
                // The number of numeric columns written for each part equals the number of keys in
                // this section, DESC excluded. Column j of the data file is assumed to match the
                // j-th property.
                ppCount = dataFilePairs.Count;

                // we need to save common desc, if any, and append it later to each row
                if (dataFilePairs.ContainsKey(CWX_DESC))
                {
                    // DESC goes before the numeric column names, matching where the value rows
                    // place the shared description.
                    propertyNames.Add(CWX_DESC);
                    haveCommonDesc = true;
                    commonDesc = dataFilePairs[CWX_DESC];
                    --ppCount;
                }

                foreach (KeyValuePair<string, string> pair in dataFilePairs)
                {
                    if (!pair.Key.Equals(CWX_DESC, StringComparison.InvariantCultureIgnoreCase))
                    {
                        propertyNames.Add(pair.Key);
                    }
                }
            }

            // Flush out 3D required props
            partTableFileWriter.WriteProperties(propertyNames);

            // Get size indices
            pairs.TryGetValue(CWX_PROGRAMCODE, out string programCode);
            pairs.TryGetValue(CWX_STARTSIZE, out string startSize);
            pairs.TryGetValue(CWX_ENDSIZE, out string endSize);

            double dStartSize = double.PositiveInfinity;
            double dEndSize = double.NegativeInfinity;
            double.TryParse(startSize, out dStartSize);
            double.TryParse(endSize, out dEndSize);
            if (dStartSize == double.PositiveInfinity || dEndSize == double.NegativeInfinity)
            {
                return;
            }

            for (int partindex = 0; partindex < cwxDataFileParser.PartCount; ++partindex)
            {
                // Column 0 of each data row is its size, and the range is inclusive. With
                // STARTSIZE 2 and ENDSIZE 6, sizes 2 and 6 are written and 6.5 is skipped.
                if (!cwxDataFileParser.SizePasses(partindex, dStartSize, dEndSize))
                {
                    continue;
                }

                StringCollection propertyValues = new StringCollection();
                // The section name fills the CLASS_NAME_DEF column.
                propertyValues.Add(tableName);

                // These loops enumerate the same unchanged dictionaries as the header loops, so
                // each value lands under its key's column.
                foreach (KeyValuePair<string, string> pair in information)
                {
                    propertyValues.Add(ReplaceDegreeCharacter(pair.Value));
                }
                
                foreach (KeyValuePair<string, string> pair in pairs)
                {
                    propertyValues.Add(ReplaceDegreeCharacter(pair.Value));
                }

                if (haveCommonDesc)
                {
                    propertyValues.Add(ReplaceDegreeCharacter(commonDesc));
                }

                // Convert PropertyValues array into something that will fit StringCollections
                for (int j = 0; j < ppCount; ++j)
                {
                    // Column j of the data row becomes the j-th numeric column. Values that failed
                    // to parse, and columns past the stored width, come out as 0. With the
                    // invariant culture, 2.5 is written as 2.5.
                    propertyValues.Add(ReplaceDegreeCharacter(cwxDataFileParser.PropertyValue(partindex, j).ToString()));
                }

                // Write PartData table file
                partTableFileWriter.WriteProperties(propertyValues);
            }

            // Closing flushes the table to disk.
            partTableFileWriter.Close();
        }

        /// <summary>
        /// Turns each %%D into a degree sign. Null and empty strings are returned unchanged.
        /// </summary>
        private static string ReplaceDegreeCharacter(string inputstring)
        {
            if (!string.IsNullOrEmpty(inputstring))
            {
                return inputstring.Replace("%%D", "°");
            }
            return inputstring;
        }

        /// <summary>
        /// Turns a key into a column name. Periods, parentheses, slashes, backslashes, hyphens and
        /// spaces become underscores, %%D becomes a degree sign, apostrophes are dropped and
        /// trailing underscores are trimmed. Example: END-COND (1) becomes END_COND__1.
        /// </summary>
        private static string ProcessSpecialCharacters( string inputstring )
        {
            inputstring = inputstring.Replace( '.', '_' );
            inputstring = inputstring.Replace( '(', '_' );
            inputstring = inputstring.Replace( ')', '_' );
            inputstring = inputstring.Replace( '/', '_' );
            inputstring = inputstring.Replace( '\\', '_' );
            inputstring = inputstring.Replace('-', '_');
            inputstring = inputstring.Replace(' ', '_');
            inputstring = inputstring.Replace("%%D", "°");
            inputstring = inputstring.Replace("'", "");
            inputstring = inputstring.TrimEnd('_');
            return inputstring;
        }

        /// <summary>
        /// Creates a TemporaryDirectory that is easily accesible and spec usable for multiple running script instances
        /// </summary>
        /// <returns> A full tempDir path, null if error encountered</returns>
        private static string CreateTempDirectory()
        {
            // Deletes the whole temporary folder, including spec folders and the log from any
            // earlier run, then recreates it empty. Any exception yields an empty string, which
            // Main treats as failure.
            try
            {
                string tempDir = GetTempDirectory();
                if( Directory.Exists( tempDir ))
                {
                    Directory.Delete( tempDir, true );
                }

                Directory.CreateDirectory( tempDir );
                return tempDir;
            }
            catch(Exception)
            {
                // permission error something?
            }

            return string.Empty;
        }

        /// <summary>
        /// Creates a folder within specFolder according to base name given.
        /// </summary>
        /// <param name="subFolderName"> The specification file name. </param>
        /// <returns> The unique specification folder path.</returns>
        private static string CreateSpecOrCatalogFolder(string subFolderName)
        {
            // The folder is named after the spec file without its extension, so spec files with
            // the same name from different folders write into the same output folder. An existing
            // folder is reused, and any exception yields an empty string.
            try
            {
                string subFolder = Path.Combine( GetTempDirectory(), subFolderName);
                if (!Directory.Exists( subFolder))
                {
                    Directory.CreateDirectory(subFolder);
                }

                return subFolder;
            }
            catch 
            {
                // Important to catch, write permissions must be enabled.
            }

            return string.Empty;
        }

        private static string GetTempDirectory()
        {
            // Every output path, the log included, is built on this folder.
            return Path.Combine( Path.GetTempPath(),Helper.TemporaryFolderName );
        }

        private static string GetDataTablesDirectory(string baseFolderPath)
        {
            // Creates the DataTables subfolder on first use and returns its path on every call.
            string dtDir = Path.Combine( baseFolderPath, Helper.DataTablesFolderName);
            if (!Directory.Exists( dtDir))
            {
                Directory.CreateDirectory( dtDir);
            }

            return dtDir;
        }

        private static string GetMiscTablesDirectory(string baseFolderPath)
        {
            // Same create-on-demand pattern, for the MiscTables subfolder.
            string mtDir = Path.Combine( baseFolderPath, Helper.MiscTablesFolderName );
            if (!Directory.Exists( mtDir ))
            {
                Directory.CreateDirectory( mtDir );
            }

            return mtDir;
        }

        private static string GetLogFilePath()
        {
            // The log sits directly in the temporary folder, beside the spec folders.
            return Path.Combine( GetTempDirectory(),Helper.LogFileName);
        }

        private static void WriteLogFileHeaderRow( CsvFileWriter csvWriter )
        {
            // The four column headings that every log row in Main follows.
            StringCollection headers = new StringCollection();
            headers.Add( Helper.LogFileHeader_FileName );
            headers.Add( Helper.LogFileHeader_FileType);
            headers.Add( Helper.LogFileHeader_FolderName );
            headers.Add( Helper.LogFileHeader_Status);
            
            csvWriter.WriteProperties( headers);
        }
    }
}
