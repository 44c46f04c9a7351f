/*
 * PropertyDisplaySetting wraps one part or port property as a grid row item, and the file also
 * supplies the WPF validation and conversion pieces that bind to such rows. The constructor copies
 * name, tooltip, value source, type and the required and enabled flags from a PartPortProperty.
 * After that, each Value edit is forwarded to two callbacks and announced through both the base
 * notification and the PropertyChange event. NonEmptyStringRule and DoubleValueRule validate typed
 * text, and DoubleValueRule can accept empty input through a ValidationParams.
 * RowValidateConverter turns a row collection's Check result into a Visibility.
 */
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPHIGControls;
using Autodesk.ProcessPower.PartsRepository;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;


namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    class PropertyDisplaySetting : DisplaySetting
    {
        //
        // Summary:
        //     Occurs when [property change].
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChange;

        private bool m_bIsRequiredField = false;
        private string m_IdentityName = string.Empty;
        private string m_ToolTipMsg = string.Empty;
        //
        // Summary:
        //     Initializes a new instance of the PropertyDisplaySetting class.
        public PropertyDisplaySetting()
        {
        }

        public PropertyDisplaySetting(PartPortProperty ppp, bool is_readonly, bool isTextWithBtn, object value,
            Action<object, object> UpdateActionToBind = null, TextAlignment textAlignment = TextAlignment.Left)
        {
            m_IdentityName = string.Empty;
            m_ToolTipMsg = string.Empty;

            // Part parameters show their internal Name, while other properties show their
            // DisplayName.
            DisplayName = ppp.IsPartParameter ? ppp.Name : ppp.DisplayName;
            IdentityName = ppp.Name;
            ToolTipMsg = ppp.Name == HelperUtils.ComponentDesignation ? Properties.Resources.IDS_COMPONENTDESIGNATION_PROP_TOOLTIP : ppp.DisplayName;

            // Source is the list of choices for the value, and a non-null Source is what the
            // template selectors treat as a combobox case.
            Source = Helper.getPPPDisplaySettingSource(ppp, value);

            object matchedValue = null;
            if (Source != null && value != null)
            {
                // Matching is ordinal and case-insensitive, so the stored object is the Source
                // entry itself. For example, value "yes" with Source ["Yes","No"] stores "Yes",
                // which the combobox can select. With no match, or no Source, the raw value is
                // kept.
                matchedValue = Source.FirstOrDefault(s => string.Equals(s?.ToString(), value.ToString(), StringComparison.OrdinalIgnoreCase));
            }
            Value = matchedValue ?? value;

            IsTextWithBtn = isTextWithBtn;
            IsReadOnly = is_readonly;
            TextAlignment = textAlignment;
            ValueType = ppp.Type;
            // Only double properties can be marked required, and this happens when they are either
            // required or added.
            IsRequiredField = (ppp.IsRequired || ppp.IsAdded) && ppp.Type == typeof(double);

            // IsEnabled is set only for choice-list and bool properties, and the rest keep the
            // base class default.
            if(Source != null || ppp.Type == typeof(bool))
            {
                IsEnabled = !is_readonly;
            }

            // UpdateActions is assigned after the Value assignment above, so that initial
            // assignment does not invoke it.
            UpdateActions = UpdateActionToBind;
        }

        public string IdentityName
        {
            get { return m_IdentityName; }
            set { m_IdentityName = value; }
        }

        public string ToolTipMsg
        {
            get { return m_ToolTipMsg; }
            set { m_ToolTipMsg = value; }
        }

        public bool IsRequiredField
        {
            get { return m_bIsRequiredField; }
            set
            {
                m_bIsRequiredField = value;
                OnPropertyChange("IsRequiredField");
            }
        }

        /// <summary>
        /// The setter stores the value, runs UpdateAction and then UpdateActions with the identity
        /// name, then notifies. If any step throws, the exception is swallowed and the old value
        /// restored, with no Value notification. A callback that already ran before the failure is
        /// not undone.
        /// </summary>
        public override object Value
        {
            get => base.Value;
            set
            {
                object oldValue = base.Value;
                try
                {
                    base.Value = value;
                    UpdateAction?.Invoke(value);
                    UpdateActions?.Invoke(value, m_IdentityName);
                    OnPropertyChange("Value");
                }
                catch (Exception)
                {
                    base.Value = oldValue;
                }
            }
        }

        /// <summary>
        /// Changes the value and notifies without running UpdateAction or UpdateActions, so a value
        /// can be written back without triggering those callbacks again.
        /// </summary>
        internal void SetValueSilent(object value)
        {
            base.Value = value;
            OnPropertyChange("Value");
        }

        public Type ValueType { get; set; }

        public bool IsTextWithBtn { get; set; }

        public bool IsComboboxEditable { get; set; }

        public Action<object, object> UpdateActions { get; set; }

        //
        // Summary:
        //     Called when [property change].
        public override void OnPropertyChange(string propertyname)
        {
            // The base notification is raised first, then this class's PropertyChange event, with
            // the same property name.
            base.OnPropertyChange(propertyname);
            PropertyChange?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname));
        }
    }

    public class NonEmptyStringRule : System.Windows.Controls.ValidationRule
    {
        public override System.Windows.Controls.ValidationResult Validate(Object value,
            System.Globalization.CultureInfo cultureInfo)
        {
            // Only length is checked, so whitespace-only text passes.
            int str_length = ((string)value).Length;
            if (str_length > 0)
            {
                return new System.Windows.Controls.ValidationResult(true, null);
            }
            else
            {
                return new System.Windows.Controls.ValidationResult(false, Properties.Resources.IDS_REQUIRED_PROVAL_MSG);
            }
        }
    }

    //
    // Summary:
    //     Converts the row validation state to a visibility.
    public class RowValidateConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// sender[0] is a bool flag and sender[1] the row collection. The indicator is Visible only
        /// when the flag is true, the collection is present and Check() fails, and Hidden in every
        /// other case.
        /// </summary>
        public object Convert(System.Object[] sender, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (sender == null)
            {
                return null;
            }

            bool flag = (bool)sender[0];
            PartParameterPropertiesKeyValueCollection source = sender[1] as PartParameterPropertiesKeyValueCollection;
            if (!flag || source == null)
            {
                return Visibility.Hidden;
            }

            if (!source.Check())
            {
                return Visibility.Visible;
            }

            return Visibility.Hidden;
        }

        /// <summary>
        /// One-way only: the visibility cannot be mapped back to the inputs.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    //
    // Summary:
    //     Validation Rule for decimal values.
    public class DoubleValueRule : System.Windows.Controls.ValidationRule
    {
        //
        // Summary:
        //     Gets or sets the params.
        //
        // Value:
        //     The params.
        public ValidationParams Params { get; set; }


        /// <summary>
        /// Checks run in order: an optional allow-empty pass, then acceptance of the IDS_VARIES
        /// placeholder without parsing, then a wrong-separator check, then the empty check, then
        /// the parse, then sentinel rejection. For example, with "," as the display culture's
        /// decimal separator, "1.5" fails as illegal characters while "1,5" is parsed.
        /// </summary>
        public override System.Windows.Controls.ValidationResult Validate(Object value,
            System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                string stringValue = (string)value;
                bool allowEmpty;
                // Params.Data must parse as a bool, such as "True", to enable allow-empty. Any
                // other Data leaves empty text to fail as a missing required value.
                if(Params != null && Params.Data != null && bool.TryParse(Params.Data.ToString(), out allowEmpty))
                {
                    if(allowEmpty && (value == null || string.IsNullOrWhiteSpace(stringValue)))
                    {
                        return new System.Windows.Controls.ValidationResult(true, null);
                    }
                }
                if (stringValue != Properties.Resources.IDS_VARIES)
                {
                    string invalidDecStr = GlobalizationService.NumberDisplayCultrulInfo.NumberFormat.NumberDecimalSeparator == "." ? "," : ".";
                    if (stringValue.Contains(invalidDecStr))
                    {
                        return new System.Windows.Controls.ValidationResult(false, Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_ILLEGAL_CHARACTERS_MSG);
                    }

                    double num;
                    if (stringValue.Length > 0)
                    {
                        num = GlobalizationService.Parse(stringValue, GlobalizationService.NumberDisplayCultrulInfo.NumberFormat);
                    }
                    else
                    {
                        return new System.Windows.Controls.ValidationResult(false, Properties.Resources.IDS_REQUIRED_PROVAL_MSG);
                    }

                    // A parse result within 0.01 of either Helper sentinel is rejected as an
                    // invalid number.
                    if (Math.Abs(num - Helper.InvalidNumber) < 0.01 ||
                           Math.Abs(num - Helper.InvalidMetricNumber) < 0.01) //Invalid String.
                    {
                        return new System.Windows.Controls.ValidationResult(false, Properties.Resources.IDS_INVALID_NUM_MSG);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception here, including a failed cast or parse, is reported as illegal
                // characters rather than propagated.
                return new System.Windows.Controls.ValidationResult(false, Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_ILLEGAL_CHARACTERS_MSG);
            }

            return new System.Windows.Controls.ValidationResult(true, null);
        }
    }
}
