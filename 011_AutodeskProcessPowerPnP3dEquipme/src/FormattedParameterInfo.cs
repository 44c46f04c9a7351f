/*
 * Wraps a part parameter for data binding. It turns the stored invariant-culture text into text in
 * the drawing's current length or angle format, and parses edited text back. Reads of Value try
 * CheckKeywordMatch first, then a type-specific conversion. Writes go through ValidateValue, which
 * parses, range-checks through Compress and records any problem in m_Error. The setter stores only
 * when no error was recorded and then raises PropertyChanged, while the IDataErrorInfo members
 * report m_Error to bound controls. Both ValidateValue and Compress reset m_Error, so it reflects
 * only the latest validation.
 */
using System;
using System.Linq;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public class FormattedParameterInfo : DataContext, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Upper bound on the magnitude of length and numeric values; Compress clamps to it and
        /// records an error.
        /// </summary>
        private const double MaxParamValue = 1e+06;
        protected ParameterInfo m_parameter;
        /// <summary>
        /// Message from the latest validation, or null when it passed.
        /// </summary>
        protected string m_Error;

        public FormattedParameterInfo(ParameterInfo pi)
        {
            m_parameter = pi;
            m_Error = null;
        }

        public ParameterInfo ParameterInfo { get { return m_parameter; } }

        public string Name { get { return m_parameter.Name; } }

        public string DisplayName 
        { 
            get 
            {
                string displayName = m_parameter.ToString();
                if (displayName[0] == '@')
                {
                    displayName = displayName.Substring(1);
                }
                return displayName;
            } 
        }
        public string Label
        {
            get
            {
                string displayName = m_parameter.Name;
                if (displayName[0] == '@')
                {
                    displayName = displayName.Substring(1);
                }
                return displayName;
            }
        }
        public string Tooltip
        {
            get
            { 
                // With both a display name and a tooltip, the result is the name, a blank line and
                // the tooltip; with one, just that one; with neither, an empty string. The name
                // text comes from this class's DisplayName, not the parameter's.
                bool hasDisplayName = !String.IsNullOrEmpty(m_parameter.DisplayName);
                bool hasTooltip = !String.IsNullOrEmpty(m_parameter.Tooltip);
                if (hasDisplayName && hasTooltip)
                {
                    return String.Format("{0}\n\n{1}", DisplayName, m_parameter.Tooltip);
                }
                else if (hasDisplayName)
                {
                    return DisplayName;
                }
                else if (hasTooltip)
                {
                    return m_parameter.Tooltip;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public bool IsSet
        {
            // True for any non-empty stored text, including text that would fail to parse.
            get { return !String.IsNullOrEmpty(m_parameter.Value); }
        }
        public string Value
        {
            get
            {
                // The stored value uses the invariant culture; AutoCAD's conversion throws
                // if the string isn't valid, in which case the raw value is shown.

                String propertyValue = CheckKeywordMatch(m_parameter.Value);
                // A value matching a keyword from Data is shown as that keyword and skips numeric
                // formatting.
                if (propertyValue == null)
                {
                    propertyValue = m_parameter.Value ?? string.Empty;
                    try
                    {
                        if (m_parameter.isTypeLength() || m_parameter.isTypeLengthAllowZero() || m_parameter.isTypeLinearOffset())
                        {
                            propertyValue = Autodesk.AutoCAD.Runtime.Converter.DistanceToString(Convert.ToDouble(propertyValue, System.Globalization.CultureInfo.InvariantCulture), Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current, -1);
                            if ((Autodesk.AutoCAD.Runtime.DistanceUnitFormat)Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.Lunits == Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Decimal)
                            {
                                // In decimal units, trailing zeros and then a bare point are
                                // trimmed: "12.5000" becomes "12.5" and "12.000" becomes "12".
                                // This only happens when a point is present, so "1200" keeps its
                                // zeros.
                                if (propertyValue.Contains("."))
                                {
                                    propertyValue = propertyValue.TrimEnd('0');
                                    propertyValue = propertyValue.TrimEnd('.');
                                }
                            }
                        }
                        else if (m_parameter.isTypeAngle())
                        {
                            // Angles are stored in degrees and are converted to radians plus
                            // ANGBASE before formatting. ANGBASE is negated when ANGDIR is set.
                            // Example: a stored 90 with a base of 0 gives π/2 radians, shown in
                            // the current angle units.
                            double value = Convert.ToDouble(m_parameter.Value, System.Globalization.CultureInfo.InvariantCulture);
                            double angbase = HostApplicationServices.WorkingDatabase.Angbase;
                            if (HostApplicationServices.WorkingDatabase.Angdir)
                            {
                                angbase = -angbase;
                            }
                            propertyValue = Autodesk.AutoCAD.Runtime.Converter.AngleToString((value * (Math.PI / 180.0)) + angbase);
                        }
                    }
                    catch (OverflowException)
                    {
                        propertyValue = m_parameter.Value;
                    }
                    catch (FormatException)
                    {
                        propertyValue = m_parameter.Value;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                        propertyValue = m_parameter.Value;
                    }
                }
                return propertyValue;
            }
            set
            {
                // Clearing first lets this validation alone decide whether the new text is stored.
                m_Error = null;
                Object finalValue = ValidateValue(value);
                // Any error blocks the write, including a clamp from Compress. So 2000000 entered
                // for a numeric parameter is rejected rather than stored as 1000000.
                if (finalValue != null && m_Error == null)
                {
                    // Stored text uses the invariant culture so the getter can parse it back
                    // whatever the UI culture.
                    String finalString = Convert.ToString(finalValue, System.Globalization.CultureInfo.InvariantCulture);
                    // Equal text is not rewritten and raises no notification.
                    if (m_parameter.Value != finalString)
                    {
                        m_parameter.Value = finalString;
                        NotifyPropertyChanged("Value");
                    }
                }
            }
        }
        public void SetValue(double value)
        {
            // Goes through the same validation as typed text, so a length still passes through the
            // distance converter and the unit scaling.
            this.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the value to store, which is a keyword string, a double or an int. On failure it
        /// returns null with m_Error set. It can also be called on its own to check input without
        /// storing it.
        /// </summary>
        public Object ValidateValue(String value)
        {
            Object finalValue = null;
            m_Error = null;

            String keywordValue = CheckKeywordMatch(value);
            if (keywordValue == null)
            {
                try
                {
                    if (m_parameter.isTypeLength() || m_parameter.isTypeLengthAllowZero() || m_parameter.isTypeLinearOffset())
                    {
                        Units storedUnits = (Units)AcPp3dObjectsUtils.ProjectUnits.CurrentLinearUnit;
                        Units convertedUnits = storedUnits;
                        // Engineering and architectural formats are feet-and-inch formats, so
                        // their input is treated as imperial and scaled into the project's linear
                        // unit.
                        if ((DistanceUnitFormat)HostApplicationServices.WorkingDatabase.Lunits == DistanceUnitFormat.Engineering ||
                            (DistanceUnitFormat)HostApplicationServices.WorkingDatabase.Lunits == DistanceUnitFormat.Architectural)
                        {
                            convertedUnits = Units.Imperial;
                        }
                        double scale = Autodesk.ProcessPower.PartsRepository.NominalDiameter.GetScale(convertedUnits, storedUnits);
                        double lengthValue = 0;
                        try
                        {
                            lengthValue = Autodesk.AutoCAD.Runtime.Converter.StringToDistance(value, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Current);
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception)
                        {
                            // The input doesn't match the current unit format; retry as engineering units.
                            lengthValue = Autodesk.AutoCAD.Runtime.Converter.StringToDistance(value, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Engineering);
                            // Text that only parses as engineering is treated as imperial, so the
                            // scale is recomputed from imperial.
                            scale = Autodesk.ProcessPower.PartsRepository.NominalDiameter.GetScale(Units.Imperial, storedUnits);
                        }

                        // scale the incoming value to the stored units
                        lengthValue *= scale;
                        // Compress may set m_Error here. The sign and zero checks below test the
                        // unclamped lengthValue and can replace that message.
                        finalValue = Compress(lengthValue);
                        // Negative lengths are allowed only for linear offsets. Zero is rejected
                        // only for plain lengths, so allow-zero lengths and offsets accept 0.
                        if (lengthValue < 0 && !m_parameter.isTypeLinearOffset())
                        {
                            m_Error = Properties.Resources.IDS_ERR_NEGATIVE;
                            finalValue = null;
                        }
                        else if (lengthValue == 0 && m_parameter.isTypeLength())
                        {
                            m_Error = Properties.Resources.IDS_ERR_ISNULL;
                            finalValue = null;
                        }
                    }
                    else if (m_parameter.isTypeAngle())
                    {
                        // This is the inverse of the getter: input is parsed to radians, the
                        // ANGBASE offset is removed (its sign set by ANGDIR) and the result is
                        // stored in degrees.
                        double value2 = Autodesk.AutoCAD.Runtime.Converter.StringToAngle(value);
                        double angbase = HostApplicationServices.WorkingDatabase.Angbase;
                        if (HostApplicationServices.WorkingDatabase.Angdir)
                        {
                            angbase = -angbase;
                        }

                        finalValue = ((value2 - angbase) * 180.0) / Math.PI;
                    }
                    else if (m_parameter.isTypeNumeric())
                    {
                        // Parsed with the invariant culture, so a decimal point is expected
                        // whatever the UI culture.
                        finalValue = Compress(Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else if (m_parameter.isTypeBool())
                    {
                        // Bools are parsed as integers: "1" gives 1, while "true" throws
                        // FormatException and is reported as a number expected.
                        finalValue = Convert.ToInt32(value);
                    }
                    else
                    {
                        // Other types return the current stored value, so the setter finds no
                        // change and the input is not stored.
                        finalValue = m_parameter.Value;
                    }
                }
                catch (FormatException)
                {
                    m_Error = Properties.Resources.IDS_ERR_NUMBEREXPECTED;
                    finalValue = null;
                }
                catch (OverflowException)
                {
                    m_Error = Properties.Resources.IDS_ERR_NUMBERTOOBIG;
                    finalValue = null;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    m_Error = Properties.Resources.IDS_ERR_NUMBEREXPECTED;
                    finalValue = null;
                }
            }
            else
            {
                // Keyword text bypasses all parsing and range checks.
                finalValue = keywordValue;
            }

            return finalValue;
        }

        private string CheckKeywordMatch(string value)
        {
            String foundString = null;
            // Data holds the allowed keywords separated by '|'.
            string allowableKeywords = m_parameter.Data;
            if (!string.IsNullOrEmpty(allowableKeywords))
            {
                string[] keywordList = allowableKeywords.Split('|');
                foreach (String keywordMember in keywordList)
                {
                    // The match ignores case and returns the keyword as spelled in Data, so "auto"
                    // against "Auto|None" yields "Auto". Null means no match, including when Data
                    // is empty.
                    if (string.Equals(value, keywordMember, StringComparison.InvariantCultureIgnoreCase))
                    {
                        foundString = keywordMember;
                        break;
                    }
                }
            }
            return foundString;
        }

        private double Compress(double value)
        {
            m_Error = null;
            // Over-range values are clamped with their sign kept, so -2e6 gives -1e6 and an error
            // is recorded; exactly 1e6 passes.
            if (Math.Abs(value) > MaxParamValue) {
                m_Error = Properties.Resources.IDS_ERR_NUMBERTOOBIG;
                return MaxParamValue * Math.Sign(value);
            }
            return value;
        }


        public string Error
        {
            get { return m_Error; }
        }

        // IDataErrorInfo
        public string this[string columnName]
        {
            get
            {
                // Only the Value column reports errors; every other column returns null.
                if (columnName == "Value")
                {
                    return m_Error;
                }
                return null;
            }
        }
    }
}
