/*
 * Runs a page setup dialog with four margin text boxes and two check boxes whose properties read
 * and write the controls directly. Margin getters go through ConvertToDouble, so unparsable or
 * negative text reads as 0. As the user types, each TextChanged handler calls
 * HandleMarginTextChanged, which accepts values from 0 to 3 and mirrors them onto the
 * PrintRectangle preview at ten times the value. Text it rejects is selected. Apply sets
 * DialogResult to true and Cancel sets it to false, and the caller reads the properties after the
 * dialog returns.
 */
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System;
using System.Windows;
using controlLibrary = Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using propertySheetRes = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.ComponentEditorHelperRes;
using Resource = Autodesk.ProcessPower.PnPAcExeBrandRes.Resourses;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for PageSetup.xaml
    /// </summary>
    public partial class PageSetup : Window
    {
        /// <summary>
        /// Selects which side of the preview rectangle's margin HandleMarginTextChanged updates.
        /// </summary>
        enum MarginSide { eLeft, eRight, eTop, eBottom };

        /// <summary>
        /// The getter does not apply the 0 to 3 range: text "5" reads as 5, "abc" as 0 and "-1" as
        /// 0.
        /// </summary>
        public double LeftMargin
        {
            get
            {
                return ConvertToDouble(LeftMarginText.Text);
            }
            set
            {
                LeftMarginText.Text = value.ToString();
            }
        }
        public double TopMargin
        {
            get
            {
                return ConvertToDouble(TopMarginText.Text);
            }
            set
            {
                TopMarginText.Text = value.ToString();
            }
        }
        public double RightMargin
        {
            get
            {
                return ConvertToDouble(RightMarginText.Text);
            }
            set
            {
                RightMarginText.Text = value.ToString();
            }
        }
        public double BottomMargin
        {
            get
            {
                return ConvertToDouble(BottomMarginText.Text);
            }
            set
            {
                BottomMarginText.Text = value.ToString();
            }
        }
        /// <summary>
        /// IsChecked is a bool? and the cast throws InvalidOperationException if it is null, so the
        /// check box must stay two-state.
        /// </summary>
        public bool ShowColumnHeaders
        {
            get
            {
                return (bool)ShowColumnHeadersCheck.IsChecked;
            }
            set
            {
                ShowColumnHeadersCheck.IsChecked = value;
            }
        }
        public bool ShowFileDetails
        {
            get
            {
                return (bool)ShowFileDetailsCheck.IsChecked;
            }
            set
            {
                ShowFileDetailsCheck.IsChecked = value;
            }
        }
        public PageSetup()
        {
            InitializeComponent();
            Icon = HelperUtils.loadIcon(Resource.SEAppIco);
        }
        /// <summary>
        /// On rejected input the whole text is selected so the next keystroke replaces it. The
        /// invalid text itself is not reverted.
        /// </summary>
        private void TopMarginText_TextChanged(object sender, RoutedEventArgs e)
        {
            if (!HandleMarginTextChanged(TopMarginText.Text, MarginSide.eTop))
                (sender as System.Windows.Controls.TextBox).SelectAll();
        }
        private void BottomMarginText_TextChanged(object sender, RoutedEventArgs e)
        {
            if (!HandleMarginTextChanged(BottomMarginText.Text, MarginSide.eBottom))
                (sender as System.Windows.Controls.TextBox).SelectAll();
        }
        private void LeftMarginText_TextChanged(object sender, RoutedEventArgs e)
        {
            if (!HandleMarginTextChanged(LeftMarginText.Text, MarginSide.eLeft))
                (sender as System.Windows.Controls.TextBox).SelectAll();
        }
        private void RightMarginText_TextChanged(object sender, RoutedEventArgs e)
        {
            if (!HandleMarginTextChanged(RightMarginText.Text, MarginSide.eRight))
                (sender as System.Windows.Controls.TextBox).SelectAll();
        }
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return true, and the caller then reads the
            // margin and check box properties.
            DialogResult = true;
            Close();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Returns false for unparsable text or values outside 0 to 3 inclusive, and true
        /// otherwise. A lone "." counts as 0 so the user can begin typing a value such as ".5".
        /// Empty text makes double.Parse throw, so it returns false.
        /// </summary>
        private bool HandleMarginTextChanged(string Text, MarginSide MS)
        {
            double dValue = -1;
            if (Text == ".")
            {
                dValue = 0;
            }
            else
            {
                try
                {
                    dValue = double.Parse(Text);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            if (dValue < 0 || dValue > 3)
            {
                return false;
            }

            // While PrintRectangle is null the preview is skipped, but valid text still returns
            // true.
            if (PrintRectangle != null)
            {
                // Thickness is a struct, so this is a copy. The assignment back to
                // PrintRectangle.Margin is what applies the change. Example: "1.5" for the left
                // side sets TH.Left to 15.
                Thickness TH = PrintRectangle.Margin;
                switch (MS)
                {
                    case MarginSide.eLeft:
                        TH.Left = dValue * 10;
                        break;
                    case MarginSide.eTop:
                        TH.Top = dValue * 10;
                        break;
                    case MarginSide.eRight:
                        TH.Right = dValue * 10;
                        break;
                    case MarginSide.eBottom:
                        TH.Bottom = dValue * 10;
                        break;
                    default:
                        break;
                }
                PrintRectangle.Margin = TH;
            }
            return true;
        }
        /// <summary>
        /// A parse failure gives 0, and the finally block also clamps any negative result to 0, so
        /// the returned value is never negative.
        /// </summary>
        private double ConvertToDouble(string Text)
        {
            double dValue = -1.0;
            try
            {
                dValue = double.Parse(Text);
            }
            catch (Exception)
            {
                dValue = 0;
            }
            finally
            {
                if (dValue < 0)
                    dValue = 0;
            }
            return dValue;
        }
    }
}
