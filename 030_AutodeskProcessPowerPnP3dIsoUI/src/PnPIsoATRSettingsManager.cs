/*
 * Reads and rewrites an ATR settings file made of an ATTRIBUTES section and a BOM-ATTRIBUTES
 * section. The constructor loads the file at once: each line under ATTRIBUTES becomes an ATRData
 * in ATRTable, and each line under BOM-ATTRIBUTES is kept as raw text in BomAttributesTable.
 * Callers edit those two lists and then call either SaveAllChanges, which regenerates the whole
 * file from them, or DropUnSavedChanges, which rereads the file. Entries are written back in list
 * order.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class PnPIsoATRSettingsManager
    {
        /// <summary>
        /// The mode carries from one line to the next. Completed stops the recursion, and BlankLine
        /// makes the lines after it be ignored until another header appears.
        /// </summary>
        private enum ATRParseMode
        {
            eATRParseUndefined = -1,
            eATRParseCompleted = 0,
            eATRParseAttributes = 1,
            eATRParseBomAttributes = 2,
            eATRParseBlankLine = 3
        }

        private const string ATTRIBUTESTR = "ATTRIBUTES";
        private const string BOMATTRIBUTESSTR = "BOM-ATTRIBUTES";
        private const string EOL = "\r\n";

        private readonly string m_ATRFilePath = String.Empty;
        private readonly string m_isoType = String.Empty;

        /// <summary>
        /// SaveAllChanges casts each entry to ATRData, so only ATRData objects belong here.
        /// </summary>
        public ArrayList ATRTable { get; private set; } = new System.Collections.ArrayList();
        public ArrayList BomAttributesTable { get; private set; } = new System.Collections.ArrayList();

        public PnPIsoATRSettingsManager(string strATRFilePath, string isoType)
        {
            m_ATRFilePath = strATRFilePath;
            m_isoType = isoType;
            LoadATRSettings();
        }

        public void LoadATRSettings()
        {
            if (!File.Exists(m_ATRFilePath))
            {
                throw new Exception("ATR File (" + m_ATRFilePath + ") does not exist on the system.");
            }

            // The file is read as UTF-8 and closed once parsing reaches the end.
            using (var atrReader = new StreamReader(m_ATRFilePath, Encoding.UTF8))
            {
                if (atrReader == null)
                {
                    throw new Exception("Unable to open the ATR File (" + m_ATRFilePath + ") for reading.");
                }
                
                ParseLine(atrReader, ATRParseMode.eATRParseUndefined);
            }
        }

        /// <summary>
        /// Handles one line and then calls itself for the next, so the call depth grows with the
        /// number of lines until ReadLine returns null.
        /// </summary>
        private void ParseLine(StreamReader atrReader, ATRParseMode mode)
        {
            // Trimming lets padded header lines still match.
            var currentLine = atrReader.ReadLine()?.Trim();
            (mode, bool moveToNextLine) = GetParseMode(currentLine, mode);

            // Header lines only switch the mode. Lines before any header, or after a blank line,
            // fall through both branches and are dropped.
            if (mode == ATRParseMode.eATRParseAttributes && !moveToNextLine)
            {
                ATRTable.Add(new ATRData(currentLine));
            }
            else if (mode == ATRParseMode.eATRParseBomAttributes && !moveToNextLine)
            {
                BomAttributesTable.Add(currentLine);
            }
            if (mode != ATRParseMode.eATRParseCompleted)
            {
                ParseLine(atrReader, mode);
            }
        }

        /// <summary>
        /// The checks run in order: null means end of file, an empty trimmed line means blank, then
        /// exact case-sensitive header names. Any other line keeps the incoming mode and so belongs
        /// to the current section.
        /// </summary>
        private (ATRParseMode, bool) GetParseMode(string currentLine, ATRParseMode mode)
        {
            bool moveToNextLine = false;
            if (currentLine == null) { mode = ATRParseMode.eATRParseCompleted; }
            else if (string.IsNullOrEmpty(currentLine)) { mode = ATRParseMode.eATRParseBlankLine; }
            else if (string.Equals(currentLine, ATTRIBUTESTR)) { mode = ATRParseMode.eATRParseAttributes; moveToNextLine = true; }
            else if (string.Equals(currentLine, BOMATTRIBUTESSTR)) { mode = ATRParseMode.eATRParseBomAttributes; moveToNextLine = true; }
            return (mode, moveToNextLine);
        }

        public string IsoType { get { return m_isoType; } }

        /// <summary>
        /// Clears the tables and reloads them from the file, replacing any unsaved entries.
        /// </summary>
        public void DropUnSavedChanges()
        {
            ATRTable.Clear();
            BomAttributesTable.Clear();
            LoadATRSettings();
        }

        /// <summary>
        /// The output is ATTRIBUTES, one "AttributeN Property" line per entry, a blank line,
        /// BOM-ATTRIBUTES, then the BOM lines, each ending in CRLF, which LoadATRSettings parses
        /// back into the same lists.
        /// </summary>
        public void SaveAllChanges()
        {
            //to Build the string
            StringBuilder strBuilder = new StringBuilder();

            try
            {
                if (ATRTable != null)
                {
                    strBuilder.Append(ATTRIBUTESTR + EOL);
                    foreach (ATRData data in ATRTable) { data.Save(strBuilder); }

                    // This is for uncondotionally adding blank line after the ATTRIBUTES
                    if (BomAttributesTable != null) { strBuilder.Append(EOL); }
                }
                if (BomAttributesTable != null)
                {
                    strBuilder.Append(BOMATTRIBUTESSTR + EOL);
                    foreach (string data in BomAttributesTable)
                    {
                        strBuilder.Append(data + EOL);
                    }
                }
            }
            catch
            {
                // If building the text fails, for example when an ATRTable entry is not ATRData,
                // the method returns without writing anything and without reporting it.
                return;
            }

            // check if we can write to the file
            FileAttributes attributes = File.GetAttributes(m_ATRFilePath);
            // A read-only file is made writable first. If that fails, nothing is saved and the
            // error goes to the caller.
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // if not then set normal attribute
                try
                {
                    File.SetAttributes(m_ATRFilePath, FileAttributes.Normal);
                }
                catch
                {
                    throw;
                }
            }
            
            // The file is overwritten, not appended to, so entries removed from the lists also
            // disappear from disk.
            try
            {
                // Write errors go to the caller, so it can tell that the save failed.
                using (var atrFileWriter = new StreamWriter(m_ATRFilePath, false, Encoding.UTF8))
                {
                    atrFileWriter.Write(strBuilder.ToString());
                    atrFileWriter.Flush();
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
