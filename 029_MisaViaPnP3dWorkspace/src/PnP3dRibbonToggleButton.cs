/*
 * Ribbon controls that keep toggle buttons and numeric text boxes in step with routing and display
 * settings of a plant-design workspace. Most toggle buttons follow one pattern: they read a flag
 * from a UISettings object when built, write the flag back when the user changes the check state,
 * and re-read it when UISettings raises OnSettingChanged with the matching SettingType. The
 * compass buttons also take their enabled state from the compass-enabled setting, and the
 * tolerance and cut-back buttons keep their two flags from both staying set. Other controls follow
 * AutoCAD instead: one button polls the SlineOrtho environment value on every Idle event, and the
 * command button disables itself while BLOCKEDITOR is 1. The text boxes turn typed numbers into
 * elevation and slope settings, using NaN and negative infinity as markers.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.Windows;
using DotRun2DSketch;



namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// Toggle whose check mark follows CompassSnapEnabled and whose enabled state follows
    /// CompassEnabled.
    /// </summary>
    public class CompassAngleSnappingToggleButton : RibbonToggleButton
    {
        /// <summary>
        /// Static, so every instance of this class shares one UISettings object, and each
        /// constructed instance adds its own handler to that object's OnSettingChanged event.
        /// </summary>
        static UISettings settings = new UISettings();
        public CompassAngleSnappingToggleButton()
        {
            // UpdateItem runs before CheckStateChanged is subscribed, so the first sync from
            // settings cannot flow back through ToggleButtonCheckStateChanged into settings.
            this.UpdateItem();
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(this.OnSettingChanged);
            this.CheckStateChanged += new EventHandler(ToggleButtonCheckStateChanged);
        }
        private void UpdateItem()
        {

            // Both branches set IsChecked the same way and differ only in IsEnabled, so a
            // greyed-out button still shows the stored choice. Example: CompassEnabled false and
            // CompassSnapEnabled true give a disabled but checked button.
            if (settings.CompassEnabled)
            {
                this.IsEnabled = true;
                if (settings.CompassSnapEnabled)
                {
                    this.IsChecked = true;
                }
                else
                {
                    this.IsChecked = false;
                }
            }
            else
            {
                this.IsEnabled = false;
                if (settings.CompassSnapEnabled)
                {
                    this.IsChecked = true;
                }
                else
                {
                    this.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// COMPASS_ENABLED refreshes both the enabled and the checked state, while
        /// COMPASS_ROUTING_ENABLED only re-reads the snap flag and leaves IsEnabled as it was.
        /// </summary>
        private void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.COMPASS_ENABLED)
            {
                UpdateItem();
            }
            if (type == UISettings.SettingType.COMPASS_ROUTING_ENABLED)
            {
                this.IsChecked = settings.CompassSnapEnabled;
            }
        }
        /// <summary>
        /// Reverse direction of OnSettingChanged: the user's click is written into the shared
        /// settings object.
        /// </summary>
        private void ToggleButtonCheckStateChanged(Object sender, System.EventArgs e)
        {
            if (this.IsChecked)
            {
                 settings.CompassSnapEnabled = true;
            }
            else
            {
                settings.CompassSnapEnabled = false;
            }
        }
    }
    /// <summary>
    /// Same pattern as the snapping button, driven by CompassTickmarkEnabled.
    /// </summary>
    public class CompassTickmarkToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public CompassTickmarkToggleButton()
        {
            this.UpdateItem();
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(this.OnSettingChanged);
            this.CheckStateChanged += new EventHandler(ToggleButtonCheckStateChanged);
        }
        private void UpdateItem()
        {

            if (settings.CompassEnabled)
            {
                this.IsEnabled = true;
                if (settings.CompassTickmarkEnabled)
                {
                    this.IsChecked = true;
                }
                else
                {
                    this.IsChecked = false;
                }
            }
            else
            {
                this.IsEnabled = false;
                if (settings.CompassTickmarkEnabled)
                {
                    this.IsChecked = true;
                }
                else
                {
                    this.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Unlike the snapping button, both matching setting types run the full UpdateItem, so a
        /// tickmark change also re-applies the enabled state.
        /// </summary>
        private void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.COMPASS_ENABLED)
            {
                UpdateItem();
            }
            if (type == UISettings.SettingType.COMPASS_TICKMARK_ROUTING_ENABLED)
            {
                UpdateItem();
            }
        }
        private void ToggleButtonCheckStateChanged(Object sender, System.EventArgs e)
        {
            if (this.IsChecked)
            {
                settings.CompassTickmarkEnabled = true;
            }
            else
            {
                settings.CompassTickmarkEnabled = false;

            }
        }
    }
    /// <summary>
    /// Toggle for compass tolerance routing. It shows checked only while the tolerance flag is on
    /// and CutbackFlag is off.
    /// </summary>
    public class CompassToleranceToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public CompassToleranceToggleButton()
        {
            this.UpdateItem();
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(this.OnSettingChanged);
            this.CheckStateChanged += new EventHandler(ToggleButtonCheckStateChanged);
        }
        private void UpdateItem()
        {

            if (settings.CompassEnabled)
            {
                this.IsEnabled = true;
                // Example: tolerance true and cutback true leave this button unchecked, and the
                // cut-back button is unchecked too, because each requires the other flag to be
                // off.
                if (settings.CompassToleranceRoutingEnabled && !settings.CutbackFlag)
                {
                    this.IsChecked = true;
                }
                else
                {
                    this.IsChecked = false;
                }
            }
            else
            {
                this.IsEnabled = false;
                if (settings.CompassToleranceRoutingEnabled && !settings.CutbackFlag)
                {
                    this.IsChecked = true;
                }
                else
                {
                    this.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The handler enforces the rule from the settings side. A cut-back change that arrives
        /// with CutbackFlag on clears tolerance before refreshing, and a tolerance change that
        /// arrives with tolerance on clears cut-back. The cut-back button applies the same two
        /// rules, so the change reported last clears the other flag.
        /// </summary>
        private void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.COMPASS_ENABLED)
            {
                UpdateItem();
            }
            if (type == UISettings.SettingType.CUT_BACK_ROUTING_ENABLED)
            {
                if (settings.CutbackFlag)
                {
                    settings.CompassToleranceRoutingEnabled = false;
                }
                UpdateItem();
            }
            if (type == UISettings.SettingType.COMPASS_TOLERANCE_ROUTING_ENABLED)
            {
                if (settings.CompassToleranceRoutingEnabled)
                {
                   settings.CutbackFlag = false;
                }
                UpdateItem();
            }
        }
        private void ToggleButtonCheckStateChanged(Object sender, System.EventArgs e)
        {
            if (this.IsChecked)
            {

                // Tolerance is set before cut-back is cleared, so once this handler returns the
                // two flags are not both set.
                settings.CompassToleranceRoutingEnabled = true;
                settings.CutbackFlag = false;
            }
            else
            {
                // Unchecking clears only the tolerance flag and leaves CutbackFlag as it was.
                settings.CompassToleranceRoutingEnabled = false;
            }
        }
    }
    /// <summary>
    /// Toggle for cut-back routing. Unlike the other compass buttons it never changes IsEnabled and
    /// ignores COMPASS_ENABLED, so it stays usable while the compass is off.
    /// </summary>
    public class CompassCutBackToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public CompassCutBackToggleButton()
        {
            this.UpdateItem();
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(this.OnSettingChanged);
            this.CheckStateChanged += new EventHandler(ToggleButtonCheckStateChanged);
        }
        private void UpdateItem()
        {
            // Mirror of the tolerance button's condition: checked only when cut-back is on and
            // tolerance is off.
            if (settings.CutbackFlag && !settings.CompassToleranceRoutingEnabled)
            {
                this.IsChecked = true;
            }
            else
            {
                this.IsChecked = false;
            }
        }

        private void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.CUT_BACK_ROUTING_ENABLED)
            {
                if (settings.CutbackFlag)
                {
                    settings.CompassToleranceRoutingEnabled = false;
                }
                UpdateItem();
            }
            if (type == UISettings.SettingType.COMPASS_TOLERANCE_ROUTING_ENABLED)
            {
                if (settings.CompassToleranceRoutingEnabled)
                {
                    settings.CutbackFlag = false;
                }
                UpdateItem();
            }
        }
        private void ToggleButtonCheckStateChanged(Object sender, System.EventArgs e)
        {
            if (this.IsChecked)
            {
                // Sets cut-back and then clears tolerance, the reverse of the tolerance button's
                // click handler.
                settings.CutbackFlag = true;
                settings.CompassToleranceRoutingEnabled = false;
            }
            else
            {
                settings.CutbackFlag = false;
            }
        }
    }
    /// <summary>
    /// Toggle bound directly to LockElevationFlag, copying the value both ways without branches.
    /// </summary>
    public class ElevationToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public ElevationToggleButton()
        {
            this.UpdateItem();
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(this.OnSettingChanged);
            this.CheckStateChanged += new EventHandler(ToggleButtonCheckStateChanged);
        }
        private void UpdateItem()
        {
            this.IsChecked = settings.LockElevationFlag;
        }
        private void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.ELEVATION_LOCK)
            {
                this.IsChecked = settings.LockElevationFlag;
            }
        }
        private void ToggleButtonCheckStateChanged(Object sender, System.EventArgs e)
        {
            // IsChecked is written as is, so unchecking unlocks the elevation.
            settings.LockElevationFlag = this.IsChecked;
        }
    }
    /// <summary>
    /// Toggle for SlopeFlag that also swaps its icons to match its on/off state and the AutoCAD
    /// colour theme.
    /// </summary>
    public class SlopeToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public SlopeToggleButton()
        {
            UpdateItem();
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(this.OnSettingChanged);
            this.CheckStateChanged += new EventHandler(ToggleButtonCheckStateChanged);

            // This AutoCAD event fires for every system variable change, and the handler filters
            // it down to ColorTheme.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += acadApp_SystemVariableChanged;
        }

        void acadApp_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            // The variable name is compared ordinally and without regard to case, and only
            // ColorTheme reloads the images.
            if (string.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) == 0)
            {
                UpdateImage();
            }
        }

        private void UpdateItem()
        {
            if (settings.SlopeFlag)
            {
                this.IsChecked = true;
            }
            else
            {
                this.IsChecked = false;
            }
            // UpdateItem also loads the icons, so a newly built button gets images that match its
            // initial state.
            UpdateImage();
        }
        /// <summary>
        /// Only IsChecked is set here. The icon follows only if changing IsChecked raises
        /// CheckStateChanged, whose handler calls UpdateImage.
        /// </summary>
        private void OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.SLOPE_LOCK_FLAG)
            {
                this.IsChecked = settings.SlopeFlag;
            }
        }
        private void ToggleButtonCheckStateChanged(Object sender, System.EventArgs e)
        {
            if (this.IsChecked)
            {
                settings.SlopeFlag = true;
            }
            else
            {
                settings.SlopeFlag = false;
            }

            // The icon is refreshed after every user toggle so it shows the new on or off state.
            UpdateImage();
        }

        /// <summary>
        /// Element 0 of the name pair becomes the small Image and element 1 the LargeImage, each
        /// loaded through Utils.CreateAdaptiveBitmap.
        /// </summary>
        private void UpdateImage()
        {
            string[] imageFileNames = GetImages(this.IsChecked);

            // GetImages here always returns two names. The guard leaves the current icons
            // untouched if the result is ever null or a different length.
            if (imageFileNames == null || imageFileNames.Length != 2)
            {
                return;
            }

            this.Image = Utils.CreateAdaptiveBitmap(imageFileNames[0]);
            this.LargeImage = Utils.CreateAdaptiveBitmap(imageFileNames[1]);
        }

        /// <summary>
        /// Picks one of four name pairs from theme times state. Example: dark theme with bIsOn
        /// false gives dark_slope_settings_off_16x16.tif and dark_slope_settings_off_32x32.tif.
        /// </summary>
        private string[] GetImages(bool bIsOn)
        {
            string[] imageFileNames = new string[2];

            if (Utils.IsDarkTheme())
            {
                if (bIsOn) {
                    imageFileNames[0] = "dark_slope_settings_on_16x16.tif";
                    imageFileNames[1] = "dark_slope_settings_on_32x32.tif";
                } else {
                    imageFileNames[0] = "dark_slope_settings_off_16x16.tif";
                    imageFileNames[1] = "dark_slope_settings_off_32x32.tif";
                }
            }
            else 
            {
                if (bIsOn)  {
                    imageFileNames[0] = "slope_settings_on_16x16.tif";
                    imageFileNames[1] = "slope_settings_on_32x32.tif";
                } else {
                    imageFileNames[0] = "slope_settings_off_16x16.tif";
                    imageFileNames[1] = "slope_settings_off_32x32.tif";
                }
            }

            return imageFileNames;
        }
    }

    /// <summary>
    /// Toggle for OffsetConnectFlag. Its UISettings object is an instance field, so each button
    /// owns its own object rather than sharing a static one.
    /// </summary>
    public class OffSetConnectToggleButton : RibbonToggleButton
    {
        UISettings settings = new UISettings();
        public OffSetConnectToggleButton()
        {
            // The check state is updated only when an OFF_SET_CONNECT notification arrives.
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
            this.CheckStateChanged += new EventHandler(OffSetConnectToggleButton_CheckStateChanged);
        }
        void OffSetConnectToggleButton_CheckStateChanged(object sender, System.EventArgs e)
        {
            settings.OffsetConnectFlag = this.IsChecked;
        }
        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.OFF_SET_CONNECT)
            {
                this.IsChecked = settings.OffsetConnectFlag;
            }
        }
        void UpdateItems()
        {
            this.IsChecked = settings.OffsetConnectFlag;
        }
    }

    /// <summary>
    /// Toggle for DisplayInsulation, also using a per-instance UISettings object. UpdateItems runs
    /// before the handlers are attached.
    /// </summary>
    public class InsulationDisplayToggleButton : RibbonToggleButton
    {
        UISettings settings = new UISettings();
        public InsulationDisplayToggleButton()
        {
            UpdateItems();
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
            this.CheckStateChanged += new EventHandler(InsulationDisplayToggleButton_CheckStateChanged);
        }
        //settings set from UI
        void InsulationDisplayToggleButton_CheckStateChanged(object sender, System.EventArgs e)
        {
            settings.DisplayInsulation = this.IsChecked;
        }
        //UI updates its values from settings
        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.INSULATION_FLAG)
            {
                this.IsChecked = settings.DisplayInsulation;
            }
        }
        void UpdateItems()
        {
            this.IsChecked = settings.DisplayInsulation;
        }
    }

    /// <summary>
    /// Toggle for DisplayMarkers on a shared static UISettings object, with the same
    /// read-first-then-subscribe order.
    /// </summary>
    public class DisconnectMarkerToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public DisconnectMarkerToggleButton()
        {
            UpdateItems();
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
            this.CheckStateChanged += new EventHandler(DisconnectMarkerToggleButton_CheckStateChanged);
        }
        //settings set from UI
        void DisconnectMarkerToggleButton_CheckStateChanged(object sender, System.EventArgs e)
        {
            settings.DisplayMarkers = this.IsChecked;
        }
        //UI updates its values from settings
        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.DISCONNECT_MARKERS)
            {
                this.IsChecked = settings.DisplayMarkers;
            }
        }
        void UpdateItems()
        {
            this.IsChecked = settings.DisplayMarkers;
        }
    }

    /// <summary>
    /// Toggle whose state lives in the AutoCAD environment value SlineOrtho rather than in
    /// UISettings.
    /// </summary>
    public class SlineOrthoToggleButton : RibbonToggleButton
    {
        public SlineOrthoToggleButton()
        {
            CheckStateChanged += new EventHandler(SlineOrthoToggleButton_CheckStateChanged);

            // Idle fires whenever AutoCAD is idle, so UpdateItem re-reads the environment value
            // repeatedly and picks up a value changed outside this button.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += acadApp_Idle;
            UpdateItem();
        }

        void acadApp_Idle(object sender, EventArgs e)
        {
             UpdateItem();
        }

        /// <summary>
        /// The state is stored as the text "1" or "0".
        /// </summary>
        private void SlineOrthoToggleButton_CheckStateChanged(object sender, System.EventArgs e)
        {
            if (this.IsChecked)
            {
                Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedSetEnv("SlineOrtho", "1");
            }
            else
            {
                Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedSetEnv("SlineOrtho", "0");
            }

        }

        private void UpdateItem()
        {
            System.Text.StringBuilder strBld = new System.Text.StringBuilder();
            Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedGetEnv("SlineOrtho", strBld);
            // An empty value counts as never set. It is written as "1" and the button shows
            // checked, so the default is on.
            if (String.IsNullOrEmpty(strBld.ToString()))
            {
                Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedSetEnv("SlineOrtho", "1");
                this.IsChecked = true;
            }
            else
            {
                try
                {
                    // Any positive number checks the button and "0" or a negative number clears
                    // it. Text that does not parse, or a number outside the Int16 range, throws
                    // inside Convert.ToInt16; the empty catch swallows it and IsChecked keeps its
                    // previous value.
                    this.IsChecked = (Convert.ToInt16(strBld.ToString()) > 0);
                }
                catch { }
            }
        }   
    }


    /// <summary>
    /// Command button that is disabled while the block editor is active and enabled again when it
    /// closes.
    /// </summary>
    public class PnPCommandButtons : Autodesk.AutoCAD.Ribbon.RibbonCommandButton
    {
        public PnPCommandButtons() 
              : base()
        {
            IsEnabled = (IsBlockEditing() == false);
            // PropertyChanged on the BLOCKEDITOR binding re-evaluates the enabled state each time
            // the variable changes.
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["BLOCKEDITOR"].PropertyChanged += PnPCommandButtons_PropertyChanged;
        }


        void PnPCommandButtons_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IsEnabled = (IsBlockEditing() == false);
        }
        bool IsBlockEditing()
        {
            // Unboxing with the short cast requires the boxed value to be a short; any other boxed
            // type throws InvalidCastException.
            return ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("BLOCKEDITOR") == 1);
        }
    }
    
    /// <summary>
    /// Toggle for DisplayNativeSize on a shared static UISettings object, synced on
    /// COMPONENT_SIZE_DISPLAY.
    /// </summary>
    public class SizeDisplayToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public SizeDisplayToggleButton()
        {
            UpdateItem();
            
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
            this.CheckStateChanged += new EventHandler(PnPSizeDisplayToggleButton_CheckStateChanged);
        }

        //settings set from UI
        void PnPSizeDisplayToggleButton_CheckStateChanged(object sender, System.EventArgs e)
        {
            settings.DisplayNativeSize = this.IsChecked;
        }
        //UI updates its values from settings
        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.COMPONENT_SIZE_DISPLAY)
            {
                this.IsChecked = settings.DisplayNativeSize;
            }
        }
        void UpdateItem()
        {
            this.IsChecked = settings.DisplayNativeSize;
        }
    }
    /// <summary>
    /// Toggle for DisplayPlaceholder. Unlike the buttons above, IsChecked is assigned after the
    /// handlers are attached, so any check-state event raised by that assignment writes the same
    /// value back to settings.
    /// </summary>
    public class PlaceholderDisplayToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public PlaceholderDisplayToggleButton()
        {
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
            this.CheckStateChanged += new EventHandler(PlaceHolderDisplayToggleButton_CheckStateChanged);
            this.IsChecked = settings.DisplayPlaceholder;
        }
        //settings set from UI
        void PlaceHolderDisplayToggleButton_CheckStateChanged(object sender, System.EventArgs e)
        {
            settings.DisplayPlaceholder = this.IsChecked;
        }
        //UI updates its values from settings
        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.PLACE_HOLDER_DISPLAY)
            {
                this.IsChecked = settings.DisplayPlaceholder;
            }
        }
    }

    /// <summary>
    /// Toggle for StubinFlag, with the same subscribe-then-assign order as the placeholder button.
    /// </summary>
    public class PnPPipeStubinToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public PnPPipeStubinToggleButton()
        {
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
            this.CheckStateChanged += new EventHandler(PnPPipeStubinToggleButton_CheckStateChanged);
            this.IsChecked = settings.StubinFlag;
        }
        //settings set from UI
        void PnPPipeStubinToggleButton_CheckStateChanged(object sender, System.EventArgs e)
        {
            settings.StubinFlag = this.IsChecked;
        }
        //UI updates its values from settings
        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.STUBIN_FLAG)
            {
                this.IsChecked = settings.StubinFlag;
            }
        }

    }
    /// <summary>
    /// Toggle for PipeBendFlag. It re-reads the flag on ROUTE_BEND_RADIUS notifications.
    /// </summary>
    public class PnPPipeBendToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public PnPPipeBendToggleButton()
        {
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
            this.CheckStateChanged += new EventHandler(PnPPipeBendToggleButton_CheckStateChanged);
            this.IsChecked = settings.PipeBendFlag;

        }
        //settings set from UI
        void PnPPipeBendToggleButton_CheckStateChanged(object sender, System.EventArgs e)
        {
            settings.PipeBendFlag = this.IsChecked;
        }
        //UI updates its values from settings
        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.ROUTE_BEND_RADIUS)
            {
                this.IsChecked = settings.PipeBendFlag;
            }
        }

    }
    /// <summary>
    /// Toggle for LockPointOfSupport, synced on LOCK_POINT_OF_SUPPORT.
    /// </summary>
    public class PnPLockPointOfSupportToggleButton : RibbonToggleButton
    {
        static UISettings settings = new UISettings();
        public PnPLockPointOfSupportToggleButton()
        {
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
            this.CheckStateChanged += new EventHandler(PnPLockPointOfSupportToggleButton_CheckStateChanged);
            this.IsChecked = settings.LockPointOfSupport;
        }
        //settings set from UI
        void PnPLockPointOfSupportToggleButton_CheckStateChanged(object sender, System.EventArgs e)
        {
            settings.LockPointOfSupport = this.IsChecked;
        }
        //UI updates its values from settings
        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.LOCK_POINT_OF_SUPPORT)
            {
                this.IsChecked = settings.LockPointOfSupport;
            }
        }
    }

    /// <summary>
    /// Base for the numeric ribbon text boxes: it holds a double and an unsigned value, raises
    /// change notifications for each, and keeps a shared distance format.
    /// </summary>
    public class TextBoxItem : RibbonItem
    {
        private double mCustomText;
        private UInt32 mUCustomText;
        public TextBoxItem()
        {
            // Each instance subscribes, so opening a project runs the handler once per text box,
            // and all of them write the same static ProjectUnit.
            PlantApplication.CurrentProjectOpenedEvent += new PlantApplication.CurrentProjectOpenedEventHandler(PlantApplication_CurrentProjectOpenedEvent);
            // A change to LUPREC re-announces CustomText without changing it, so anything bound to
            // the property reads it again under the new precision.
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["LUPREC"].PropertyChanged += TextBoxItem_PropertyChanged;
        }

        void TextBoxItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("CustomText");
        }

        /// <summary>
        /// Maps the project's unit type to a format: METRIC gives Decimal, IMPERIAL gives
        /// Architectural, and any other value gives Current.
        /// </summary>
        void PlantApplication_CurrentProjectOpenedEvent()
        {
            UISettings.ProjectUnit units = Utils.GetProjectUnitType();
            if (units == UISettings.ProjectUnit.METRIC)
            {
                ProjectUnit = DistanceUnitFormat.Decimal;
            }
            else if (units == UISettings.ProjectUnit.IMPERIAL)
            {
                ProjectUnit = DistanceUnitFormat.Architectural;
            }
            else
            {
                ProjectUnit = DistanceUnitFormat.Current;
            }
        }
        public double CustomText
        {
            get { return mCustomText; }
            set
            {
                // Values that Utils.IsDoubleEqual reports as equal are dropped without a
                // notification. This also stops a settings-to-text-to-settings round trip once
                // both sides hold the same number.
                if (Utils.IsDoubleEqual(mCustomText, value))
                    return;
                mCustomText = value;
                NotifyPropertyChanged("CustomText");
            }
        }
        public uint UCustomText
        {
            get { return mUCustomText; }
            set
            {
                // The unsigned value uses exact equality, so only a real change notifies.
                if (mUCustomText == value)
                    return;
                mUCustomText = value;
                NotifyPropertyChanged("UCustomText");
            }
        }
        /// <summary>
        /// Static, so one format is shared by every TextBoxItem and subclass. It stays Current
        /// until a project opens.
        /// </summary>
        public static DistanceUnitFormat ProjectUnit = DistanceUnitFormat.Current;
    }
    /// <summary>
    /// Text box that writes typed numbers into settings.Elevation and reloads from it on
    /// ELEVATION_LOCK notifications.
    /// </summary>
    public class ElevationTextBox : TextBoxItem
    {
        private UISettings settings = new UISettings();
        public ElevationTextBox()
        {
            // NaN is set before PropertyChanged is subscribed, and the handler ignores NaN anyway,
            // so this starting value never reaches settings.
            InitializeComponent();
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(this.settings_OnSettingChanged);
            PropertyChanged += ElevationTextBox_PropertyChanged;
        }

        /// <summary>
        /// Copies the stored elevation into the box, skipped when the two are already equal so no
        /// extra notification starts.
        /// </summary>
        private void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.ELEVATION_LOCK)
            {
                if (Utils.IsDoubleEqual(this.CustomText, settings.Elevation))
                    return;
                this.CustomText = settings.Elevation;
            } 

        }
        /// <summary>
        /// Three cases follow: negative infinity asks for a reload, NaN is ignored, and any other
        /// number is stored as the elevation.
        /// </summary>
        void ElevationTextBox_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CustomText")
                return;

            // Equals is used instead of ==; for double, Equals treats NaN as equal to NaN, which
            // is what lets the NaN test below match, whereas == with NaN is always false.
            if (this.CustomText.Equals(double.NegativeInfinity))
            {
                // Negative infinity stores nothing. It raises ELEVATION_LOCK instead, and when
                // that notification reaches settings_OnSettingChanged the stored elevation
                // replaces the marker value.
                settings.RaiseSettingChanged(UISettings.SettingType.ELEVATION_LOCK);
            }
            else if (this.CustomText.Equals(double.NaN))
            {
                return;
            }
            else
            {
                // Storing the value here can raise a setting change back into
                // settings_OnSettingChanged, which stops because the values already match.
                settings.Elevation = this.CustomText;
            }
        }
        private void InitializeComponent()
        {
            this.CustomText = double.NaN;
        }
    }
    /// <summary>
    /// Text box for the rise part of the slope, handled like the elevation box but against
    /// settings.SlopeRise and the SLOPE_LOCK_FLAG notification.
    /// </summary>
    public class SlopeRiseTextBox : TextBoxItem
    {
        private UISettings settings = new UISettings();
        public SlopeRiseTextBox()
        {
            InitializeComponent();
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.SlopeRiseTextBox_PropertyChanged);
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(this.OnRiseSettingChanged);
        }
        private void SlopeRiseTextBox_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CustomText")
                return;
            if (this.CustomText.Equals(double.NegativeInfinity))
            {
                // SLOPE_LOCK_FLAG serves as the reload signal, so every handler receiving it
                // re-reads its value: both slope text boxes and the slope toggle.
                settings.RaiseSettingChanged(UISettings.SettingType.SLOPE_LOCK_FLAG);
            }
            else if (this.CustomText.Equals(double.NaN))
            {
                return;
            }
            else
            {
                settings.SlopeRise = this.CustomText;
            }
        }

        /// <summary>
        /// The assignment runs without its own equality check; the CustomText setter drops values
        /// equal to the current one.
        /// </summary>
        private void OnRiseSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.SLOPE_LOCK_FLAG)
            {
                this.CustomText = settings.SlopeRise;
            }
        }

        private void InitializeComponent()
        {
            this.CustomText = double.NaN;
        }
    }
    /// <summary>
    /// Text box for the run part of the slope. It mirrors the rise box against settings.SlopeRun,
    /// with the same negative-infinity reload and NaN skip.
    /// </summary>
    public class SlopeRunTextBox : TextBoxItem
    {
        private UISettings settings = new UISettings();
        public SlopeRunTextBox()
        {
            InitializeComponent();
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.SlopeRunTextBox_PropertyChanged);
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(this.OnRunSettingChanged);
        }
        private void SlopeRunTextBox_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CustomText")
                return;
            if (this.CustomText.Equals(double.NegativeInfinity))
            {
                settings.RaiseSettingChanged(UISettings.SettingType.SLOPE_LOCK_FLAG);
            }
            else if (this.CustomText.Equals(double.NaN))
            {
                return;
            }
            else
            {
                settings.SlopeRun = this.CustomText;
            }
        }
        /// <summary>
        /// Any SLOPE_LOCK_FLAG notification, including one raised by the rise box, reloads the run
        /// value here.
        /// </summary>
        private void OnRunSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.SLOPE_LOCK_FLAG)
            {
                this.CustomText = settings.SlopeRun;
            }
        }
        private void InitializeComponent()
        {
            this.CustomText = double.NaN;
        }
    }
}
