/*
 * Lazily loads two WPF resource dictionaries from XAML compiled into the PnP3dWorkspace assembly
 * and caches each in a static field. The first read of a property pays for the load, and later
 * reads return the same dictionary.
 */
using System;
using System.Windows;

namespace MisaVia.PnP3dWorkspace
{
    public class Module
    {
        private static ResourceDictionary mResourceDictionary;
        private static ResourceDictionary mAppFrameDictionary;

        internal static ResourceDictionary Resources
        {
            get
            {
                if (mResourceDictionary == null)
                {
                    mResourceDictionary = (ResourceDictionary)Application.LoadComponent(
                        new System.Uri("/PnP3dWorkspace;component/Themes/generic.xaml", System.UriKind.Relative)
                    );
                }

                return mResourceDictionary;
            }
        }

        /// <summary>
        /// Holds the app-frame resources; PnPRibbonUI reads its "pnpStayConnectedButtonItems" entry
        /// from here.
        /// </summary>
        internal static ResourceDictionary AppFrameResources
        {
            get
            {
                if (mAppFrameDictionary == null)
                {
                    mAppFrameDictionary = (ResourceDictionary)Application.LoadComponent(
                        new System.Uri("/PnP3dWorkspace;component/PnPAppFrame.xaml", System.UriKind.Relative)
                    );
                }

                return mAppFrameDictionary;
            }
        }
    }
}
