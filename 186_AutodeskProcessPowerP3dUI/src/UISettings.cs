using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.P3dUI
{
    /// <summary>
    /// The piping settings the user picks in the UI, kept with the working drawing: the named objects dictionary
    /// entry "P3dUISettings", an Xrecord of name/value pairs (code 1 each).
    /// </summary>
    public partial class UISettings
    {
        public const string SettingsKey = "P3dUISettings";

        /// <summary>The current pipe size (a display string such as 4"); empty when none is set.</summary>
        public string CurrentSize
        {
            get { return Setting("CurrentSize"); }
            set { SetSetting("CurrentSize", value, SettingType.CurrentSize); }
        }

        /// <summary>The current spec name; empty when none is set.</summary>
        public string CurrentSpec
        {
            get { return Setting("CurrentSpec"); }
            set { SetSetting("CurrentSpec", value, SettingType.CurrentSpec); }
        }

        /// <summary>Whether sizes show in the spec's native units ("1").</summary>
        public bool DisplayNativeSize
        {
            get { return Setting("DisplayNativeSize") == "1"; }
            set { SetSetting("DisplayNativeSize", value ? "1" : "0", SettingType.COMPONENT_SIZE_DISPLAY); }
        }

        /// <summary>Settings are read from the drawing on each call, so there is no spec list kept to clear.</summary>
        public void ClearSpecsCache()
        {
        }

        /// <summary>
        /// What changed. Several names stand for one change (Spec/CurrentSpec, Compass/CompassEnabled/COMPASS_ENABLED ...),
        /// as the ribbon items test them under either name.
        /// </summary>
        public enum SettingType
        {
            CurrentSpec, CurrentSize, Ortho,
            Spec = CurrentSpec, SpecSize = CurrentSize,
            CompassEnabled, Compass = CompassEnabled, COMPASS_ENABLED = CompassEnabled,
            CompassSnapEnabled, COMPASS_ROUTING_ENABLED = CompassSnapEnabled,
            CompassTickmarkEnabled, COMPASS_TICKMARK_ROUTING_ENABLED = CompassTickmarkEnabled,
            CompassToleranceRoutingEnabled, COMPASS_TOLERANCE_ROUTING_ENABLED = CompassToleranceRoutingEnabled,
            CUT_BACK_ROUTING_ENABLED, CompassSnapIncrement, CompassTickmarkIncrement, CompassToleranceSnapIncrement,
            CompassDiameter, CompassColorSetting, Elevation, ELEVATION_LOCK, Slope, SLOPE_LOCK_FLAG, STUBIN_FLAG,
            OFF_SET_CONNECT, LOCK_POINT_OF_SUPPORT, ROUTE_BEND_RADIUS, HorizontalOffset, Justification, LineNumChanged,
            PIDLineNumChanged, UnitLabel, OrthoView, ORTHOSCALE, INSULATION_FLAG, DISCONNECT_MARKERS, PLACE_HOLDER_DISPLAY,
            COMPONENT_SIZE_DISPLAY,
        }

        public delegate void SettingChangedEventHandler(object sender, SettingType type);

        private static SettingChangedEventHandler s_settingChanged;

        /// <summary>Raised after a setting changes, for every UISettings (they share the drawing's settings).</summary>
        public event SettingChangedEventHandler OnSettingChanged
        {
            add { s_settingChanged += value; }
            remove { s_settingChanged -= value; }
        }

        private void SetSetting(string name, string value, SettingType type)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (db == null)
                return;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                var values = new System.Collections.Generic.List<TypedValue>();
                Xrecord xrec = null;
                if (nod.Contains(SettingsKey))
                {
                    xrec = (Xrecord)tr.GetObject(nod.GetAt(SettingsKey), OpenMode.ForWrite);
                    TypedValue[] old = xrec.Data.AsArray();
                    for (int i = 0; i + 1 < old.Length; i += 2)
                        if (!string.Equals(old[i].Value as string, name, StringComparison.OrdinalIgnoreCase))
                        {
                            values.Add(old[i]);
                            values.Add(old[i + 1]);
                        }
                }
                else
                {
                    xrec = new Xrecord();
                    nod.SetAt(SettingsKey, xrec);
                    tr.AddNewlyCreatedDBObject(xrec, true);
                }
                values.Add(new TypedValue(1, name));
                values.Add(new TypedValue(1, value ?? string.Empty));
                xrec.Data = new ResultBuffer(values.ToArray());
                tr.Commit();
            }
            if (s_settingChanged != null)
                s_settingChanged(this, type);
        }

        private static string Setting(string name)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (db == null)
                return string.Empty;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                if (!nod.Contains(SettingsKey))
                    return string.Empty;
                TypedValue[] values = ((Xrecord)tr.GetObject(nod.GetAt(SettingsKey), OpenMode.ForRead)).Data.AsArray();
                for (int i = 0; i + 1 < values.Length; i += 2)
                    if (string.Equals(values[i].Value as string, name, StringComparison.OrdinalIgnoreCase))
                        return values[i + 1].Value as string ?? string.Empty;
                return string.Empty;
            }
        }
    }
}
