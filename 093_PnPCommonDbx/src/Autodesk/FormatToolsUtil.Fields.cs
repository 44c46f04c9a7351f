using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    /// <summary>
    /// The format tools on an object's properties: a format's fields ("{Property}" of the object itself,
    /// "{Category.Property}", "{Project.Category.Property}", "{Drawing.Category.Property}"), each with the text that
    /// follows it, values read and written through the data links manager of the current project's P&amp;ID part.
    /// </summary>
    public partial class FormatToolsUtil
    {
        private bool m_rebuildTagValue;

        /// <summary>The fields of a format; text before the first field is a field of source None.</summary>
        public FormatField[] Tokenize(string format)
        {
            var fields = new List<FormatField>();
            format = format ?? string.Empty;
            int at = 0;
            foreach (Match m in s_field.Matches(format))
            {
                string literal = format.Substring(at, m.Index - at);
                if (fields.Count == 0 && literal.Length > 0)
                    fields.Add(new FormatField { meSource = FormatSource.None, msClassOrCategory = string.Empty, msPropertyName = string.Empty, msFormatCharacters = string.Empty, msDelimiter = literal });
                else if (fields.Count > 0)
                    fields[fields.Count - 1].msDelimiter = literal;
                fields.Add(ParseField(m));
                at = m.Index + m.Length;
            }
            if (fields.Count > 0)
                fields[fields.Count - 1].msDelimiter = format.Substring(at);
            return fields.ToArray();
        }

        private static FormatField ParseField(Match m)
        {
            string[] parts = m.Groups[1].Value.Split('.');
            var field = new FormatField { meSource = FormatSource.Class, msFormatCharacters = m.Value, msDelimiter = string.Empty, msAutogenKey = string.Empty };
            if (parts.Length == 3 && (parts[0] == "Project" || parts[0] == "Drawing"))
            {
                field.meSource = parts[0] == "Project" ? FormatSource.Project : FormatSource.Drawing;
                field.msClassOrCategory = parts[1];
                field.msPropertyName = parts[2];
            }
            else
            {
                field.msClassOrCategory = parts.Length == 1 ? "TargetObject" : parts[0];
                field.msPropertyName = parts[parts.Length - 1];
            }
            return field;
        }

        /// <summary>The format the fields stand for (the inverse of Tokenize).</summary>
        public string BuildString(FormatField[] fields)
        {
            var text = new StringBuilder();
            foreach (FormatField field in fields)
            {
                if (field.meSource == FormatSource.Project || field.meSource == FormatSource.Drawing)
                    text.Append('{').Append(field.meSource).Append('.').Append(field.msClassOrCategory).Append('.').Append(field.msPropertyName).Append('}');
                else if (!string.IsNullOrEmpty(field.msPropertyName))
                    text.Append('{').Append(field.msClassOrCategory == "TargetObject" || string.IsNullOrEmpty(field.msClassOrCategory) ? string.Empty : field.msClassOrCategory + ".").Append(field.msPropertyName).Append('}');
                text.Append(field.msDelimiter);
            }
            return text.ToString();
        }

        private static readonly Regex s_annotationField = new Regex(@"\{([^{}]+)\}|#\(([^()]+)\)");

        /// <summary>The format with each field replaced by the object's value of it.</summary>
        public string Evaluate(string format, ObjectId targetId)
        {
            // Annotation formats write their fields as "#(TargetObject.Property)" too.
            return s_annotationField.Replace(format ?? string.Empty, m => RetrieveProperty(m.Groups[m.Groups[1].Success ? 1 : 2].Value, targetId));
        }

        /// <summary>The values a tag holds for the fields of its format; empty when the tag does not follow it.</summary>
        public string[] TokenizeTagString(string tag, string format)
        {
            return TokenizeValueAgainstFormatString(format, tag, true, -1, null)
                .Where(f => f.meSource == FormatSource.Class).Select(f => f.msValue).ToArray();
        }

        /// <summary>The value of a property ("Property", "Category.Property" or "Project.Category.Property") of the object.</summary>
        public string RetrieveProperty(string propertyFullName, ObjectId targetId)
        {
            DataLinksManager dlm = DataLinks;
            return dlm == null ? string.Empty : RetrieveProperty(propertyFullName, dlm.FindAcPpRowId(targetId), dlm);
        }

        public string RetrieveProperty(string propertyFullName, int rowId, DataLinksManager dlm)
        {
            if (dlm == null || rowId < 0)
                return string.Empty;
            var names = new StringCollection { PropertyName(propertyFullName) };
            StringCollection values = dlm.GetProperties(rowId, names, true);
            return values == null || values.Count == 0 ? string.Empty : values[0] ?? string.Empty;
        }

        /// <summary>Writes a value to a property of the object.</summary>
        public void AssignProperty(string value, string propertyFullName, ObjectId targetId)
        {
            DataLinksManager dlm = DataLinks;
            if (dlm != null)
                AssignProperty(value, propertyFullName, dlm.FindAcPpRowId(targetId), dlm);
        }

        public void AssignProperty(string value, string propertyFullName, int rowId, DataLinksManager dlm)
        {
            if (dlm == null || rowId < 0)
                return;
            dlm.SetProperties(rowId, new StringCollection { PropertyName(propertyFullName) }, new StringCollection { value });
        }

        /// <summary>Turns on or off rebuilding an object's tag when a property in it is written; returns the old setting.</summary>
        public bool EnableRebuildTagValue(bool enable)
        {
            bool old = m_rebuildTagValue;
            m_rebuildTagValue = enable;
            return old;
        }

        /// <summary>The value as a whole number with at least as many digits as the style has N's (leading zeros).</summary>
        public string FormatNumerals(string style, string value)
        {
            long number;
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return value;
            return number.ToString(new string('0', Math.Max(1, style.Count(c => c == 'N'))), CultureInfo.InvariantCulture);
        }

        /// <summary>A length written in feet and inches (2'-6 1/2") as a number: in inches when bInches, else in feet.</summary>
        public double ConvertFeetAndInchesToValue(string text, bool bInches)
        {
            Match m = Regex.Match(text ?? string.Empty, @"^\s*(?:(?<ft>\d+(?:\.\d+)?)\s*')?\s*-?\s*(?:(?<in>\d+(?:\.\d+)?)?\s*(?:(?<num>\d+)\s*/\s*(?<den>\d+))?\s*""?)?\s*$");
            if (!m.Success)
                return 0;
            double feet = m.Groups["ft"].Success ? double.Parse(m.Groups["ft"].Value, CultureInfo.InvariantCulture) : 0;
            double inches = m.Groups["in"].Success ? double.Parse(m.Groups["in"].Value, CultureInfo.InvariantCulture) : 0;
            if (m.Groups["num"].Success && double.Parse(m.Groups["den"].Value, CultureInfo.InvariantCulture) != 0)
                inches += double.Parse(m.Groups["num"].Value, CultureInfo.InvariantCulture) / double.Parse(m.Groups["den"].Value, CultureInfo.InvariantCulture);
            double total = feet * 12 + inches;
            return bInches ? total : total / 12;
        }

        private static string PropertyName(string propertyFullName)
        {
            string name = propertyFullName ?? string.Empty;
            int dot = name.LastIndexOf('.');
            return dot < 0 ? name : name.Substring(dot + 1);
        }

        private static DataLinksManager DataLinks => PlantApplication.ProjectPart("PnId")?.DataLinksManager;
    }
}
