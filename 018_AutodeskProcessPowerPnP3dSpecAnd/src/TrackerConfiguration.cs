/*
 * Defines the application settings that a Jot tracker saves: AppSettings names its display and
 * general settings objects as the tracked properties and persists itself when the WPF application
 * exits.
 */
using Jot.Configuration;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class AppSettings : ITrackingAware
    {
        public TrackerDisplaySettings DisplaySettings { get; set; }
        public TrackerGeneralSettings GeneralSettings { get; set; }

        public AppSettings()
        {
            DisplaySettings = new TrackerDisplaySettings();
            GeneralSettings = new TrackerGeneralSettings();
        }

        public void ConfigureTracking(TrackingConfiguration configuration)
        {
            configuration.AsGeneric<AppSettings>()
                    .Properties(s => new { s.DisplaySettings, s.GeneralSettings });

            // Each call adds another Exit handler, and Application.Current must exist when
            // tracking is configured.
            Application.Current.Exit += (s, e) =>
            {
                configuration.Tracker.Persist(this);
            };
        }
    }

    public class TrackerDisplaySettings : INotifyPropertyChanged
    {
        private FontFamily _font;
        /// <summary>
        /// Font size starts at 15 until a tracked value is applied.
        /// </summary>
        private decimal _fontSize = 15;

        public FontFamily Font
        {
            get { return _font; }
            set { _font = value; OnPropertyChanged("Font"); }
        }

        public decimal FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; OnPropertyChanged("FontSize"); }
        }

        /// <summary>
        /// Keeps the event's backing field out of binary serialization, so subscribers are not
        /// serialized with the settings.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name when none is passed; the setters here pass
        /// their names explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class TrackerGeneralSettings
    {
        public int Property1 { get; set; }
        public String Property2 { get; set; }
        public IPAddress Property3 { get; set; }
        public Boolean Property4 { get; set; }
    }
}
