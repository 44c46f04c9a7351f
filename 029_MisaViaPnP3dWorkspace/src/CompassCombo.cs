/*
 * A ribbon item base that holds a list of angle texts and a current text, shared by the compass
 * combos that derive from it. Every lookup parses texts with the current angular format and
 * compares the angles with Utils.IsDoubleEqual, so two spellings of one angle count as the same
 * entry. The constructor connects AUPREC, the item's own PropertyChanged, the shared settings and
 * document switching to handlers. The first three handlers are empty virtual methods that
 * subclasses fill in. A subclass must assign ComboItems before it calls UpdateItems, which inserts
 * a new value in ascending order and selects it.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.ProcessPower.P3dUI;

namespace MisaVia.PnP3dWorkspace
{
    public class CompassCombo : RibbonItem
    {
        /// <summary>
        /// One UISettings instance shared by every CompassCombo subclass. The subclass handlers
        /// read it and write the user's choice back into it.
        /// </summary>
        public static UISettings settings = new UISettings();
        /// <summary>
        /// Default texts for SnapIncrementCombo and TickmarkCombo. CreateDefaultVaules copies them,
        /// so later inserts never change this array.
        /// </summary>
        public static string[] sArray1 = { "15.00", "22.50", "30.00", "45.00", "60.00", "90.00" };
        /// <summary>
        /// Default texts for ToleranceSnapIncrementCombo, copied the same way.
        /// </summary>
        public static string[] sArray2 = { "0.25", "0.50", "1.00", "1.50", "2.00", "2.50"};
        
        private ObservableCollection<string> mComboItems;

        // label value of CompassCombo
        private string mCurrent;

        // command bound on CompassCombo
        private CompassCmd mCommand;

        public CompassCombo()
        {
            // Enabled only when both CompassEnabled and CompassSnapEnabled are set. Each subclass
            // constructor runs afterwards and assigns IsEnabled again from its own setting.
            if (settings.CompassEnabled)
            {
                if (settings.CompassSnapEnabled)
                    this.IsEnabled = true;
                else
                    this.IsEnabled = false;
            }
            else
                this.IsEnabled = false;

            // The handlers are virtual, so the subclass overrides receive these events, including
            // the notifications raised while the subclass constructor is still running.
            Application.UIBindings.SystemVariables["AUPREC"].PropertyChanged += AUPREC_PropertyChanged;
            PropertyChanged += CompassCombo_PropertyChanged;
            settings.OnSettingChanged += OnSettingChanged;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent += DocumentManager_DocumentBecameCurrent;
        }
        
        // AUPREC change.
        public virtual void AUPREC_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        // property value of UISettings  change.
        public virtual void OnSettingChanged(object sender, UISettings.SettingType type)
        {
        }

        // this method mainly solve the problem if combo current text changed.
        public virtual void CompassCombo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        // notify property values to refresh text and collection.
        public void DocumentManager_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            // A switch that leaves no document has nothing to refresh.
            if (null == e.Document)
                return;
            
            // Both notifications are raised again without any value changing, so bound controls
            // read the list and the text again for the newly current document.
            NotifyPropertyChanged("ComboItems"); 
            NotifyPropertyChanged("Current");
        }

        //list value of CompassCombo
        public ObservableCollection<string> ComboItems
        {
            get
            {
                return mComboItems;
            }
            set
            {
                // This is a reference comparison. Assigning the same collection raises nothing,
                // and changes inside it are announced by callers such as UpdateItems.
                if (mComboItems == value)
                {
                    return;
                }
                mComboItems = value;

                NotifyPropertyChanged("ComboItems");
            }
        }

        //label value of CompassCombo
        public string Current
        {
            get
            {
                return mCurrent;
            }
            set
            {
                // Equal text returns without notifying, so a round trip from Current to the
                // setting and back through UpdateItems stops once the same text comes back.
                if (mCurrent == value)
                   return;
                
                mCurrent = value;

                NotifyPropertyChanged("Current");
            }
        }

        // create the default items from the array.
        internal ObservableCollection<string> CreateDefaultVaules(string[] sArray)
        {
            // Each call builds a new collection, so each combo owns its own list.
            ObservableCollection<string> collection = new ObservableCollection<string>();
            foreach (string item in  sArray)
                collection.Add(item);

            return collection;
        }
        
        // get the current CompassCombox text
        internal string GetCurrentItem(double dAngle, ObservableCollection<string> sCol)
        {
            if (Utils.IsZeroDoc())
                return null;
            
            // Entries match by angle, not by text, so a setting that equals the angle of "45.00"
            // returns the list's own spelling.
            foreach (string item in sCol)
            {
                if (Utils.IsDoubleEqual(dAngle, Converter.StringToAngle(item, AngularUnitFormat.Current)))
                   return item;
            }

            // A value that is not in the list is formatted anew, and the list is left unchanged.
            return Converter.AngleToString(dAngle, AngularUnitFormat.Current, -1);
        }

        // eveluate if item is excisted.
        internal bool CheckItemExisted(string item, ObservableCollection<string> sCol)
        {
            if (Utils.IsZeroDoc())
                return false;

            double dItem = Converter.StringToAngle(item, AngularUnitFormat.Current);
            foreach (string text in sCol)
            {
                if (Utils.IsDoubleEqual(dItem, Converter.StringToAngle(text, AngularUnitFormat.Current)))
                    return true; 
            }
            
            return false;
        }

        // if answer is yes, return the item or return null.
        internal string FindItem(string item, ObservableCollection<string> sColl)
        {
            if (Utils.IsZeroDoc())
                return null;

            double dValue = Converter.StringToAngle(item, AngularUnitFormat.Current);
            foreach(string text in sColl)
            {
                // The list's text is returned, not the argument, so Current takes the exact
                // spelling shown in the drop-down. The result is null when nothing matches or when
                // Utils.IsZeroDoc is true.
                if (Utils.IsDoubleEqual(dValue, Converter.StringToAngle(text, AngularUnitFormat.Current)))
                    return text;
            }

            return null;
        }

        // update combox items if value is not existed in list.
        internal void UpdateItems(double dValue)
        {
            // The value is formatted and then parsed back below, so the ordering compares the
            // rounded angle that the text shows, not the raw setting.
            string item = Converter.AngleToString(dValue, AngularUnitFormat.Current, -1);

            if (!CheckItemExisted(item, mComboItems))
            {
                double dString = Converter.StringToAngle(item, AngularUnitFormat.Current);

                // With the default 15.00…90.00 list and a value of 50, the first larger entry is
                // 60.00, so the new text goes in at index 4.
                foreach (string sItem in mComboItems)
                {
                    // orderly create items by ascending order.
                    if (dString < Converter.StringToAngle(sItem, AngularUnitFormat.Current))
                    {
                        int index = mComboItems.IndexOf(sItem);

                        // directly insert items into combo.
                        mComboItems.Insert(index, item);
                        NotifyPropertyChanged("ComboItems");
                        Current = item;
                        // The return must follow the Insert directly, because moving the foreach
                        // on over a changed collection would throw.
                        return;
                    }
                }

                // directly insert items into last of combo.
                int n = mComboItems.Count;
                // A value above every entry is appended. An empty list gets nothing, and the
                // FindItem call below then sets Current to null.
                if (n> 0)
                {
                    mComboItems.Insert(n, item);
                    NotifyPropertyChanged("ComboItems");
                }
            }
            
            // For a value that was already present, this picks the list's own spelling of it.
            Current = FindItem(item, ComboItems);
            return;
        }

        public CompassCmd Command
        {
            get
            {
                return mCommand;
            }
            set
            {
                if (mCommand == value)
                    return;

                mCommand = value;
            }
        }
    }
}
