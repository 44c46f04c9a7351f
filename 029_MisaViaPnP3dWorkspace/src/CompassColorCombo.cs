/*
 * Binds a ribbon item's selected compass colour to one static UISettings instance that every
 * instance of the class shares. When that setting changes, the settings handler raises a
 * CompassColor property change, and the item's own handler answers by re-resolving the current
 * colour through GetCurrentItem. Resolution looks the settings colour up in the collection and, if
 * it is absent, appends a new entry, so the list can grow. Setting CompassColor works the other
 * way and writes the chosen colour back to settings.
 */
using System;
using System.ComponentModel;
using Autodesk.Windows;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.H3d.UI;
using A = Autodesk.AutoCAD;

namespace MisaVia.PnP3dWorkspace
{
    public class CompassColorCombo : RibbonItem
    {
        private CompassColorCollection mCompassColors;
        private ColorItem mCompassColor;
        private ColorCommand mCommand;
        public CompassColorCombo()
        {
            settings.OnSettingChanged += new UISettings.SettingChangedEventHandler(settings_OnSettingChanged);
            this.PropertyChanged += new PropertyChangedEventHandler(CompassColorCombo_PropertyChanged);
            // UpdateItems has to run before any GetCurrentItem call, because the lookup iterates
            // mCompassColors.
            UpdateItems();
        }

        void CompassColorCombo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CompassColor")
                GetCurrentItem();
        }

        void settings_OnSettingChanged(object sender, UISettings.SettingType type)
        {
            if (type == UISettings.SettingType.CompassColorSetting)
               NotifyPropertyChanged("CompassColor");
        }

        public CompassColorCollection CompassColors
        {
            set
            {
                if (mCompassColors == value) return;
                mCompassColors = value;
            }
            get
            {
                return mCompassColors;
            }
        }

        public ColorItem CompassColor
        {
            get
            {
                // Each read re-resolves from settings, so the returned item follows changes made
                // outside this combo.
                GetCurrentItem();
                return mCompassColor;
            }
            set
            {
                // value must not be null, because its Color is read right after the assignment.
                if (mCompassColor == value) return;

                mCompassColor = value;
                settings.CompassColor = mCompassColor.Color;
            }
        }

        public ColorCommand Command
        {
            get { return mCommand; }
        }


        private void UpdateItems()
        {
            mCompassColors = new CompassColorCollection();
            mCommand = new ColorCommand();
        }


        public  void GetCurrentItem()
        {
            Autodesk.AutoCAD.Colors.Color acadColor = settings.CompassColor;
            ColorItem ci = FindColorItem(acadColor);
            if(ci == null)
            {
                ColorItem newItem = new ColorItem();
                newItem.Color = acadColor;
                // For example, a colour with index 5 that is not yet listed is added with the
                // display name 5.
                newItem.DisplayName = acadColor.ColorIndex.ToString();
                mCompassColors.Add(newItem);
                mCompassColor = newItem;                
            }
            else
                mCompassColor = ci;

        }

        public ColorItem FindColorItem(Autodesk.AutoCAD.Colors.Color acadColor)
        {
            foreach (Object obj in mCompassColors)
            {
                // Entries that are not ColorItem are skipped, and the first match wins; a null
                // result makes GetCurrentItem add a new entry.
                if(obj is ColorItem)
                {
                    ColorItem ci = obj as ColorItem;
                    if (ci.Color == acadColor)
                        return ci;
                }
            }
            return null;
        }

        #region Member Variables
        /// <summary>
        /// This field is static, so every combo reads and writes the same settings and subscribes
        /// to the same change event.
        /// </summary>
        static Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();

        #endregion Member Variables

    }
}
