namespace XDbReferenceUI
{
    /// <summary>
    /// collections of string constants
    /// </summary>
    public static class ConstStrings
    {
        /// <summary>
        /// project part name "PnId"
        /// </summary>
        public const string PRJPART_PNID = "PnId";

        /// <summary>
        /// project part name "Piping"
        /// </summary>
        public const string PRJPART_PIPING = "Piping";

        /// <summary>
        /// project part name "Ortho"
        /// </summary>
        public const string PRJPART_ORTHO = "Ortho";

        /// <summary>
        /// project part name "Iso"
        /// </summary>
        public const string PRJPART_ISO = "Iso";

        /// <summary>
        /// project part name "Misc"
        /// </summary>
        public const string PRJPART_MISC = "Misc";

        /// <summary>
        /// project part name "Structural"
        /// </summary>
        public const string PRJPART_STRUCTURAL = "Structural";
    }
}
