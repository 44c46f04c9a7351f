/*
 * Reads and writes delimited text tables. CsvLineParser splits one line into fields and handles
 * double-quoted fields, where a doubled quote stands for one quote character. CsvReader opens a
 * file and parses its first line as column names, which it maps case-insensitively to positions.
 * It then parses one data line per Next call, for lookup by index or by name. CsvFileWriter writes
 * one row per WriteProperties call and quotes only fields that contain a quote or the delimiter,
 * in the form the line parser reads back. Readers and writers must be opened before use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.IO;

namespace Autodesk.ProcessPower.PnP3dCWtoCSVConverter
{
    /// <summary>
    /// Holds the line being split and a cursor into it. Each Parse call resets the cursor, so one
    /// instance can parse many lines one after another but not two at once.
    /// </summary>
    internal class CsvLineParser
    {
        internal CsvLineParser(char delimiter)
        {
            m_line = null;
            m_curpos = 0;
            m_delimiter = delimiter;
        }

        /// <summary>
        /// Collects fields until NextField returns null, which happens only once the cursor is at
        /// or past the line end. An empty line gives no fields, and a trailing delimiter adds no
        /// empty field: "a,b," gives a and b, while "a,,b" gives a, an empty string and b.
        /// </summary>
        internal StringCollection Parse(string line)
        {
            string curField = null;
            StringCollection fields = new StringCollection();

            m_curpos = 0;
            m_line = line;

            while ((curField = NextField()) != null)
            {
                fields.Add(curField);
            }

            return fields;
        }

        /// <summary>
        /// Advances the cursor before reading, so it returns the character after the current one.
        /// </summary>
        private char NextChar()
        {
            m_curpos++;

            return CurrentChar();
        }

        private char CurrentChar()
        {
            // char.MaxValue serves as the end-of-line marker that stops the quoted-field loop.
            if (m_curpos >= m_line.Length)
            {
                return char.MaxValue;
            }

            return m_line[m_curpos];
        }

        /// <summary>
        /// Returns the field that starts at the cursor and leaves the cursor at the start of the
        /// next field.
        /// </summary>
        private string NextField()
        {
            if (m_curpos >= m_line.Length)
            {
                return null;
            }

            string strField = null;
            // Quoted field: characters are gathered up to a lone quote, and a doubled quote adds
            // one quote. For "say ""hi""",x the field is say "hi" and the cursor ends on x.
            if (CurrentChar() == '\"')
            {
                char curChar = NextChar();

                // A quoted field whose closing quote is missing runs to the end of the line.
                while (curChar != char.MaxValue)
                {
                    if (curChar == '\"')    // Escape or field terminator
                    {
                        // Looks one character past the quote: another quote means an escaped
                        // quote, and anything else means the field has ended, with the cursor just
                        // after the closing quote.
                        curChar = NextChar();

                        if (curChar != '\"')
                        {
                            break;
                        }
                        else
                        {
                            // strField stays null until a character is added; the quoted field
                            // "" is turned into an empty string after the loop, since Parse takes
                            // null as the end of the line.
                            if (strField == null)
                            {
                                strField = "\"";
                            }
                            else
                            {
                                strField += "\"";
                            }
                        }
                    }
                    else if (curChar == char.MaxValue)
                    {
                        break;
                    }
                    else
                    {
                        if (strField == null)
                        {
                            strField = curChar.ToString();
                        }
                        else
                        {
                            strField += curChar;
                        }
                    }

                    curChar = NextChar();
                }

                strField ??= string.Empty;

                // Spaces between the closing quote and the delimiter are skipped. Any other
                // character stays in place and starts the next field, so "a"x,b gives a, x and b.
                while (CurrentChar() == ' ')
                {
                    NextChar();
                }

                // Consumes one delimiter so the next call starts on the following field.
                if (CurrentChar() == m_delimiter)
                {
                    NextChar();
                }

            }
            else
            {
                // Unquoted field: everything up to the next delimiter, including spaces and
                // quotes, with no trimming.
                int fieldEnd = m_line.IndexOf(m_delimiter, m_curpos);
                if (fieldEnd == -1)
                {
                    strField = m_line.Substring(m_curpos);
                    // Moving the cursor to the end makes the next call return null.
                    m_curpos = m_line.Length;
                }
                else
                {
                    strField = m_line.Substring(m_curpos, (fieldEnd - m_curpos));
                    m_curpos = fieldEnd + 1;
                }
            }

            return strField;
        }

        private int m_curpos;
        private string m_line;
        private char m_delimiter;
    }

    /// <summary>
    /// Call Open before Next. Next must have returned true before the indexers or Count are read.
    /// </summary>
    public class CsvReader
    {
        public CsvReader(string fname, Encoding encoding, char delimiter)
        {
            m_fname = fname;
            m_reader = null;
            m_fieldNames = null;
            m_encoding = encoding;
            // Each reader keeps its own parser, and with it its own delimiter.
            s_parser = new CsvLineParser(delimiter);
        }

        /// <summary>
        /// Unicode files are read as UTF-16 with tab delimiters, and other files use the system
        /// default encoding with commas.
        /// </summary>
        public CsvReader(string fname, bool isUnicode)
        {
            m_fname = fname;
            m_reader = null;
            m_fieldNames = null;
            m_encoding = isUnicode ? Encoding.Unicode : Encoding.Default;
            s_parser = new CsvLineParser(isUnicode ? '\t' : ',');
        }

        /// <summary>
        /// Closing first means a second Open restarts at the header line. A header name repeated,
        /// ignoring case, makes Dictionary.Add throw. An empty file leaves the field names unset.
        /// </summary>
        public void Open()
        {
            Close();

            m_reader = new StreamReader(
                            new FileStream(m_fname, FileMode.Open, FileAccess.Read),
                            m_encoding);

            string fieldHeaders = m_reader.ReadLine();
            if (fieldHeaders != null)
            {
                m_fieldNames = ParseLine(fieldHeaders);

                // Build hash table for field->position for quick access.
                m_fieldNameToIndex = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
                for (int field = 0; field < m_fieldNames.Count; field++)
                {
                    m_fieldNameToIndex.Add(m_fieldNames[field], field);
                }
            }
        }

        public void Close()
        {
            if (m_reader != null)
            {
                m_reader.Close();
                m_reader = null;
            }
        }

        /// <summary>
        /// Replaces the current row and returns false at end of file, leaving the last row in
        /// place.
        /// </summary>
        public bool Next()
        {
            string strLine = m_reader.ReadLine();
            if (strLine != null)
            {
                m_currentLine = ParseLine(strLine);
                return true;
            }

            return false;
        }

        public StringCollection FieldNames
        {
            get { return m_fieldNames; }
        }

        public bool HasField(string fname)
        {
            return m_fieldNameToIndex.ContainsKey(fname);
        }

        /// <summary>
        /// An index past the end of a short row returns an empty string instead of throwing, so
        /// rows with fewer fields than the header can still be read.
        /// </summary>
        public string this[int idx]
        {
            get
            {
                if (idx < m_currentLine.Count)
                {
                    return m_currentLine[idx];
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// An unknown name makes the dictionary throw KeyNotFoundException; HasField can be checked
        /// first.
        /// </summary>
        public string this[string name]
        {
            get
            {
                return this[m_fieldNameToIndex[name]];
            }
        }

        public int Count
        {
            get
            {
                // Field count of the current row, which can differ from the header's count.
                return m_currentLine.Count;
            }
        }

        private StringCollection ParseLine(string line)
        {
            return s_parser.Parse(line);
        }

        private string m_fname;
        private StreamReader m_reader;
        private Encoding m_encoding;
        private StringCollection m_fieldNames;
        private Dictionary<string, int> m_fieldNameToIndex;
        private StringCollection m_currentLine;

        private CsvLineParser s_parser;
    }

    public class CsvFileWriter
    {
        public CsvFileWriter(string fname, Encoding encoding, char delimiter)
        {
            m_fname = fname;
            m_encoding = encoding;
            m_delimiter = new string(delimiter, 1);
        }

        /// <summary>
        /// Unicode output is UTF-8 with tab delimiters, whereas CsvReader reads Unicode files as
        /// UTF-16.
        /// </summary>
        public CsvFileWriter(string fname, bool isUnicode)
        {
            m_fname = fname;
            m_encoding = isUnicode ? Encoding.UTF8 : Encoding.Default;
            m_delimiter = isUnicode ? "\t" : ",";
        }

        /// <summary>
        /// FileMode.Create replaces an existing file. Calling Open while a stream is held does
        /// nothing.
        /// </summary>
        public void Open()
        {
            if (m_fstream != null)
            {
                return;
            }

            m_fstream = new StreamWriter(
                            new FileStream(m_fname, FileMode.Create, FileAccess.Write),
                            m_encoding);
        }

        public void Close()
        {
            if (m_fstream != null)
            {
                m_fstream.Close();
            }
        }

        /// <summary>
        /// Puts the delimiter between fields, never before the first or after the last, then ends
        /// the row with the writer's NewLine. An empty collection writes only a line break.
        /// </summary>
        public void WriteProperties(System.Collections.Specialized.StringCollection props)
        {
            int idx = 0;
            foreach (string prop in props)
            {
                if (idx > 0)
                {
                    m_fstream.Write(m_delimiter);
                }

                string szw = PrepareString(prop);
                m_fstream.Write(szw);
                ++idx;
            }

            m_fstream.Write(m_fstream.NewLine);
        }

        /// <summary>
        /// With a comma delimiter, a,b becomes "a,b" and say "hi" becomes "say ""hi""". Any other
        /// value is written unchanged.
        /// </summary>
        private string PrepareString(string s)
        {
            // if there is no delimiter and no quotes, no need to add quotes
            if (!s.Contains("\"") && !s.Contains(m_delimiter))
            {
                return s;
            }

            s = s.Replace("\"", "\"\"");
            return "\"" + s + "\"";
        }

        private string       m_fname;
        private StreamWriter m_fstream;
        private Encoding     m_encoding;
        private string       m_delimiter;
    }

}
