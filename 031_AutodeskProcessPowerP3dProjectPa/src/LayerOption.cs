using Autodesk.AutoCAD.DatabaseServices;
using System;

namespace Autodesk.ProcessPower.P3dProjectParts
{
    /// <summary>
    /// Carries a scheme name with the kind of layer and colour settings change; how the scheme is
    /// used for global events is up to the raiser.
    /// </summary>
    public delegate void LayerAndColorSettingsEvent(string scheme, LayerandColorSettingsEventOption op);
    /// <summary>
    /// Spellings such as eGlboalSettingsSaved and eSchenmeGlobalSettingsSaved are public names, so
    /// renaming them breaks callers that use them.
    /// </summary>
    public enum LayerandColorSettingsEventOption { eNone, eGlobalSettingsChanged, eGlboalSettingsSaved,
    /// <summary>
    /// Members take implicit values in order from zero, so inserting or reordering members changes
    /// the stored or passed numbers.
    /// </summary>
    eSchemeSettingsChanged, eSchemeSettingsSaved, eSchemeRemoved, eSchenmeGlobalSettingsSaved,
    // the current scheme changed or was renamed; every kind of change (074's layer and colour page)
    EventOptionSchemeNameUpdated, EventOptionAll };

    // Summary:
    //     Reference Lines Prefix Marker
    public enum RefCategory
    {
        // Summary:
        //     Building
        Building = 0,
        //
        // Summary:
        //     Equipment Item
        EquipmentItem = 1,
        //
        // Summary:
        //     Floor Level
        FloorLevel = 2,
        //
        // Summary:
        //     Grid Line
        GridLine = 3,
        //
        // Summary:
        //     Horizontal Steel
        HorizontalSteel = 4,
        //
        // Summary:
        //     Vertical Steel
        VerticalSteel = 5,
        //
        // Summary:
        //     Pipeline
        Pipeline = 6,
        //
        // Summary:
        //     Wall
        Wall = 7,
        //
        // Summary:
        //     Miscellaneous
        Misc = 8,
        // the number of categories
        Max = 9,
        // the names 074's general iso settings page uses
        Gridlines = GridLine,
        Horsteel = HorizontalSteel,
        Versteel = VerticalSteel,
        Miscellaneous = Misc
    }

    // Summary:
    //     Center Line Styles
    public enum RefCenterline
    {
        // Summary:
        //     Default Type
        Default = 0,
        //
        // Summary:
        //     Dashed Existing
        DashedExisting = 1,
        //
        // Summary:
        //     Centerline
        Centerline = 2,
        //
        // Summary:
        //     Phantom
        Phantom = 3,
        //
        // Summary:
        //     Hidden Dotted
        HiddenDotted = 4,
        //
        // Summary:
        //     Short Centerline
        ShortCenterline = 5
    }
    // Summary:
    //     Annotation message enclosure types
    public enum MessageEnclosure
    {
        // Summary:
        //     None (No useful purpose)
        NoEnclosure = 0,
        //
        // Summary:
        //     Diamond-ended Box
        DiamondEndedBox = 1,
        //
        // Summary:
        //     Round-ended Box
        RoundEndedBox = 2,
        //
        // Summary:
        //     Rectangular Box
        RectangularBox = 3,
        //
        // Summary:
        //     Circular
        Circular = 4,
        //
        // Summary:
        //     Triangular
        Triangular = 5,
        //
        // Summary:
        //     Diamond Shaped
        DiamondShaped = 6,
        //
        // Summary:
        //     Double Circle
        DoubleCircle = 7,
        //
        // Summary:
        //     Elliptical
        Ellipse = 8
    }
}
