using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dCWtoCSVConverter
{
    /// <summary>
    /// Reads an INI-style file into a map from section name to its key/value pairs. All text is
    /// upper-cased when it is stored.
    /// </summary>
    public class CWXParser
    {
        public CWXParser(string filePath)
        {
            m_filePath = filePath;
        }
        
        // Property getter for dict of section and key-value pairs
        public Dictionary<string, Dictionary<string, string>> SectionsList
        {
            get { return m_sections; }
        }

        // Property getter to return list of section names from dictionary
        public StringCollection SectionNames
        {
            // Builds a new collection on each call, so changing it does not change the parsed
            // data.
            get
            {
                StringCollection sectionNames = new StringCollection();
                foreach (KeyValuePair<string, Dictionary<string, string>> sectionPair in m_sections)
                {
                    sectionNames.Add(sectionPair.Key);
                }

                return sectionNames;
            }
        }

        // Simple check to see if a particular section exists in file
        internal bool HasSection(string tableName)
        {
            return m_sections.ContainsKey(tableName);
        }

        // To get a section’s entries
        // Returns a reference to the Dictionary of key-value pairs under this section
        public Dictionary<string, string> FetchSectionPairs(string sectionName)
        {
            // Returns null for a missing section, and callers must check for that. Names are
            // compared by case, but stored names are upper case.
            m_sections.TryGetValue(sectionName, out Dictionary<string, string> sectionEntries);
            return sectionEntries;
        }

        // Takes a given INI file and parses it into a dictionary format
        public bool ReadCWXFile()
        {
            if (!File.Exists(m_filePath))
            {
                return false;
            }

            TextReader inputReader = null;
            string sectionName = null;
            Dictionary<string, string> sectionEntries = null;

            try
            {
                inputReader = new StreamReader(m_filePath, Encoding.Default);
                for (string curLine = inputReader.ReadLine(); curLine != null; curLine = inputReader.ReadLine())
                {
                    // Upper-casing here makes every section, key and value upper case, so callers
                    // must look them up with upper-case names.
                    curLine = curLine.Trim().ToUpper();
                    if (string.IsNullOrEmpty(curLine) || curLine.StartsWith(";;", StringComparison.Ordinal))
                    {
                        continue;
                    }

                    if (curLine.StartsWith("[", StringComparison.Ordinal))
                    {
                        // A section is stored when the next header (or the end of the file) is
                        // reached, and a section with no entries is dropped.
                        if (sectionEntries != null && sectionEntries.Count > 0 && !string.IsNullOrEmpty(sectionName))
                        {
                            // store the last section
                            m_sections.Add(sectionName, sectionEntries);
                        }

                        int rIdx = curLine.LastIndexOf(']');
                        if (rIdx != -1)
                        {
                            // Takes the text between the first character and the last ']'. For
                            // example, "[VALVE]" gives "VALVE".
                            sectionName = curLine.Substring(1, rIdx - 1);
                            sectionEntries = new Dictionary<string, string>();
                        }
                        else
                        {
                            // A header line with no ']' turns off collecting, so the lines after
                            // it are ignored until the next valid header.
                            sectionName = null;
                            sectionEntries = null;
                        }
                    }
                    else
                    {
                        if (sectionEntries != null)
                        {
                            // Splits only at the first '='. For example, "A=B=C" gives the key "A"
                            // and the value "B=C".
                            string[] keyValuePair = curLine.Split(new char[] { '=' }, 2);
                            if (keyValuePair.Count() == 2)
                            {
                                // A repeated key within one section makes Add throw.
                                sectionEntries.Add(keyValuePair[0], keyValuePair[1]);
                            }
                        }
                    }
                }

                if (sectionEntries != null && sectionEntries.Count > 0 && !string.IsNullOrEmpty(sectionName))
                {
                    m_sections.Add(sectionName, sectionEntries);
                }
            }
            finally
            {
                if (inputReader != null)
                {
                    inputReader.Close();
                }
            }

            return true;
        }

        // File path and where to output stored
        private readonly string m_filePath = string.Empty;

        // Map that contains all sections and their entries
        private readonly Dictionary<string, Dictionary<string, string>> m_sections = new Dictionary<string, Dictionary<string, string>>();
    }

    /// <summary>
    /// Reads a data file of parenthesised, space-separated number rows into a part-by-property
    /// table. Column 0 holds the size.
    /// </summary>
    public class CWXDataFileParser
    {
        public CWXDataFileParser(string dataFilePath)
        {
            m_filePath = dataFilePath;
            // The table is static, so creating a second parser throws away what the first one
            // read.
            m_propertyValues = new double[MaxPartNum, MaxPropNum];
            PartCount = 0;
        }

        //property
        public int PartCount
        {
            get;
            private set;
        }

        // Helpers
        // Simple check if a size falls in a certain size range
        public bool SizePasses(int partIndex, double dStartSize, double dEndSize)
        {
            if (m_propertyValues[partIndex, 0] >= dStartSize && m_propertyValues[partIndex, 0] <= dEndSize)
            {
                return true;
            }

            return false;
        }

        // Property getter for the 2D PropertyValues array
        public double PropertyValue(int partIndex, int propertyIndex)
        {
            if (partIndex > -1 &&
                partIndex < m_propertyValues.GetLength(0) &&
                propertyIndex > -1 &&
                propertyIndex < m_propertyValues.GetLength(1))
            {
                return m_propertyValues[partIndex, propertyIndex];
            }

            return 0;
        }

        /// <summary>
        /// Lines that are empty, start with ";;" or "=", or are not wrapped in parentheses are
        /// skipped. The first parenthesised line is also skipped, and every later one becomes a
        /// part.
        /// </summary>
        public bool ReadCWXDataFile()
        {
            if (!File.Exists(m_filePath))
            {
                return false;
            }

            TextReader inputReader = null;
            try
            {
                inputReader = new StreamReader(m_filePath, Encoding.Default);
                string curLine = inputReader.ReadLine();
                bool isFirstLine = true;
                while (curLine != null)
                {
                    curLine = curLine.Trim().ToUpper();

                    if (string.IsNullOrEmpty(curLine) || curLine.StartsWith(";;", StringComparison.Ordinal))
                    {
                        // Skip comments
                        curLine = inputReader.ReadLine();
                        continue;
                    }

                    if (curLine.StartsWith("=", StringComparison.Ordinal))
                    {
                        // Skip fields names
                        curLine = inputReader.ReadLine();
                        continue;
                    }

                    if (!curLine.StartsWith("(", StringComparison.Ordinal) ||
                        !curLine.EndsWith(")", StringComparison.Ordinal))
                    {
                        // If any parentheses are missing
                        curLine = inputReader.ReadLine();
                        continue;
                    }

                    if (isFirstLine)
                    {
                        // Skip first line
                        isFirstLine = false;
                        curLine = inputReader.ReadLine();
                        continue;
                    }

                    // Strips the outer parentheses. For example, "(2 A 5)" gives "2 A 5".
                    string curPropString = curLine.Substring(1, curLine.Length - 2);
                    string[] propArray = curPropString.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                    // Exclude files with no properties they'll cause problems in the backend
                    if (propArray.Count() <= 0)
                    {
                        curLine = inputReader.ReadLine();
                        continue;
                    }
                    else
                    {
                        ExpandPropValueArray(PartCount, propArray.Count());
                    }

                    for (int i = 0; i < propArray.Count(); i++)
                    {
                        // Tokens that are not numbers, such as a catalog code, leave that slot at
                        // 0 or at whatever an earlier read left there.
                        if (double.TryParse(propArray[i], out double fProp))
                        {
                            m_propertyValues[PartCount, i] = fProp;
                        }
                    }

                    // Up the count each time a complete entry is recorded
                    PartCount++;

                    curLine = inputReader.ReadLine();
                }
            }
            finally
            {
                if (inputReader != null)
                {
                    inputReader.Close();
                }
            }

            return true;
        }

        //While the input size is greater than max we have, expand by 2
        private void ExpandPropValueArray(int partCount, int propCount)
        {
            // Both limits are static, so growth carried out for one file remains in place for
            // every later parser.
            if (MaxPartNum > partCount && MaxPropNum > propCount)
            {
                return;
            }

            if (MaxPartNum <= partCount)
            {
                if((MaxPartNum * 2) <= partCount)
                {
                    MaxPartNum = partCount + 1;
                } else
                {
                    MaxPartNum = MaxPartNum * 2;
                }
            }

            if (MaxPropNum <= propCount)
            {
                if ((MaxPropNum * 2) <= propCount)
                {
                    MaxPropNum = propCount + 1;
                } else
                {
                    MaxPropNum = MaxPropNum * 2;
                }
            }
            
            double[,] newarray = new double[MaxPartNum, MaxPropNum];
            // Each part's row is copied to the start of its new, possibly wider row, so every
            // value keeps its part and column.
            int oldPropNum = m_propertyValues.GetLength(1);
            for (int part = 0; part < m_propertyValues.GetLength(0); part++)
            {
                Buffer.BlockCopy(m_propertyValues, part * oldPropNum * sizeof(double), newarray, part * MaxPropNum * sizeof(double), oldPropNum * sizeof(double));
            }
            m_propertyValues = newarray;
        }

        // Object array holding read in PropertyList properties
        // with the following format:
        // 
        // Size CatalogCode width depth height dimX dimY dimZ height1 height2 end1 end2 balance weight temperature pressure-1 pressure-2 .... flow area cv
        //   0       1         2    3      4     5    6    7      8      9    10   11    12     13     14         15        16   ....  25      26   27
        private static int MaxPartNum = 200;
        private static int MaxPropNum = 15;
        private static double[,] m_propertyValues;

        private readonly string m_filePath;
    }
}
