/*
 * Supplies ribbon controls that show and edit values held in UISettings: text boxes,
 * text-to-distance converters, spec and size combos, and a compass colour list with its edit
 * command. Most controls read their value from a UISettings instance when built, subscribe to
 * OnSettingChanged to refresh, and write user edits back from PropertyChanged handlers. The
 * converters format stored doubles with TextBoxItem.ProjectUnit and return NegativeInfinity for
 * text they can't parse; the offset boxes treat that value as a cue to reload the stored setting.
 * The PnPTextBox family filters drops through IsTextValid, and its subclasses also filter
 * keystrokes; it pushes the binding on focus loss, Enter or Tab. The spec and size combos rebuild
 * their lists when a project opens and empty them before it closes, a spec change reloads the size
 * list, and the two RibbonCombo subclasses refresh these lists each time a drop-down opens.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FlyoutButtonControl = Autodesk.Private.Windows.FlyoutButtonControl;
using acAppDb = Autodesk.AutoCAD.DatabaseServices;
using acApp = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Windows;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.Private.Windows;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using System.Windows.Data;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.P3dProjectParts;
using ComboBox = Autodesk.Windows.RibbonCombo;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.Plant.DataLinks;
using Autodesk.ProcessPower.PipeRouting;
using Autodesk.ProcessPower.P3dPipeRouting.UCS;
using Autodesk.ProcessPower.PnPCommonUIMgd;
using Autodesk.ProcessPower.P3dPipeRouting.GridEdit;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.ProjectManager.Errors;
using Autodesk.Private.Windows.Commands;
using Autodesk.ProcessPower.PnP3dOrthoUtilMgd;
using Autodesk.ProcessPower.PnP3dProjectParts;
using Autodesk.ProcessPower.PnP3dObjects.OrthoDrawings.Dialog;
using Autodesk.ProcessPower.PnPDataLinks;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// Starts with the IDS_SLOPE resource label and switches to a formatted angle only after the
    /// first Slope setting change. Enabled state follows settings.SlopeFlag at construction and on
    /// every Slope change.
    /// </summary>
    public class SlopeTextBox : RibbonItem
    {
        private string mCustomText;                                                                         
        public string CustomText
        {
            get
            {
                return mCustomText;
            }
            set
            {
                // Equal strings return early, so bindings aren't told about an unchanged value.
                if (value == mCustomText)
                {
                    return;
                }
                mCustomText = value;
                NotifyPropertyChanged("CustomText");
            }
        }
        /// <summary>
        /// Each SlopeTextBox has its own UISettings; the constructor subscribes
        /// OnSlopeSettingChanged to it after InitializeComponent has set the label.
        /// </summary>
        Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();
        public SlopeTextBox()
        {
            InitializeComponent();
            settings.OnSettingChanged += OnSlopeSettingChanged;
        }
        private void OnSlopeSettingChanged(object sender, Autodesk.ProcessPower.P3dUI.UISettings.SettingType type)
        {
            if (type == Autodesk.ProcessPower.P3dUI.UISettings.SettingType.Slope)
            {
                // Atan2(rise, run) gives the slope angle in radians. For example, rise 1 and run 1
                // give about 0.785, which is formatted in the current angular unit format (45 in
                // decimal degrees). Writing the field directly and then notifying raises
                // PropertyChanged even when the text is unchanged.
                mCustomText = Autodesk.AutoCAD.Runtime.Converter.AngleToString(Math.Atan2(settings.SlopeRise, settings.SlopeRun), AngularUnitFormat.Current, -1);
                NotifyPropertyChanged("CustomText");
                if (settings.SlopeFlag)
                {
                    this.IsEnabled = true;
                }
                else
                {
                    this.IsEnabled = false;
                }
            }
        }
        private void InitializeComponent()
        {
            CustomText = Properties.Resources.IDS_SLOPE;
            if (settings.SlopeFlag)
            {
                this.IsEnabled = true;
            }
            else
            {
                this.IsEnabled = false;
            }
        }
    }


    /// <summary>
    /// Formats a stored distance as text in TextBoxItem.ProjectUnit and parses it back; a null
    /// value passes through unchanged.
    /// </summary>
    class TextBoxConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return value;
            }
            return Converter.DistanceToString((double)value, TextBoxItem.ProjectUnit, -1);

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strVar = value.ToString();
            double dbl;
            try
            {
                dbl = Converter.StringToDistance(strVar , TextBoxItem.ProjectUnit);
            }
            catch
            {
                // Any exception from StringToDistance becomes NegativeInfinity, so the bound
                // property gets a sentinel instead of an exception.
                return double.NegativeInfinity;
            }

            return dbl;
        }
        #endregion
    }

    /// <summary>
    /// Same conversion as TextBoxConverter, except that a NaN value displays the IDS_ELEVATION
    /// label instead of a number.
    /// </summary>
    class ElevationTextBoxConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return value;
            }

            // Double.Equals treats NaN as equal to NaN, unlike ==, so a boxed NaN matches here.
            if (value.Equals(double.NaN))
            {
                return Properties.Resources.IDS_ELEVATION;
            }

            return Converter.DistanceToString((double)value, TextBoxItem.ProjectUnit, -1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strVar = value.ToString();
            double dbl;
            try
            {
                dbl = Converter.StringToDistance(strVar, TextBoxItem.ProjectUnit);
            }
            catch
            {
                return double.NegativeInfinity;
            }

            return dbl;
        }
        #endregion
    }

    /// <summary>
    /// Same as ElevationTextBoxConverter, but NaN displays the IDS_RISE label.
    /// </summary>
    class SlopeRiseTextBoxConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return value;
            }

            if (value.Equals(double.NaN))
            {
                return Properties.Resources.IDS_RISE;
            }

            return Converter.DistanceToString((double)value, TextBoxItem.ProjectUnit, -1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strVar = value.ToString();
            double dbl;
            try
            {
                dbl = Converter.StringToDistance(strVar, TextBoxItem.ProjectUnit);
            }
            catch
            {
                return double.NegativeInfinity;
            }

            return dbl;
        }
        #endregion
    }

    /// <summary>
    /// Same as ElevationTextBoxConverter, but NaN displays the IDS_RUN label.
    /// </summary>
    class SlopeRunTextBoxConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return value;
            }
            if (value.Equals(double.NaN))
            {
                return Properties.Resources.IDS_RUN;
            }

            return Converter.DistanceToString((double)value, TextBoxItem.ProjectUnit, -1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strVar = value.ToString();
            double dbl;
            try
            {
                dbl = Converter.StringToDistance(strVar, TextBoxItem.ProjectUnit);
            }
            catch
            {
                return double.NegativeInfinity;
            }

            return dbl;
        }
        #endregion
    }

    /// <summary>
    /// Read-only display box that selects its text on focus and hides its image.
    /// </summary>
    public class SlopeTextBoxUI : TextBoxWithImage
    {
        public SlopeTextBoxUI()
        {
            IsReadOnly = true;
            SelectTextOnFocus = true;
            ShowImage = false;
        }
    }
    /// <summary>
    /// Base entry box: IsTextValid gates dropped text, focus loss pushes the binding source, and
    /// opening a project refreshes the binding target.
    /// </summary>
    public class PnPTextBox : TextBoxWithImage
    {
        /// <summary>
        /// Static, so it is shared by every PnPTextBox subclass; ElevationTextBoxUI reads
        /// LockElevationFlag from it and subscribes to its changes.
        /// </summary>
        public static Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();
        public static string ProjectUnit = string.Empty;
        public PnPTextBox()
        {
                    
            SelectTextOnFocus = true;        
            ShowImage = false;

			#region Project setup after project created.
			// Each instance subscribes to the static project-opened event, so every open box
			// re-reads its bound value through its converter when a project opens.
			Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProjectOpenedEvent +=
				new Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProjectOpenedEventHandler(
				    PlantApplication_CurrentProjectOpenedEvent
				);
			#endregion
		}

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // An empty box is set to "0" before UpdateSource, so this path never sends an empty
            // string to the source.
            if (string.IsNullOrEmpty(Text))
            {
                Text = "0";
            }
            UpdateSource();
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
                
            base.OnKeyUp(e);

            // Enter or Tab raises LostFocus as a routed event without moving focus, so LostFocus
            // listeners act on the value. Selecting all afterwards means the next typing replaces
            // it.
            if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                RaiseEvent(new RoutedEventArgs(LostFocusEvent, this));
                this.SelectAll();
            }
        }
        protected override void OnDrop(System.Windows.DragEventArgs e)
        {
            // Marks the drop handled when the dropped text fails IsTextValid; this happens before
            // the base handler runs.
            e.Handled = !IsDataValid(e.Data);
            base.OnDrop(e);
        }

        private bool IsDataValid(System.Windows.IDataObject data)
        {
            bool isValid = false;
            // Null data is rejected outright. Data without a Text format reaches IsTextValid as
            // null.
            if (data != null)
            {

                string text = data.GetData(System.Windows.DataFormats.Text) as string;
                isValid = IsTextValid(text);
            }

            return isValid;
        }

        /// <summary>
        /// Determines whether the specified string text is valid.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        /// 	<c>true</c> if [is text valid] [the specified text]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsTextValid(string text)
        {
            // The base accepts any text; subclasses narrow it.
            return true;
        }

        private void PlantApplication_CurrentProjectOpenedEvent()
        {
            UpdateTarget();		
		
        }

        /// <summary>
        /// Pulls the bound source value into Text; it does nothing when Text isn't bound.
        /// </summary>
        protected void UpdateTarget()
        {

            var expression = BindingOperations.GetBindingExpression(this, TextBox.TextProperty);

            if (expression != null)
            {
                expression.UpdateTarget();
            }
        }
        /// <summary>
        /// Pushes Text to the bound source through the binding; it does nothing when Text isn't
        /// bound.
        /// </summary>
        protected void UpdateSource()
        {
            var expression = BindingOperations.GetBindingExpression(this, TextBox.TextProperty);

            if (expression != null)
            {
                expression.UpdateSource();
            }
        }

    }
    /// <summary>
    /// Accepts only text that Converter.StringToDistance parses in TextBoxItem.ProjectUnit. Each
    /// keystroke is checked, though a few partial inputs are let through unchecked.
    /// </summary>
    public class PnPDoubleTextBox : PnPTextBox
    {
        /// <summary>
        /// Determines whether the specified string text is valid.
        /// Override for double values.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        /// 	<c>true</c> if [is text valid] [the specified text]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsTextValid(string text)
        {

            // Any exception from StringToDistance counts as invalid text.
            try
            {
                Converter.StringToDistance(text, TextBoxItem.ProjectUnit);
                return true;
            }
            catch
            {
                // not a valid double
            }
            return false;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            var text = Text;
            var selectedText = SelectedText;

            var caretPosition = SelectionStart;

            string textAfterRemovingSelection;
            // Removes the first occurrence of the selected text, wherever the selection sits. For
            // example, with Text "1212" and the second "12" selected, the "12" at index 0 is
            // removed, leaving "12".
            var selectedTextStartIndex = text.IndexOf(selectedText, StringComparison.Ordinal);
            var lengthOfSelectedText = selectedText.Length;

            if (selectedTextStartIndex > -1 && lengthOfSelectedText > 0)
            {
                textAfterRemovingSelection = text.Remove(selectedTextStartIndex, lengthOfSelectedText);
            }
            else
            {
                textAfterRemovingSelection = text;
            }
            // A minus sign is allowed only if none remains after removing the selection. It may go
            // at the start, or at the end when the unit is architectural. It is passed through
            // without the parse check.
            if (e.Text == "-" && !textAfterRemovingSelection.Contains(e.Text) )
            {
                if (((caretPosition == 0) || ((caretPosition == textAfterRemovingSelection.Length ) && TextBoxItem.ProjectUnit == DistanceUnitFormat.Architectural)))
                {
                    e.Handled = false;
                    return;
                }
            }
            // A leading "." is let through unchecked, so values such as ".5" can be started.
            if (e.Text == "." && caretPosition == 0)
            {
                e.Handled = false;
                return;
            }
            // A single "/" is allowed only at the end of text with the caret past position 0. It
            // is unchecked, so a partial fraction such as "1/" can be typed before its
            // denominator.
            if (e.Text == "/" && !textAfterRemovingSelection.Contains(e.Text) && caretPosition != 0 && caretPosition == textAfterRemovingSelection.Length)
            {
                e.Handled = false;
                return;
            }
            // String.Insert would throw for a caret outside the remaining text, so such input is
            // passed through unfiltered.
            if (caretPosition < 0 || caretPosition > (textAfterRemovingSelection.Length))
            {
                e.Handled = false;
                return;
            }

            // Example: Text "12", caret 2, typing "a" gives "12a". If that fails to parse, Handled
            // becomes true and the character is dropped.
            var textAfterChange = textAfterRemovingSelection.Insert(caretPosition, e.Text);

            e.Handled = !IsTextValid(textAfterChange);
        }

    }

    public class PnPOrthoEditorTextBox : PnPDoubleTextBox
    {
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if (e.Key == Key.Enter)
            {
                RaiseEvent(new RoutedEventArgs(LostFocusEvent, this));
                this.SelectAll();
            }
        }
    }
    /// <summary>
    /// Validates with ISOUIUtils.ConvertSizeFromUserUnitsToDouble in the piping project's unit type
    /// instead of StringToDistance.
    /// </summary>
    public class PnPOrthoLocationOffsetTextBox : PnPOrthoEditorTextBox
    {
        private ProjectUnitsType ProjectUnitsType
        {
            get
            {
                // Read on every call from the "Piping" project part, so it follows the current
                // project. If that part isn't a PipingProject, the cast throws.
                return ((PipingProject)(PlantApplication.ProjectPart("Piping"))).ProjectUnitsType;
            }
        }

        public override bool IsTextValid(string text)
        {
            double dValue = 0.0;
            if (ISOUIUtils.ConvertSizeFromUserUnitsToDouble(
                text,
                ref dValue,
                ProjectUnitsType
                ))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Doesn't call the base chain. This skips PnPTextBox's "0" fill and UpdateSource, and
        /// TextBox's own lost-focus handling, for this box.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            //suppress the base function
        }
    }

    /// <summary>
    /// Accepts only whole numbers that uint.TryParse can read.
    /// </summary>
    public class PnPUnitTextBox : PnPTextBox
    {
        /// <summary>
        /// Determines whether the specified string text is valid.
        /// Converts the Unit number to units.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        /// 	<c>true</c> if [is text valid] [the specified text]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsTextValid(string text)
        {
            uint iResult;
            // Blank or whitespace-only text fails. So do decimals and values above uint.MaxValue,
            // such as "4294967296".
            if (!string.IsNullOrEmpty(text?.Trim()) && uint.TryParse(text, out iResult))
            {
                return true;
            }

            return false;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            var text = Text;
            var selectedText = SelectedText;
            string textAfterRemovingSelection;

            var selectedTextStartIndex = text.IndexOf(selectedText, StringComparison.Ordinal);
            if (selectedTextStartIndex > -1)
            {
                textAfterRemovingSelection = text.Remove(selectedTextStartIndex, selectedText.Length);
            }
            else
            {
                textAfterRemovingSelection = text;
            }

            // Typed text is always appended at the end, not at the caret. For example, with Text
            // "12" and "2" selected, typing "5" tests "15".
            var textAfterChange = textAfterRemovingSelection + e.Text;
            e.Handled = !IsTextValid(textAfterChange);
        }
    }

    /// <summary>
    /// Read-only whenever the shared settings lock elevation; this is re-checked on each Elevation
    /// setting change.
    /// </summary>
    public class ElevationTextBoxUI : PnPDoubleTextBox
    {
        public ElevationTextBoxUI()
        {
            UpdateItems();
            settings.OnSettingChanged += settings_OnSettingChanged;
        }

        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.Elevation)
            {
                UpdateItems();
            }
        }

        private void UpdateItems()
        {
            IsReadOnly = settings.LockElevationFlag;
        }
    }

    /// <summary>
    /// Keeps UCustomText and settings.CompassDiameter in step both ways. The box is enabled only
    /// while settings.CompassEnabled is true.
    /// </summary>
    public class CompassDiameterTextBox : TextBoxItem
    {
        public CompassDiameterTextBox()
        {
            UpdateItem();
            
            // Subscribed after UpdateItem, so the initial load isn't treated as a user edit and
            // written back to settings.
            this.PropertyChanged += CompassDiameterTextBox_PropertyChanged;
            settings.OnSettingChanged += OnSettingChanged;
        }

         void CompassDiameterTextBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "UCustomText")
            {
                return;
            }
                // A zero entry is never stored. UCustomText is reset to the current
                // settings.CompassDiameter instead.
                if (UCustomText == 0)
                {
                    UCustomText = settings.CompassDiameter;
                    return;
                }
                settings.CompassDiameter = UCustomText;

         }           
                 
        /// <summary>
        /// One UISettings instance is shared by all CompassDiameterTextBox objects.
        /// </summary>
        private static UISettings settings = new UISettings();

        void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.CompassEnabled)
            {
                if (settings.CompassEnabled)
                {
                    this.IsEnabled = true;
                }
                else
                {
                    this.IsEnabled = false;
                }
            }
            if (type == UISettings.SettingType.CompassDiameter)
            {
                UCustomText = settings.CompassDiameter;
            }
         }

        private void UpdateItem()
        {
            UCustomText = settings.CompassDiameter;
            if (settings.CompassEnabled)
            {
                this.IsEnabled = true;
            }
            else
            {
                this.IsEnabled = false;
            }
        }

    }

    /// <summary>
    /// Keeps CustomText and settings.OffsetU in step both ways.
    /// </summary>
    public class HorizontalOffsetTextBox : TextBoxItem
    {
        public HorizontalOffsetTextBox()
        {
            UpdateItem();
            
            this.PropertyChanged += HorizontalOffsetTextBox_PropertyChanged; 
            settings.OnSettingChanged += OnSettingChanged;      
        }

        void HorizontalOffsetTextBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CustomText")
            {
                return;
            }
            
            // NegativeInfinity, which the converters above return for unparseable text, isn't
            // stored. Raising HorizontalOffset makes OnSettingChanged put the saved OffsetU back
            // in the box.
            if (CustomText.Equals(double.NegativeInfinity))
            {
                settings.RaiseSettingChanged(UISettings.SettingType.HorizontalOffset);                                
                return;
            }

            // NaN is ignored and never written to settings; Equals is used because it matches NaN.
            if (CustomText.Equals(double.NaN))
            {
                return;
            }
            settings.OffsetU = CustomText;
        }
       
        private static UISettings settings = new UISettings();

        void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.HorizontalOffset)
            {
                    CustomText = settings.OffsetU;           
            }
        }

        private void UpdateItem()
        {
            CustomText = settings.OffsetU;
        }

    }

    /// <summary>
    /// Mirrors HorizontalOffsetTextBox for settings.OffsetV. Both the reload it raises and the type
    /// its listener checks are SettingType.HorizontalOffset.
    /// </summary>
    public class VerticalOffsetTextBox : TextBoxItem
    {
        public VerticalOffsetTextBox()
        {
            UpdateItem();
            this.PropertyChanged += VerticalOffsetTextBox_PropertyChanged; 
            settings.OnSettingChanged += OnSettingChanged;
        }

        void VerticalOffsetTextBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CustomText")
            {
                return;
            }
            
            if (CustomText.Equals(double.NegativeInfinity))
            {
                // text box is empty - raise a settings changed event such that the result of the callback will cause the text box option to be refreshed
                // this will cause the value of the text box to be the current value of the setting that was previously entered
                settings.RaiseSettingChanged(UISettings.SettingType.HorizontalOffset);
                return;
            }

            if (CustomText.Equals(double.NaN))
            {
                return;
            }
            settings.OffsetV = CustomText;
        }
        
        private static UISettings settings = new UISettings();

        void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            // Reacts to the same HorizontalOffset type raised in the handler above.
            if (type == UISettings.SettingType.HorizontalOffset)
            {
               CustomText = settings.OffsetV;               
            }
        }

        private void UpdateItem()
        {
            CustomText = settings.OffsetV;
        }
    }


    /// <summary>
    /// Gallery entry carrying an image path and separator and lock flags, stored without change
    /// notification.
    /// </summary>
    public class Style : GalleryControl
    {
        public string ImageSource { get; set; }

        private bool mbSeparator = false;
        private bool mbIsLocked = false;

        public Style()
        {
        }

        public bool IsSeparator
        {
            get
            {
                return mbSeparator;
            }
            set
            {
                mbSeparator = value;
            }
        }

        public bool IsLocked
        {
            get
            {
                return mbIsLocked;
            }
            set
            {
                mbIsLocked = value;
            }
        }
    }

    /// <summary>
    /// A ComboItem contains a CollectionView for its Items property
    /// and is used as the DataContext for a InputItemTemplate that represents
    /// a combobox
    /// </summary>
	public class ComboItem : RibbonItem
	{
		private object mCurrent;
        private CollectionView mItems;
		public object Current
		{
			get
			{
				return mCurrent;
			}
			set
			{
				// Both sides are typed object, so the comparison is by reference; an equal but
				// separate string instance still replaces Current and notifies.
				if (mCurrent == value)
				{
					return;
				}

				mCurrent = value;
				NotifyPropertyChanged("Current");
			}
		}

        public CollectionView Items
        {
            get
            {
                return mItems;
            }
            set
            {
                // Compared by reference, so only a different CollectionView instance notifies.
                if (mItems == value)
                {
                    return;
                }

                mItems = value;
                NotifyPropertyChanged("Items");
            }
        }
    }
    /// <summary>
    /// Loads specs from settings, keeps Current and settings.CurrentSpec in step both ways, and
    /// reloads when a project opens. It also reloads when a spec outside the list is set, or when
    /// writing the setting fails.
    /// </summary>
    public class SpecCombo : ComboItem
    {
        private static UISettings settings = new UISettings();
        /// <summary>
        /// Unfiltered list from settings.AllSpecs(), used for membership checks and selection;
        /// Items holds a sorted copy without empty names.
        /// </summary>
        private StringCollection allSpecs = new StringCollection();
        /// <summary>
        /// Set when UpdateItems found no specs, so the Idle handler keeps retrying.
        /// </summary>
        private bool bm_IsSpecsNull;
                
        public SpecCombo()
        {
            UpdateItems();
            this.PropertyChanged += OnCurrentChanged;
            settings.OnSettingChanged += OnSpecChanged;
			#region project setup

			PlantApplication.CurrentProjectOpenedEvent +=
				new PlantApplication.CurrentProjectOpenedEventHandler(
					CurrentProjectOpenedEvent
					);
			PlantApplication.CurrentProjectToBeClosedEvent +=
                new PlantApplication.CurrentProjectToBeClosedEventHandler(
					CurrentProjectToBeClosedEvent
					);
			#endregion
            // Idle fires repeatedly, but the handler works only while a project is open and the
            // last load found no specs.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += AcadApp_Idle;
		}

        void AcadApp_Idle(object sender, EventArgs e)
        {
            if (PlantApplication.CurrentProject != null && bm_IsSpecsNull)
            {
                UpdateItems();
            }
        }

		private void CurrentProjectOpenedEvent()
		{
			UpdateItems();
		}

		private void CurrentProjectToBeClosedEvent()
		{
            // Swaps in an empty view before the project closes; allSpecs and Current keep their
            // old values.
            Items = new CollectionView(new StringCollection() );
		}

        void OnSpecChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.Spec )
            {
                var newSpec = settings.CurrentSpec;
                // An unknown spec, matched case-insensitively, reloads the list, and UpdateItems
                // then selects it through SetCurrentSpec. An empty name skips the search and goes
                // to SetCurrentSpec, which picks a default.
                if (!string.IsNullOrEmpty(newSpec))
                {
                    bool bSpecExists = false;
                    foreach (string spec in allSpecs)
                    {
                        if (string.Compare(spec, newSpec, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            bSpecExists = true;
                            break;
                        }
                    }
                    if (!bSpecExists)
                    {
                        UpdateItems();
                        return;
                    }
                }
                SetCurrentSpec();
            }
        }

        void OnCurrentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Current")
            {
                return;
            }
            var spec = Current as string;
            if (spec == null)
            {
                return;
            }
            try
            {
                // If settings rejects the spec by throwing, the list is reloaded and the selection
                // is reset from what settings still holds.
                settings.CurrentSpec = spec;
            }
            catch (System.Exception )
            { 
                UpdateItems();
            
            }
        }

        public void UpdateItems()
        {
            bm_IsSpecsNull = false;
            // The settings cache is cleared first so AllSpecs() reads fresh data.
            settings.ClearSpecsCache();
            allSpecs = settings.AllSpecs();

            List<string> mylist = new List<string>();
            foreach (string spec in allSpecs)
            {
                mylist.Add(spec);
            }
            // Sorted only for display; allSpecs keeps the order from settings, which
            // SetCurrentSpec uses for its first-entry fallback.
            mylist.Sort(AlphaNumericSorting.CompareAlphaNumericStrings);

            // With no specs, Items is left as it was rather than cleared, and the retry flag is
            // set.
            if (allSpecs.Count > 0)
            {
                StringCollection displaySpecs = new StringCollection();
                foreach (string ele in mylist)
                {
                    if (!string.IsNullOrEmpty(ele))
                    {
                        displaySpecs.Add(ele);
                    }
                }
                Items = new CollectionView(displaySpecs);
                SetCurrentSpec();
            }
            else
            {
                bm_IsSpecsNull = true;            
            }
        }

        /// <summary>
        /// Selects the entry matching settings.CurrentSpec. When no spec is set yet, it reloads the
        /// list and writes a default first.
        /// </summary>
        private void SetCurrentSpec()
        {
            if (allSpecs == null || allSpecs.Count <= 0)
            {
                return;
            }
            var currSpec = settings.CurrentSpec;
            if (string.IsNullOrEmpty(currSpec))
            {
                settings.ClearSpecsCache();
                allSpecs = settings.AllSpecs();
                if (allSpecs.Count == 0)
                {
                    return;
                }
                try
                {
                    // "CS300" is chosen when the list contains it (a case-sensitive check);
                    // otherwise the first unsorted entry is chosen. If writing that choice throws,
                    // nothing is selected.
                    if (allSpecs.Contains("CS300"))
                    {
                        currSpec = "CS300"; 
                    }
                    else
                    {
                        currSpec = allSpecs[0];
                    }                    
                    settings.CurrentSpec = currSpec;
                }catch  
                {
                    return;
                }
            }
            // The match is case-insensitive and Current takes the list's spelling, so a setting
            // "cs300" selects "CS300". With no match, Current keeps its old value.
            foreach (var spec in allSpecs)
            {
                if (string.Compare(spec, currSpec, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Current = spec;
                    return;
                }
            }
        }
    }
    
    /// <summary>
    /// Loads sizes for the current spec, reloading them when the Spec or UnitLabel setting changes
    /// and following SpecSize changes. The chosen size is written to settings.CurrentSize.
    /// </summary>
    public class SpecSizeCombo : ComboItem
    {
        private static UISettings settings = new UISettings();
        private StringCollection allSizes = new StringCollection();
        

        public SpecSizeCombo()
        {
            UpdateItems();
            this.PropertyChanged += OnCurrentChanged;
            settings.OnSettingChanged += OnSpecSizeChanged;
            #region project setup

            PlantApplication.CurrentProjectOpenedEvent +=
                new PlantApplication.CurrentProjectOpenedEventHandler(
                    CurrentProjectOpenedEvent
                    );
            PlantApplication.CurrentProjectToBeClosedEvent +=
                 new PlantApplication.CurrentProjectToBeClosedEventHandler(
                    CurrentProjectToBeClosedEvent
                    );
            #endregion            
        }

        private void CurrentProjectOpenedEvent()
        {
            UpdateItems();
        }

        private void CurrentProjectToBeClosedEvent()
        {
            Items = new CollectionView(new StringCollection());
        }

        void OnSpecSizeChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.SpecSize )
            {
                SetCurrentSize();
            }
            if (type == UISettings.SettingType.Spec ||
                type == UISettings.SettingType.UnitLabel)
            {
                UpdateItems();
            }
        }

        void OnCurrentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Current")
            {
                return;
            }

            var spec = Current as string;
            if (spec == null)
            {
                return;
            }

            settings.CurrentSize = spec;
        }


        public void UpdateItems()
        {
            // With no spec selected, the old list and selection stay as they are.
            if (string.IsNullOrEmpty(settings.CurrentSpec))
                return;

            allSizes = settings.AllSizes();
            StringCollection displaySizes = new StringCollection();

            // Empty entries are left out of Items but stay in allSizes, which SetCurrentSize
            // searches.
            foreach (string ele in allSizes)
            {
                if (!string.IsNullOrEmpty(ele))
                {
                    displaySizes.Add(ele);
                }
            }

            Items = new CollectionView(displaySizes);
            SetCurrentSize();
        }

        private void SetCurrentSize()
        {
            var currSize = settings.CurrentSize;
            if (string.IsNullOrEmpty(currSize))
            {
                // Without a stored size, the string "4\"" is tried first.
                currSize = "4\"";
            }
            foreach (var size in allSizes)
            {
                // The match is exact and case-sensitive. With no match, the first display item is
                // selected, and OnCurrentChanged then writes it to settings.CurrentSize.
                if (string.Compare(size, currSize, StringComparison.Ordinal) == 0)
                {
                    Current = size;
                    return;
                }
            }
            if (Items != null && Items.Count != 0)
            {
                Current = Items.GetItemAt(0);
            }
		}
	}


    /// <summary>
    /// Re-reads the spec list each time its drop-down opens, through PnPRibbonUI.specControl; it
    /// does nothing while that field is null.
    /// </summary>
    public class RibbonComboForSpec : RibbonCombo
    {
        public RibbonComboForSpec()
        {
            this.DropDownOpened +=new EventHandler<EventArgs>(RibbonComboForSpec_DropDownOpened);
           
        }

        void RibbonComboForSpec_DropDownOpened(object sender, EventArgs e)
        {
            if (PnPRibbonUI.specControl == null)
            {
                return;
            }
            PnPRibbonUI.specControl.UpdateItems();
        }
    }

    /// <summary>
    /// Re-reads the size list each time its drop-down opens, through PnPRibbonUI.specSizeControl;
    /// it does nothing while that field is null.
    /// </summary>
    public class RibbonComboForSpecSize : RibbonCombo
    {
        public RibbonComboForSpecSize()
        {
            this.DropDownOpened += new EventHandler<EventArgs>(RibbonComboForSpecSize_DropDownOpened);
        }

        void RibbonComboForSpecSize_DropDownOpened(object sender, EventArgs e)
        {
            SpecSizeCombo myControl = PnPRibbonUI.specSizeControl;
            if (myControl == null)
            {
                return;
            }
            myControl.UpdateItems();
        }
    }

    /// <summary>
    /// Holds an AutoCAD colour as a dependency property, paired with a display name for list
    /// binding.
    /// </summary>
    public class ColorItem : System.Windows.DependencyObject
    {
        public static readonly DependencyProperty ColorProperty;
        static ColorItem()
        {
            FrameworkPropertyMetadata fpm = new FrameworkPropertyMetadata();
            Autodesk.AutoCAD.Colors.Color col = new Autodesk.AutoCAD.Colors.Color();
            // The registered default is black from FromRgb(0, 0, 0).
            fpm.DefaultValue = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
            fpm.AffectsRender = true;
            ColorProperty = DependencyProperty.Register("Color", typeof(Autodesk.AutoCAD.Colors.Color), typeof(ColorItem), fpm);
        }

        public override string ToString()
        {
            // Returning DisplayName lets controls without an item template show the name.
            return DisplayName;
        }

        public Autodesk.AutoCAD.Colors.Color Color
        {
            get
            {
                return (Autodesk.AutoCAD.Colors.Color)GetValue(ColorProperty);
            }
            set
            {
                SetValue(ColorProperty, value);
            }
        }

        private string mDisplayName;

        public string DisplayName
        {
            get
            {
                // An unset or empty name falls back to Color.ColorNameForDisplay.
                if(string.IsNullOrEmpty(mDisplayName))
                {
                    return Color.ColorNameForDisplay;
                }
                return mDisplayName;
            }
            set
            {
                mDisplayName = value;
            }
        }
    }

    /// <summary>
    /// Seven fixed entries, each pairing a resource name with ByColor index 1 through 7 in order.
    /// </summary>
    public class CompassColorCollection : ObservableCollection<ColorItem>
    {
        public CompassColorCollection()
        {
            LoadColor(Properties.Resources.IDS_CLR_RED, Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, 1));
            LoadColor(Properties.Resources.IDS_CLR_YELLOW, Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, 2));
            LoadColor(Properties.Resources.IDS_CLR_GREEN, Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, 3));
            LoadColor(Properties.Resources.IDS_CLR_CYAN, Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, 4));
            LoadColor(Properties.Resources.IDS_CLR_BLUE, Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, 5));
            LoadColor(Properties.Resources.IDS_CLR_MAGENTA, Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, 6));
            LoadColor(Properties.Resources.IDS_CLR_BLACK, Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, 7));
        }

        private void LoadColor(string displayName, Autodesk.AutoCAD.Colors.Color acadColor)
        {
            ColorItem colorItem = new ColorItem();
            colorItem.Color = acadColor;

            // An empty resource string leaves DisplayName unset, so the colour's own display name
            // is used.
            if (!string.IsNullOrEmpty(displayName))
            {
                colorItem.DisplayName = displayName;
            }

            this.Add(colorItem);
        }
    }

    /// <summary>
    /// Edits settings.CompassColor through AutoCAD's ColorDialog.
    /// </summary>
    public class ColorCommand : System.Windows.Input.ICommand
    {
        Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();
        #region ICommand Members

        public void RaiseCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, new EventArgs());
            }
        }

        public event EventHandler CanExecuteChanged;
                
        public bool CanExecute(object parameter)
        {
            // Always returns true; RaiseCanExecuteChanged only notifies listeners.
            return true;
        }

        public void Execute(object parameter)
        {
            var cDialog = new ColorDialog();
            cDialog.Color = settings.CompassColor;
            // The dialog doesn't offer ByBlock or ByLayer choices.
            cDialog.IncludeByBlockByLayer = false;
            // Only an OK result writes the colour. The write comes before
            // PnPRibbonUI.compassColorControl.GetCurrentItem(), so that call runs after the
            // setting holds the new colour.
            if (cDialog.ShowModal().Value)
            {
                settings.CompassColor = cDialog.Color;
                PnPRibbonUI.compassColorControl.GetCurrentItem();
            }
        }

        #endregion
    }
}
