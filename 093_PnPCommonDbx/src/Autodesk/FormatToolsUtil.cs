using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    /// <summary>Where a part of a formatted value comes from: the format's own text, or a property (Class).</summary>
    public enum FormatSource
    {
        Literal = 0,
        None = Literal,
        Project = 1,
        Drawing = 2,
        Class = 3,
        // Names 047 (AutoPLANT import) reads: a property of the object (or of the annotation's target), and the date and
        // line number fields, which the tokenizer does not make.
        FormatSource_Property = Class,
        SOURCE_TARGET_OBJECT = Class,
        // and the fields of a tag format (each a property of the object or of its line group) that 047 reads from a tag.
        Tag = Class,
        FormatSource_Date = 4,
        FormatSource_LinerNumber = 5,
        // and the names the project setup's tag format page (015) reads: the object's class, the P&ID drawing's
        // properties, the project's general information and typed text.
        eFormatSourceClass = Class,
        eFormatSourcePIDDrawingObjectAttributes = Drawing,
        eFormatSourcePIDDrawingGeneralInformationProperties = Project,
        eFormatSourceManual = Literal
    }

    /// <summary>A part of a value split along its format: its source, the property's category ("TargetObject" for the object's own) and name, and its text.</summary>
    public class FormatField
    {
        public FormatSource meSource;
        public string msClassOrCategory;
        public string msPropertyName;
        public string msFormatCharacters;
        public string msValue;
        /// <summary>The text that follows the field in its format, up to the next field.</summary>
        public string msDelimiter;
        public bool mbAutogen;
        public string msAutogenKey;
        public bool mbAutogenSourceIsProject;
        /// <summary>Whether the field's value is formatted by msFormatCharacters (an expression).</summary>
        public bool mbFormat;
        /// <summary>Whether the field takes part in the tag's uniqueness.</summary>
        public bool mbContrUnique;
        /// <summary>Whether a value typed into the tag is written back to the property.</summary>
        public bool mbAssignBack;
    }

    /// <summary>Tag format tools: a format is text with property fields in braces, "{Number}" (the object's own property) or "{Category.Property}".</summary>
    public partial class FormatToolsUtil
    {
        private static readonly Regex s_field = new Regex(@"\{([^{}]+)\}");

        /// <summary>
        /// Splits a value along the format: each field takes the text between the literal parts around it. Empty
        /// when the value does not follow the format (literals compared case-sensitively when bMatchCase).
        /// </summary>
        public FormatField[] TokenizeValueAgainstFormatString(string format, string value, bool bMatchCase, int rowId, DataLinksManager dataLinksManager)
        {
            List<FormatField> fields = new List<FormatField>();
            StringBuilder pattern = new StringBuilder("^");
            int at = 0;
            foreach (Match m in s_field.Matches(format ?? string.Empty))
            {
                AddLiteral(fields, pattern, format.Substring(at, m.Index - at));
                string name = m.Groups[1].Value;
                int dot = name.IndexOf('.');
                fields.Add(new FormatField
                {
                    meSource = FormatSource.Class,
                    msClassOrCategory = dot < 0 ? "TargetObject" : name.Substring(0, dot),
                    msPropertyName = dot < 0 ? name : name.Substring(dot + 1),
                    msFormatCharacters = m.Value
                });
                pattern.Append("(.*?)");
                at = m.Index + m.Length;
            }
            AddLiteral(fields, pattern, (format ?? string.Empty).Substring(at));
            pattern.Append('$');
            Match match = Regex.Match(value ?? string.Empty, pattern.ToString(), bMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            if (!match.Success)
                return new FormatField[0];
            int group = 1;
            foreach (FormatField field in fields)
            {
                if (field.meSource == FormatSource.Class)
                    field.msValue = match.Groups[group++].Value;
            }
            return fields.ToArray();
        }

        private static void AddLiteral(List<FormatField> fields, StringBuilder pattern, string text)
        {
            if (text.Length == 0)
                return;
            fields.Add(new FormatField { meSource = FormatSource.Literal, msFormatCharacters = text, msValue = text });
            pattern.Append(Regex.Escape(text));
        }
    }
}
