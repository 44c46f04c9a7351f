namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// The kinds of table an isometric carries.
    /// </summary>
    public enum TableType
    {
        Undefined,
        Unknown,
        Normal,
        BOM,
        CutPieceList,
        WeldList,
        SpoolList,
        PIPELINE_LIST,
        WELD_LIST,
        OVERRUN_LIST,
        FieldBOM,
        ShopBOM,
        None,
        ReferenceLeader,
        Default,
        CutPiece = CutPieceList,
        Weld = WeldList,
        Spool = SpoolList,
        // the ortho drawings' table types (022)
        Bom = BOM,
        Equipment = 100,
        Nozzles,
        PipePackage,
        Steel,
        // the names 074's ortho BOM setup and iso configurator use: the piping BOM, nozzle, steel and spool tables, the
        // description tables, and a new table of the default kind
        Description,
        PipingMaterials = Bom,
        Pipe = Bom,
        Piping = Bom,
        Nozzle = Nozzles,
        SupportingSteel = Steel,
        Spools = SpoolList,
        NewTable = Default,
        // the bulk material table of 074's ortho table setup
        BulkMaterial = Description + 1
    }

    /// <summary>
    /// Which components a table section lists: all, the shop-fabricated or the field-installed ones.
    /// </summary>
    public enum TableSectionType
    {
        None,
        Default,
        Shopped,
        Installed,
        EntireBOM,
        FabricBOM,
        FieldBOM
    }

    /// <summary>
    /// The way a table grows from its start point (rows up or down) or is filled (by row or column).
    /// </summary>
    public enum TableDirection
    {
        Down,
        Up,
        ByRow,
        ByColumn,
        DownLeft,
        DownRight,
        Left,
        Right,
        Under,
        DOWN = Down,
        UP = Up,
        // the name 074's iso configurator uses
        StackUp = Up
    }

    /// <summary>
    /// How a table template lays out its groups; TableLayoutOption takes the table's own option.
    /// </summary>
    public enum LayoutOption
    {
        Simple,
        SemiComplex,
        Complex,
        Common,
        StackedHeaders,
        StackedTables,
        UseAllRegions,
        TableLayoutOption,
        MidBottomLeft
    }

    /// <summary>
    /// The kinds of row of a table.
    /// </summary>
    public enum RowType
    {
        Title,
        Headers,
        Data,
        Item,
        Sequence
    }

    /// <summary>
    /// How an annotation is turned: as configured (Default), along the world axes (Global), along
    /// its component (Parallel), across it (Normal), or with a skewed run (Skewed).
    /// </summary>
    public enum Alignment
    {
        Default,
        Global,
        Parallel,
        Normal,
        Skewed,
        None,
        Iso,
        // the names the project setup pages (074) use
        FlatHorizontal = Global,
        FlatAligned = Parallel,
        IsoPlane = Iso,
        Flat_Horizontal = Global,
        Flat_Aligned = Parallel,
        Isomatric_Plane = Iso
    }

    /// <summary>
    /// How an annotation's block may be resized to fit it.
    /// </summary>
    public enum ResizeBlock
    {
        None,
        Scale,
        Disabled,
        // the names 074's annotation style page uses
        Allow = Scale,
        Disallow = Disabled
    }

    /// <summary>
    /// Where an annotation is placed: at its anchor, or on its branch.
    /// </summary>
    public enum Placement
    {
        Anchor,
        ToBranch
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// The rows of a table put on one sheet: from row StartRow of sub-table First to row EndRow of
    /// sub-table Last.
    /// </summary>
    public struct SubTableIndices
    {
        public int First { get; set; }

        public int Last { get; set; }

        public int StartRow { get; set; }

        public int EndRow { get; set; }

        public void SetIndices(int first, int last, int startRow, int endRow)
        {
            First = first;
            Last = last;
            StartRow = startRow;
            EndRow = endRow;
        }

        public SubTableIndices Clone() => (SubTableIndices)MemberwiseClone();
    }
}
