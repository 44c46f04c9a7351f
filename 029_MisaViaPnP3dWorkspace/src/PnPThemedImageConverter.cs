/*
 * Lets image bindings follow the host color theme. A lazily created singleton reads COLORTHEME,
 * listens for its changes, and raises PropertyChanged for "Images" and "Uris", so bindings through
 * those indexers fetch again. ThemedImageUri turns a path into its "_light" variant while the
 * light theme is current. ThemedImageSource wraps that URI in an AdaptiveBitmap.
 */
using System;

using Autodesk.AutoCAD.Internal;
using System.ComponentModel;
using System.Windows.Media;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.ApplicationServices;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// Provide converters between light/dark theme for icons etc
    /// </summary>
    public class PnPObservableThemedImageSource: INotifyPropertyChanged
    {
        /// <summary>
        /// Created on the first Instance read; ThemedImageUri reads the current theme through it.
        /// </summary>
        private static PnPObservableThemedImageSource mInstance;
        private ColorThemeEnum mCurrentTheme;

        public static PnPObservableThemedImageSource Instance
        {
            get
            {
                if(mInstance == null)
                {
                    mInstance = new PnPObservableThemedImageSource();
                }
                return mInstance;
            }
        }

        private PnPObservableThemedImageSource()
        {
            // If COLORTHEME is not found, the theme keeps its default value and no change handler
            // is attached.
            SystemVariable colorVariable = Application.UIBindings.SystemVariables["COLORTHEME"];
            if (colorVariable != null)
            {
                // The value is unboxed as short before the enum cast, since unboxing needs the
                // exact stored type.
                mCurrentTheme = (ColorThemeEnum)(short)colorVariable.Value;

                colorVariable.PropertyChanged += NotifyColorThemeChanged;
            }
        }

        public ColorThemeEnum CurrentTheme
        {
            get { return mCurrentTheme; }
        }

        void NotifyColorThemeChanged(object sender, PropertyChangedEventArgs e)
        {
            SystemVariable variable = sender as SystemVariable;

            if (variable != null)
            {
                mCurrentTheme = (ColorThemeEnum)(short)variable.Value;
            }

            // These events fire even when the sender was not a SystemVariable and the theme value
            // was left unchanged.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Images"));
                PropertyChanged(this, new PropertyChangedEventArgs("Uris"));
            }
        }

        /// <summary>
        /// Static caches, so every caller shares one indexer object of each kind.
        /// </summary>
        static ThemedImageSource mThemedImageSource;
        static ThemedImageUri mThemedImageUri;
        public ThemedImageSource Images
        {
            get
            {
                if(mThemedImageSource == null)
                {
                    mThemedImageSource = new ThemedImageSource();
                }
                return mThemedImageSource;
            }
        }

        public ThemedImageUri Uris
        {
            get
            {
                if (mThemedImageUri == null)
                {
                    mThemedImageUri = new ThemedImageUri();
                }
                return mThemedImageUri;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
    
    public class ThemedImageUri
    {
        /// <summary>
        /// Nothing is cached: each read recomputes the path against the theme current at that
        /// moment.
        /// </summary>
        public Uri this[string value]
        {
            get
            {
                Uri uri;
                GetImageSource(value, out uri);
                return uri;
            }
        }

        private void GetImageSource(string str, out Uri uri)
        {
            if (ColorThemeEnum.Light == PnPObservableThemedImageSource.Instance.CurrentTheme)
            {
                if (str.Contains(".dll"))
                {
                    // Only the first ".dll" is marked, so "a.dll/b.png" becomes
                    // "a_light.dll/b.png"; ".xmx" is checked only when no ".dll" is present.
                    str = str.Insert(str.IndexOf(".dll", StringComparison.Ordinal), "_light");
                }
                else if(str.Contains(".xmx"))
                {
                    str = str.Insert(str.IndexOf(".xmx", StringComparison.Ordinal), "_light");
                }
            }

            // The resulting string must form an absolute URI, or the Uri constructor throws.
            uri = new Uri(str);
        }
    }

    public class ThemedImageSource : ThemedImageUri
    {
        public new ImageSource this[string value]
        {
            get
            {
                // Hides the base indexer with new; base[value] supplies the themed URI, and each
                // read builds a fresh AdaptiveBitmap.
                return new Autodesk.Windows.Media.AdaptiveBitmap(base[value]);
            }
        }
    }
}
