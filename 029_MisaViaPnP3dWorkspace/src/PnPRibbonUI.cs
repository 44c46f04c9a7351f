/*
 * Static holder that the ribbon and info-center UI bind to. It exposes localized strings for the
 * stay-connected menu entries and the menu item collection loaded from the app-frame XAML. It also
 * holds one shared instance each of the ortho and iso ribbon controls, data objects and command
 * groups. The static fields are created when the type is first used and stay shared for the
 * session, so a command reading orthoCubeControls sees the values the ribbon edited.
 */
using MisaVia.PnP3dWorkspace;

namespace MisaVia.PnP3dWorkspace
{
    public class PnPRibbonUI  
    
    {
        public static string  PlantOnFacebook
        {
            get { return Properties.Resources.IDS_INFOCENTER_PLANT_ON_FACEBOOK; }
        }

        public static string PlantExchange
        {
            get { return Properties.Resources.IDS_INFOCENTER_PLANT_EXCHANGE; }
        }

        public static string PlantContentPacks
        {
            get { return Properties.Resources.IDS_INFOCENTER_PLANT_CONTENT_PACKS; }
        }

        public static string ConnectWithPlant
        {
            // The resource string is a format pattern whose placeholder receives the host product
            // name from HostApplicationServices.
            get { return string.Format(
                Properties.Resources.IDS_INFOCENTER_CONNECT_WITH_PRODUCT, Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.Product); }
        }

        public static string AutodeskSubscriptionCenter
        {
            get { return Properties.Resources.IDS_INFOCENTER_AUTODESK_SUBSCRIPTION_CENTER; }
        }
       

        public static Autodesk.Windows.RibbonItemCollection PnPStayConnectedButtonItems
        {
            get
            {
                // Yields null when the entry is missing or is not a RibbonItemCollection, because
                // of the as cast.
                return Module.AppFrameResources["pnpStayConnectedButtonItems"] as Autodesk.Windows.RibbonItemCollection;
            }
        }

        //Ortho Ribbon UI commands
        public static LineNumberCombo lineGroupControl = new LineNumberCombo();
        /// <summary>
        /// Each field is one shared instance; ChooseModelCommand, for example, reads
        /// orthoCubeControls directly instead of taking values through its parameter.
        /// </summary>
        public static CompassColorCombo compassColorControl = new CompassColorCombo();
        public static SpecSizeCombo specSizeControl = new SpecSizeCombo();
        public static SpecCombo specControl = new SpecCombo();
        public static TickmarkCombo tickMarkControl = new TickmarkCombo();
        public static SnapIncrementCombo snapIncrementControl = new SnapIncrementCombo();
        public static ToleranceSnapIncrementCombo toleranceIncrementControl = new ToleranceSnapIncrementCombo();
        public static JustificationCombo justificationControl = new JustificationCombo();
        public static SlopeTextBox slopeControl = new SlopeTextBox();
        public static OrthoScaleCombo orthoScaleControl = new OrthoScaleCombo();
        // Addin commands for creating piping virtual ortho.
        public static OrthoCommands orthoCmds = new OrthoCommands();
        public static OrthoCubeTextBoxData orthoCubeControls = new OrthoCubeTextBoxData();
        //Addin commands for creating piping virtual ISO.
        public static IsoCommands IsoCmds = new IsoCommands();
        public static IsoAreaData IsoAreaData = new IsoAreaData();

        #region Application Framework commands
        //We place application framework related Commands under one command group.
        public static PnPAppFrameCommands appFrameworkCmds = new PnPAppFrameCommands();
        #endregion
    }
} 
