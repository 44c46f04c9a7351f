/*
 * A user control whose button switches a mapped property between override mode, where the value
 * can be edited, and acquire mode, where it is read-only. It expects its DataContext to be an
 * OverridePropertyDisplaySetting. On each DataContext change it moves its PropertyChange
 * subscription to the new setting, and when IsOverrideChecked changes it sets IsReadOnly to the
 * opposite value and redraws the button icon and tooltip. An Alt-click flips the mode and raises
 * the bubbling Clicked routed event; a plain click opens a context menu whose mode handlers set
 * both flags directly.
 */
using System.Windows.Markup;
using System.ComponentModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.ProjectManager;
using Common = Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.PropertyDefInput;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.ContentMapperDefinition;


namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// “Override” button
    /// </summary>
    public partial class OverrideProperty : UserControl
    {
        #region Members

        /// <summary>
        /// The setting this control is subscribed to, kept so that the handler can be detached when
        /// the DataContext changes.
        /// </summary>
        OverridePropertyDisplaySetting m_subscribedSetting;

        #endregion

        public OverrideProperty()
        {
            InitializeComponent();
            DataContextChanged += new DependencyPropertyChangedEventHandler(OverrideProperty_DataContextChanged);
        }
        void OverrideProperty_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (m_subscribedSetting != null)
            {
                // A newly created delegate for the same instance method compares equal to the one
                // that was added, so -= detaches it. Without this step an old setting would keep
                // updating this control after the DataContext moves on.
                m_subscribedSetting.PropertyChange -= new System.ComponentModel.PropertyChangedEventHandler(DisplaySetting_PropertyChange);
                m_subscribedSetting = null;
            }
            OverridePropertyDisplaySetting displaySetting = DataContext as OverridePropertyDisplaySetting;
            if (displaySetting != null)
            {
                m_subscribedSetting = displaySetting;
                displaySetting.PropertyChange += new System.ComponentModel.PropertyChangedEventHandler(DisplaySetting_PropertyChange);
                // Brings the button in line with the new setting's current mode, since no change
                // event has fired yet.
                SetBtnBUI(displaySetting.IsOverrideChecked);
            }
        }

        void DisplaySetting_PropertyChange(object sender, PropertyChangedEventArgs e)
        {
            // Only a change reported with the exact name IsOverrideChecked is handled; other
            // property names are ignored.
            if (e.PropertyName == "IsOverrideChecked")
            {
                OverridePropertyDisplaySetting setting = sender as OverridePropertyDisplaySetting;
                if (setting != null)
                {
                    if (setting.IsOverrideChecked)
                    {
                        setting.IsReadOnly = false;
                        SetBtnBUI(true);
                    }
                    else
                    {
                        setting.IsReadOnly = true;
                        SetBtnBUI(false);
                    }
                }
            }
        }

        #region Routed Event

        /// <summary>
        /// Registered as a bubbling event, so a containing element can handle Clicked for any
        /// OverrideProperty inside it; the event args carry the display setting as their source.
        /// </summary>
        public static readonly RoutedEvent ClickedEvent = 
            EventManager.RegisterRoutedEvent("Clicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(OverrideProperty));

        #endregion

        #region Event Handlers

        /// <summary>
        /// Set the UI of the button. 
        /// </summary>
        /// <param name="isOverrideMode">If it is in override mode.</param>
        private void SetBtnBUI(bool isOverrideMode)
        {
            // When there is no setting or no MappingPDS, the tooltip is formatted with an empty
            // property name.
            string mappedPropName = string.Empty;
            OverridePropertyDisplaySetting setting = DataContext as OverridePropertyDisplaySetting;
            if(setting != null && setting.MappingPDS != null)
                mappedPropName = setting.MappingPDS.IdentityName;

            if (isOverrideMode)
            {
                // A fresh Image replaces the button content on every call: the local-mode icon for
                // override mode and the acquiring-mode icon otherwise.
                Image image = new Image();
                image.Source = HelperUtils.loadBitmap(HiPPiUtils.GetBitmap("RCDATA_ICO_LOCALMODE_16"));
                this.OverrideButton.Content = image;

                this.OverrideButton.ToolTip = String.Format(Properties.Resources.IDS_Override_Mode_ToolTip, mappedPropName);
            }
            else
            {
                Image image = new Image();
                image.Source = HelperUtils.loadBitmap(HiPPiUtils.GetBitmap("RCDATA_ICO_ACQUIRINGMODE_16"));
                this.OverrideButton.Content = image;
                this.OverrideButton.ToolTip = String.Format(Properties.Resources.IDS_Acquire_Mode_ToolTip, mappedPropName);
            }
        }

        /// <summary>
        /// Alt click switches to the opposite mode; a plain click brings up the context menu to choose the mode.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OverrideButton_Click(object sender, RoutedEventArgs e)
        {
            // A bitwise test, so Alt held together with Ctrl or Shift also counts as an Alt-click.
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
            {
                //The overrideButton was clicked while the keyboard alt key was also pressed.  
                //Switch to the opposite mode.
                OverridePropertyDisplaySetting displaySetting = DataContext as OverridePropertyDisplaySetting;
                if (displaySetting != null)
                {
                    displaySetting.IsOverrideChecked = !displaySetting.IsOverrideChecked;
                    // Only this Alt path raises Clicked; choosing a mode from the context menu
                    // does not.
                    this.RaiseEvent(new RoutedEventArgs(ClickedEvent, displaySetting));
                }
            }
            else
            {
                // Normal Mouse Click: bring up context menu to switch mode.
                if (OverrideContextMenu != null)
                {
                    OverrideContextMenu.PlacementTarget = OverrideButton;
                    // A context menu opens in its own popup and does not inherit DataContext from
                    // the button, so the button's DataContext is handed to it here.
                    OverrideContextMenu.DataContext = OverrideButton.DataContext;
                    OverrideContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                    OverrideContextMenu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// To acquire mode.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AcquireMode_Click(object sender, RoutedEventArgs e)
        {
            OverridePropertyDisplaySetting displaySetting = DataContext as OverridePropertyDisplaySetting;
            if (displaySetting != null)
            {
                // Both flags are set and the icon is redrawn here directly. If the setting raises
                // PropertyChange for IsOverrideChecked, the handler above repeats the same
                // updates, which leaves the same result.
                displaySetting.IsOverrideChecked = false;
                displaySetting.IsReadOnly = true;
            }
            SetBtnBUI(false);
        }

        /// <summary>
        /// to override mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OverrideMode_Click(object sender, RoutedEventArgs e)
        {
            OverridePropertyDisplaySetting displaySetting = DataContext as OverridePropertyDisplaySetting;
            if (displaySetting != null)
            {
                displaySetting.IsOverrideChecked = true;
                displaySetting.IsReadOnly = false;
            }
            SetBtnBUI(true);
        }

        /// <summary>
        /// set the text of the menuitem base on current mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OverrideProperty_Loaded(object sender, RoutedEventArgs e)
        {
            // Loads the icons for the two menu items; they match the icons that SetBtnBUI uses for
            // each mode.
            this.AcqMode_Icon.Source = HelperUtils.loadBitmap(HiPPiUtils.GetBitmap("RCDATA_ICO_ACQUIRINGMODE_16"));
            this.OverMode_Icon.Source = HelperUtils.loadBitmap(HiPPiUtils.GetBitmap("RCDATA_ICO_LOCALMODE_16"));
            OverridePropertyDisplaySetting displaySetting = DataContext as OverridePropertyDisplaySetting;
            // Without a MappingPDS the button is not redrawn on load, and the acquire-mode menu
            // text keeps its default.
            if (displaySetting != null && displaySetting.MappingPDS != null)
            {
                bool isOverrideMode = displaySetting.IsOverrideChecked;
                SetBtnBUI(isOverrideMode);
            
                this.AcqMode_Text.Text = String.Format(Properties.Resources.IDS_Acquire_Mode_Text, displaySetting.MappingPDS.IdentityName);
            }
        }
        #endregion
    }
}
