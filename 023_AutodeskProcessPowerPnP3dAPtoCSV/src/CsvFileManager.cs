/*
 * Reads and writes delimited text files one line at a time. CsvLineParser splits a line into
 * fields and handles double-quoted fields with doubled quotes inside them. CsvReader opens a file
 * and parses its first line as column names, mapped case-insensitively to positions. Each call to
 * Next then parses the following line into the current row, which the indexers read. CsvFileWriter
 * writes each collection of strings as one line joined by its delimiter, and quotes a field only
 * when it holds a quote or the delimiter. Open must be called on a reader before Next, HasField or
 * the indexers.
 */
using System.Collections.Specialized;
using System.Text;

namespace Autodesk.ProcessPower.PnP3dAPtoCSVConverter;

internal class CsvLineParser
{
    /// <summary>
    /// Index into m_line of the next unread character. Parse resets it to 0, so one parser can be
    /// reused for every line.
    /// </summary>
    private int m_curpos;
    private string m_line;
    private char m_delimiter;

    internal CsvLineParser(char delimiter)
    {
        m_line = null;
        m_curpos = 0;
        m_delimiter = delimiter;
    }

    internal StringCollection Parse(string line)
    {
        string field = null;
        var l = new StringCollection();
        m_curpos = 0;
        m_line = line;
        while ((field = NextField()) is not null)
        {
            l.Add(field);
        }

        return l;
    }

    private char NextChar()
    {
        m_curpos++;
        return CurrentChar();
    }

    private char CurrentChar()
    {
        if (m_curpos >= m_line.Length)
        {
            // End-of-line sentinel, which the quoted-field loop compares against 0xffff.
            return '\uffff';
        }
        return m_line[m_curpos];
    }

    private string NextField() // quoted or unquoted field; upon return, first character is past the trailing delimiter
    {
        // Null tells Parse the line is done. A trailing delimiter therefore adds no empty field:
        // "a,b," gives "a" (position 2), then "b" (position 4 = length), then null, so two fields.
        // An empty line gives zero fields.
        if (m_curpos >= m_line.Length)
        {
            return null;
        }
        char ch;
        string s = null;
        // Quoted field: a doubled quote inside becomes one quote, so "a""b" yields a"b, and
        // delimiters inside the quotes are kept as text.
        if (CurrentChar() == '"') // quoted field
        {
            for (ch = NextChar(); ch != 0xffff; ch = NextChar())
            {
                if (ch == '"')
                {
                    // Reading past the closing quote leaves the next character current. Only
                    // spaces and one delimiter are skipped below, so in "a"x,b the x starts a new
                    // unquoted field "x".
                    if ((ch = NextChar()) != '"')
                    {
                        break;
                    }
                    // An empty quoted field ("") leaves s null here; it is turned into an empty
                    // string after the loop, since Parse takes null as the end of the line.
                    if (s is null)
                    {
                        s = "\"";
                    }
                    else
                    {
                        s += "\"";
                    }
                }
                else
                {
                    if (ch != 0xffff)
                    {
                        if (s is null)
                        {
                            s = ch.ToString();
                        }
                        else
                        {
                            s = s + ch;
                        }
                    }
                }
            }

            s ??= string.Empty;

            while (CurrentChar() == ' ')
            {
                NextChar(); // disregard whitespace after closing quote
            }
            if (CurrentChar() == m_delimiter)
            {
                NextChar();
            }
        }
        else // unquoted field
        {
            // Unquoted field: runs up to the next delimiter with no trimming, and any quotes in it
            // are kept literally.
            int end_comma = m_line.IndexOf(m_delimiter, m_curpos);
            if (end_comma == -1)
            {
                // last field in line
                s = m_line.Substring(m_curpos);
                m_curpos = m_line.Length;
            }
            else
            {
                // not last field
                s = m_line.Substring(m_curpos, end_comma - m_curpos);
                // Moves past the delimiter, so the next field starts on its first character.
                m_curpos = end_comma + 1;
            }
        }
        return s;
    }
}

public class CsvReader
{
    private string m_fname;
    private StreamReader m_reader;
    private Encoding m_encoding;
    private System.Collections.Specialized.StringCollection m_fieldNames;
    private Dictionary<string, int> m_fieldNameToIndex;
    private StringCollection m_currentLine;

    /// <summary>
    /// Each reader keeps its own parser, and with it its own delimiter.
    /// </summary>
    private CsvLineParser s_parser;

    public CsvReader(string fname, Encoding encoding, char delimiter)
    {
        m_fname = fname;
        m_reader = null;
        m_fieldNames = null;
        m_encoding = encoding;
        s_parser = new CsvLineParser(delimiter);
    }

    /// <summary>
    /// True selects UTF-16 (Encoding.Unicode) with tab delimiters; false selects the system default
    /// encoding with commas.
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
    /// Closes any earlier stream first, so calling Open again restarts from the header. A repeated
    /// column name makes Dictionary.Add throw. On an empty file the names and the name map are left
    /// unset.
    /// </summary>
    public void Open()
    {
        Close();
        m_reader = new StreamReader(new FileStream(m_fname, FileMode.Open, FileAccess.Read), m_encoding);
        string line = m_reader.ReadLine();
        if (line is not null)
        {
            m_fieldNames = ParseLine(line);
            m_fieldNameToIndex = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
            for (var n = 0; n < m_fieldNames.Count; ++n)
            {
                m_fieldNameToIndex.Add(m_fieldNames[n], n);
            }
        }
    }

    public void Close()
    {
        if (m_reader is not null)
        {
            m_reader.Close();
            m_reader = null;
        }
    }

    public bool Next()
    {
        // Throws NullReferenceException if Open was never called. Returns false at end of file and
        // keeps the last row.
        string line = m_reader.ReadLine();
        if (line is null)
        {
            return false;
        }
        m_currentLine = ParseLine(line);
        return true;
    }

    public StringCollection FieldNames
    {
        get
        {
            return m_fieldNames;
        }
    }

    public bool HasField(string fname)
    {
        return m_fieldNameToIndex.ContainsKey(fname);
    }

    public string this[int idx]
    {
        get
        {
            // Rows shorter than the header read as empty strings past their end, rather than
            // throwing.
            if (idx < m_currentLine.Count)
            {
                return m_currentLine[idx];
            }
            return string.Empty;
        }
    }

    public string this[string name]
    {
        get
        {
            // An unknown name throws KeyNotFoundException from the dictionary, so check HasField
            // first. The lookup ignores case using the current culture.
            return this[m_fieldNameToIndex[name]];
        }
    }

    public int Count
    {
        get
        {
            // The field count of the current row, which can differ from the number of header
            // names.
            return m_currentLine.Count;
        }
    }

    private StringCollection ParseLine(string line)
    {
        return s_parser.Parse(line);
    }
}

public class CsvFileWriter
{
    private string m_fname;
    private StreamWriter m_fstream;
    private Encoding m_encoding;
    private string m_delimiter;

    public CsvFileWriter(string fname, Encoding encoding, char delimiter)
    {
        m_fname = fname;
        m_encoding = encoding;
        m_delimiter = new string(delimiter, 1);
    }

    public CsvFileWriter(string fname, bool isUnicode)
    {
        m_fname = fname;
        // True writes UTF-8 with tabs, while CsvReader's bool constructor reads true as UTF-16.
        m_encoding = isUnicode ? Encoding.UTF8 : Encoding.Default;
        m_delimiter = isUnicode ? "\t": ",";
    }

    public void Open()
    {
        if (m_fstream is not null)
        {
            return;
        }
        // FileMode.Create truncates an existing file. A second Open is ignored while the stream is
        // set.
        m_fstream = new StreamWriter(new FileStream(m_fname, FileMode.Create, FileAccess.Write), m_encoding);
    }

    public void Close()
    {
        if (m_fstream is not null)
        {
           m_fstream.Close();
        }
    }

    /// <summary>
    /// Puts the delimiter only between fields, with none trailing, then ends the line. An empty
    /// collection writes just a line break.
    /// </summary>
    public void WriteProperties(StringCollection props)
    {
        int i = 0;
        foreach (string v in props)
        {
            if (i > 0)
            {
                m_fstream.Write(m_delimiter);
            }
            m_fstream.Write(PrepareString(v));
            ++i;
        }
        m_fstream.Write(m_fstream.NewLine);
    }

    /// <summary>
    /// With a comma delimiter, a,b becomes "a,b" and a"b becomes "a""b", which CsvLineParser reads
    /// back unchanged. A null s throws.
    /// </summary>
    private string PrepareString(string s)
    {
        // if s contains delimiter (,) or internal quotes, prepare double-quoted string
        if (!s.Contains("\"") && !s.Contains(m_delimiter))
        {
            return s;
        }
        s = s.Replace("\"", "\"\"");

        return "\"" + s + "\"";
    }
}
