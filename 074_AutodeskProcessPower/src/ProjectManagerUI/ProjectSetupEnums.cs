/*
 * Declares the enums, two delegates and two small interfaces for the isometric project setup
 * screens. Several enums give second names to existing values, and several attach Description text
 * from System.ComponentModel to members. Nothing here holds state or runs logic.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public enum IsometricTabTypes
    {
        Themes,
        Annotations,
        Dimensions,
        None
    }
}

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Enum for the types control Panel
    /// </summary>
    public enum TabStyle
    {
        Standard,
        Advanced,
        None,
        /// <summary>
        /// StandardTab and AdvancedTab are aliases equal to 0 and 1, so they compare equal to
        /// Standard and Advanced; None keeps the value 2.
        /// </summary>
        StandardTab = Standard,
        AdvancedTab = Advanced
    }

    public enum DialogType
    {
        None,
        Dimenssion,
        Annotation
    }

    /// <summary>
    /// Enums for Connection Token control types
    /// </summary>
    public enum KeyTokenType
    {
        None,
        ConnectionPipe,
        ConnectionEquipment
    }

    public enum AnnotationStyleEnum
    {
        Standard = 0,
        AnnoCircle,
        AnnoRect,
        AnnoDiamond,
        AnnoHexa,
        AnnoEllipse,
        AnnoLimit,
        AnnoSpecBreaker,
        Customer
    }

    public enum AnnotationIndexEnum
    {
        [Description("")]
        Numeric = 0,
        /// <summary>
        /// The Description on Alphabetic holds the 26 letters A through Z in order.
        /// </summary>
        [Description("ABCDEFGHIJKLMNOPQRSTUVWXYZ")]
        Alphabetic,
        [Description("TODO")]
        PropertyFromModel
    }

    public enum LeaderLineStyleEnum
    {
        /// <summary>
        /// Only three members carry a Description; AlwaysNonArrowedOnlyNeed and AlwaysOnlyNeed have
        /// none, but they still take the values 1 and 3 from their position, so Always is 2 and
        /// NoLeader is 4.
        /// </summary>
        [Description("As Needed")]
        AlwaysNonArrowed = 0,
        AlwaysNonArrowedOnlyNeed,

        [Description("Always Arrow")]
        Always,
        AlwaysOnlyNeed,

        [Description("No Leader")]
        NoLeader
    }

    public enum AnnotationSchemeType
    {
        PipingComponnet = 0,
        PropertyChange,
        /// <summary>
        /// PipingText and IsoFilter equal PipingComponnet (0), and IsoToken equals PropertyChange
        /// (1), so only two distinct values exist. A switch cannot list an alias beside the member
        /// it repeats.
        /// </summary>
        PipingText = PipingComponnet,
        IsoFilter = PipingComponnet,
        IsoToken = PropertyChange
    }

    public enum LeaderConnectionPointEnum
    {
        [Description("Corner")]
        AnnotationCorner = 0,
        [Description("Middle")]
        AnnotationMiddle,
        [Description("Center")]
        AnnotationCenter
    }

    public enum LeaderConnectToComponentEnum
    {
        /// <summary>
        /// The Description text Middle also appears on AnnotationMiddle, so mapping displayed text
        /// back to a member needs the enum type as well.
        /// </summary>
        [Description("Middle")]
        ComponentMiddle,
        [Description("End")]
        ComponentEnd
    }

    public enum LeaderUseWhenNeededEnum
    {
        [Description("Always")]
        Always= 0,
        [Description("As Needed")]
        AsNeeded,
        [Description("Extension")]
        Extension
    }

    /// <summary>
    /// Delegate for adding a group from Group Scheme
    /// </summary>
    /// <param name="scheme">group scheme to refer to </param>
    public delegate void AddGroupSchemeEventHandler(IsoAnnoScheme scheme);

    /// <summary>
    /// Delegate for refreshing a group from Group Scheme
    /// </summary>
    /// <param name="multiblocks">whether multiblocks are refreshed</param>
    public delegate void RefreshGroupSchemeEventHandler(bool multiblocks);

    public enum ThemeUIType
    {
        Default = 0,
        Override,
        Branch
    } ;

    public enum DimensionUIType
    {
        Settings = 0,
        Overall,
        String,
        Locating,
        None
    } ;

    public enum ClassType
    {
        All,
        Pipe,
        Equipment
    };

    internal enum IsoWayPointType
    {
        Annotation,
        Dimension
    };

    /// <summary>
    /// With no access modifier, this enum is internal, like IsoWayPointType.
    /// </summary>
    enum IsoWayPointOperation
    {
        ADD,
        CHANGE,
        SELECT,
        DELETE
    }

    public enum IsometricEndTypes
    {
        OneEndOnly,
        Both,
        Center,
        Off,
        None
    };

    /// <summary>
    /// Different tokens /UI elements in Annotations Tabs
    /// </summary>
    public enum TokenControlType
    {
        None,
        General,
        ComboBox,
        Label
    };

    #region UI Tokens

    /// <summary>
    /// For delegate's UI Call library
    /// </summary>
    public interface IAddDialogToken
    {
        string Name { get; }
    }

    public interface IRefresh
    {
        void Refresh();
    }

    #endregion
}
