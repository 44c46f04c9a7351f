using System;
using System.IO;
using System.Xml;


namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Converts one report configuration file in place: the converted copy is written beside the
    /// input with the new extension, and the input is then moved into a "legacy" subfolder.
    /// </summary>
    public class ConfigFile
    {
        #region Variables

        private const string Legacy_FileExtension = ".rcf";
        private const string New_FileExtension = ".rcfx";

        private string m_file;
        private string m_outputFile;


        #endregion



        #region Public Methods


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="file"></param>
        public ConfigFile(string file)
        {
            m_file = file;
        }



        #endregion



        #region Private methods

        private void GetOutputFile()
        {
            // The extension check ignores case, so a name ending in ".RCF" also gets
            // an output file beside it.
            if (m_file.EndsWith(Legacy_FileExtension, StringComparison.OrdinalIgnoreCase))
            {
                string output_file = Path.GetFileNameWithoutExtension(m_file) + New_FileExtension;
                string folder = Path.GetDirectoryName(m_file);
                m_outputFile = Path.Combine(folder, output_file);
            }
        }




        /// <summary>
        /// Process legacy RFC file and convert to new RCFX file format.
        /// 
        /// RCF legacy file format => RCFX encoded...which is a new XML format
        /// </summary>
        public void ProcessFile()
        {
            try
            {
                //RCF legacy file are to be converted to new encoded RCFX format.
                //Encoding was used so it can be easily compared to TFS or other files.
                //
                //RCF legacy file contained:
                //-- ReportLayout =   encoded file of xml report template
                //-- These files are now contained inside the RCFX encoded file.
                //-- RCFX is not considered a binary file, but a text file.

                GetOutputFile();

                //load file into xml format
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, loading never fetches external DTDs or entities named in the
                // file.
                xmlDoc.XmlResolver = null;
                try
                {
                    xmlDoc.Load(m_file);
                }
                catch
                {
                    // We'll assume that the file fails to load because it's already an RCFX- it is an invalid config file
                    return;
                }

                // Both edits work on the same in-memory document, so the layout marker and the
                // path change land in a single save.
                ProcessReportLayout(ref xmlDoc);
                ProcessExportFilePath(ref xmlDoc);

                //save as new format
                xmlDoc.Save(m_outputFile);

                // The input is moved only after the save returns, so a failed save leaves the
                // original where it was.
                MoveInputFile(m_file);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// This method is used to process the node with the report layout.  This xml node is encoded
        /// using the legacy method and needs to be updated.
        /// 
        /// This xml node contains an encoded xml node with the report template.  
        /// The encoded xml needs to be updated for the RCFX legacy reports.
        /// This includes the stream type for the xml node.
        /// 
        /// </summary>
        /// <param name="xmlDoc"></param>
        private void ProcessReportLayout(ref XmlDocument xmlDoc)
        {
            //get xml node containing the encoded string
            XmlNode xmlNode = xmlDoc.SelectSingleNode("/ReportConfiguration/ReportLayout");
            if (xmlNode == null)
            {
                return;
            }

            //get encoded xml string
            string xmldoc_string = xmlNode.InnerText;
            // Decode and re-encode happen through the report template, and any failure there
            // propagates out of ProcessFile before anything is saved.
            xmlNode.InnerText = ConvertString(xmldoc_string);

            //Add a new xml node that will be used to identify the encoded 
            //format type for the report layout.
            //If this xml node doesn't exist, then the RCFXServices will assume the encoded
            //report layout is using the legacy serializer for converting into a report layout.
            //here we are identifing the encoded report layout to be using a XML serializer.
            //This will identify the new report formats.
            XmlElement xmlEle = xmlDoc.CreateElement("ReportLayoutVerion");
            xmlEle.InnerText = "xml";
            // The marker goes directly before ReportLayout as a sibling, and the element name is
            // read as spelled here, so it must not be renamed on one side only.
            xmlNode.ParentNode.InsertBefore(xmlEle, xmlNode);
        }


        /// <summary>
        /// Need to get the export file path..we may be exporting to new extension.
        /// If an RCF file, we need to export to the exact file location.
        /// 
        /// Need to remove the [RCF] variable from the export file path as we have converted
        /// all legacy files to new RCFX format.
        /// </summary>
        /// <param name="xmlDoc"></param>
        private void ProcessExportFilePath(ref XmlDocument xmlDoc)
        {
            //get xml node containing the export file path..
            XmlNode xmlNode = xmlDoc.SelectSingleNode("/ReportConfiguration/ExportFilePath");
            if (xmlNode == null)
            {
                return;
            }

            string val = xmlNode.InnerText;
            // Every "[RCF]" occurrence is replaced, e.g. "C:\out\[RCF].pdf" becomes
            // "C:\out\[RCFX].pdf".
            if (val.Contains("[RCF]"))
            {
                val = val.Replace("[RCF]", "[RCFX]");
            }

            xmlNode.InnerText = val;
        }


        /// <summary>
        /// Move legacy file to subfolder called "Legacy".
        /// Create subfolder if it doesn't exist.
        /// </summary>
        /// <param name="input_file"></param>
        private void MoveInputFile(string input_file)
        {
            // A missing input is skipped silently rather than failing the conversion.
            if (File.Exists(input_file) == false)
            {
                return;
            }
            
            FileInfo fi = new FileInfo(input_file);
            string folder = fi.DirectoryName;
            string name = Path.GetFileNameWithoutExtension(input_file);
            string sub_folder = Path.Combine(folder, "legacy");

            // Only the base name is passed; the legacy extension is added back when the
            // destination is built.
            string dest_file = getDestFilePath(sub_folder, name);
            File.Move(input_file, dest_file);
        }

        private string getDestFilePath(string folder, string file_name)
        {
            if (Directory.Exists(folder) == false)
            {
                Directory.CreateDirectory(folder);
            }

            int counter = 0;

            string name = file_name + Legacy_FileExtension;
            string dest_file = Path.Combine(folder, name);

            // Existing files are never overwritten: with "a.rcf" and "a1.rcf" already present, the
            // next move goes to "a2.rcf".
            while (File.Exists(dest_file))
            {
                counter++;
                name = file_name + counter.ToString() + Legacy_FileExtension;
                dest_file = Path.Combine(folder, name);
            }

            return dest_file;
        }

        #endregion



        #region Private methods
        //convert encoded string from RCF legacy file to new RCFX encoded report string

        /// <summary>
        /// Original method to convert the string from RCF legacy report format to RCFX new report format.
        /// RCFX report format just removes the scripting and other data from the output results.
        /// 
        /// When using Autodesk Vault or other PDM to compare the report configurations, this is a much cleaner
        /// method to do comparisons.
        /// </summary>
        /// <param name="string_in"></param>
        /// <returns></returns>
        private string ConvertString(string string_in)
        {
            try
            {
                XtraReportTemplate template = new XtraReportTemplate();
                // Prompting for parameters is turned off so the conversion runs without user
                // interaction.
                template.RequestParameters = false;
                template.FromEncryptedString(string_in);
                // Clearing the script references keeps them out of the re-encoded layout.
                template.ScriptReferencesString = string.Empty;
                return template.ToEncryptedString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion



    }//end of class
}
