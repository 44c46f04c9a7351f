/*
 * Builds a combo box item that shows an icon and a localized label for a part category name. The
 * constructor passes the name to ExternalIntitialize, which lays out a DockPanel of image and text
 * as the item's content and stores the raw name in Tag. A name equal to Res.IDS_ALL, ignoring
 * case, gets a zero-sized image and no text margin. Other names are lowercased and matched to a
 * themed icon, and most labels come from GetDisplayStr's resource lookup. Unrecognized names fall
 * back to the Fittings icon and label.
 */
using System.Windows;
using System.Windows.Controls;
using controlLibrary = Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using propertySheetRes = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.ComponentEditorHelperRes;
using Res = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Tag and CategoryName both hold the name exactly as passed, which may differ from the
    /// displayed label.
    /// </summary>
    public class PartCategoryComboBoxItem : ComboBoxItem
    {
        /// <summary>
        /// ExternalIntitialize works from its parameter, so setting CategoryName afterwards does
        /// not affect the visuals. Changing CategoryName later does not rebuild the content either.
        /// </summary>
        public PartCategoryComboBoxItem(string categoryName)
        {
            ExternalIntitialize(categoryName);
            CategoryName = categoryName;
        }
        public string CategoryName { get; set; }

        private void ExternalIntitialize(string CategoryName)
        {
            string displayString = string.Empty;

            // Create a DockPanel to contain the image and text.
            DockPanel stackPanel = new DockPanel();
            stackPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            stackPanel.VerticalAlignment = VerticalAlignment.Center;
            // With LastChildFill, the TextBlock, added last, takes the remaining width after the
            // image.
            stackPanel.LastChildFill = true;

            // Create Image and TextBlock
            System.Windows.Controls.Image componentImage = new System.Windows.Controls.Image();
            TextBlock displayText = new TextBlock();

            // Depending upon category selection add corresponding image.
            if (string.Compare(Res.IDS_ALL, CategoryName, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                componentImage.Width = 0;
                componentImage.Height = 0;
                displayString = Res.IDS_ALL;
            }
            else
            {
                // The indexer receives two resource paths. Both are identical in every case here,
                // so the same icon is used whichever path the source selects.
                Autodesk.Windows.Themes.ThemedImageSource src = new Autodesk.Windows.Themes.ThemedImageSource();

                // categoryName must not be null, because string.Compare accepts null and sends it
                // to this branch, where ToLower would throw NullReferenceException.
                switch (CategoryName.ToLower())
                {
                    case "miscellaneous":
                        componentImage.Source = src["PnP3dCustomControlLibrary;Component/Resources/Miscellaneous_light.tif",
                                                    "PnP3dCustomControlLibrary;Component/Resources/Miscellaneous_light.tif"];
                        displayString = GetDisplayStr(CategoryName);
                        break;
                    case "fittings":
                        componentImage.Source = src["PnP3dCustomControlLibrary;Component/Resources/Fittings_light.tif",
                                                    "PnP3dCustomControlLibrary;Component/Resources/Fittings_light.tif"];
                        displayString = GetDisplayStr(CategoryName);
                        break;
                    case "olet":
                        componentImage.Source = src["PnP3dCustomControlLibrary;Component/Resources/Olets_light.tif",
                                                    "PnP3dCustomControlLibrary;Component/Resources/Olets_light.tif"];
                        displayString = GetDisplayStr(CategoryName);
                        break;
                    case "fasteners":
                        componentImage.Source = src["PnP3dCustomControlLibrary;Component/Resources/Fasteners_light.tif",
                                                    "PnP3dCustomControlLibrary;Component/Resources/Fasteners_light.tif"];
                        displayString = GetDisplayStr(CategoryName);
                        break;
                    case "flanges":
                        componentImage.Source = src["PnP3dCustomControlLibrary;Component/Resources/Flanges_light.tif",
                                                    "PnP3dCustomControlLibrary;Component/Resources/Flanges_light.tif"];
                        displayString = GetDisplayStr(CategoryName);
                        break;
                    // "pipe" and "pipes" share one icon, but the label key is built from the name
                    // as given: "Pipe" looks up CEH_COMP_PIPE and "pipes" looks up CEH_COMP_PIPES.
                    case "pipe":
                    case "pipes":
                        componentImage.Source = src["PnP3dCustomControlLibrary;Component/Resources/Pipe_light.tif",
                                                    "PnP3dCustomControlLibrary;Component/Resources/Pipe_light.tif"];
                        displayString = GetDisplayStr(CategoryName);
                        break;
                    case "valves":
                        componentImage.Source = src["PnP3dCustomControlLibrary;Component/Resources/Valves_light.tif",
                                                    "PnP3dCustomControlLibrary;Component/Resources/Valves_light.tif"];
                        displayString = GetDisplayStr(CategoryName);
                        break;
                    case "actuators":
                        componentImage.Source = src["PnP3dCustomControlLibrary;Component/Resources/Actuators_light.tif",
                                                    "PnP3dCustomControlLibrary;Component/Resources/Actuators_light.tif"];
                        displayString = GetDisplayStr(CategoryName);
                        break;
                    case "instruments":
                        componentImage.Source = src["PnP3dCustomControlLibrary;Component/Resources/Instruments_light.tif",
                                                    "PnP3dCustomControlLibrary;Component/Resources/Instruments_light.tif"];
                        // Instruments takes its label from the CEH_COMP_INSTRUMENTS property
                        // instead of a key lookup.
                        displayString = propertySheetRes.CEH_COMP_INSTRUMENTS;
                        break;
                    // An unknown name shows the Fittings icon and label, while Tag and
                    // CategoryName keep the unknown name.
                    default:
                        componentImage.Source = src["PnP3dCustomControlLibrary;Component/Resources/Fittings_light.tif",
                                                    "PnP3dCustomControlLibrary;Component/Resources/Fittings_light.tif"];
                        displayString = GetDisplayStr("fittings");
                        break;
                }
            }
            DockPanel.SetDock(componentImage, Dock.Left);
            stackPanel.Children.Add(componentImage);

            displayText.Text = displayString;

            // Give some space between the text and Image.
            if (string.Compare(Res.IDS_ALL, CategoryName, System.StringComparison.OrdinalIgnoreCase) != 0)
                displayText.Margin = new Thickness(5, 0, 0, 0);

            DockPanel.SetDock(displayText, Dock.Left);
            stackPanel.Children.Add(displayText);

            this.Content = stackPanel;
            this.Tag = CategoryName;
            this.Margin = new Thickness(0, 2, 0, 2);
        }
        /// <summary>
        /// Builds the key from the name, for example "valves" becomes "CEH_COMP_VALVES", and looks
        /// it up with Res.Culture. ResourceManager.GetString returns null for a missing key, which
        /// leaves the label empty.
        /// </summary>
        private string GetDisplayStr(string categoryName)
        {
            return propertySheetRes.ResourceManager.GetString("CEH_COMP_" + categoryName.ToUpper(), Res.Culture);
        }
    }
}
