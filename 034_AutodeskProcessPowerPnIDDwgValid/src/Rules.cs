using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    #region Rules

    /// <summary>
    /// Rules
    /// </summary>
    /// <remarks>
    /// This class provides rule instances for all the predefined rules
    /// of this implementation. All its members are static and they
    /// correspond to the predefined rules in the implementation
    /// assembly.
    /// </remarks>
    sealed internal class Rules
    {
        #region static members
        /// <summary>
        /// Rule "AcadAllEntities" instance
        /// </summary>
        public static DrawingRule AcadAllEntities
        {
            // Each property returns one shared instance, so the manager, the enabled list and the
            // groups all refer to the same rule objects and Guids.
            get { return AcadAllEntitiesStatic; }
        }

        /// <summary>
        /// Rule "AcadAnnotations" instance
        /// </summary>
        public static DrawingRule AcadAnnotations
        {
            get { return AcadAnnotationsStatic; }
        }

        /// <summary>
        /// Rule "AcadBlocks" instance
        /// </summary>
        public static DrawingRule AcadBlocks
        {
            get { return AcadBlocksStatic; }
        }

        /// <summary>
        /// Rule "AcadCircles" instance
        /// </summary>
        public static DrawingRule AcadCircles
        {
            get { return AcadCirclesStatic; }
        }

        /// <summary>
        /// Rule "AcadLines" instance
        /// </summary>
        public static DrawingRule AcadLines
        {
            get { return AcadLinesStatic; }
        }

        /// <summary>
        /// Rule "AcadPolylines" instance
        /// </summary>
        public static DrawingRule AcadPolylines
        {
            get { return AcadPolylinesStatic; }
        }

        /// <summary>
        /// Rule "AcadPrimitives" instance
        /// </summary>
        public static DrawingRule AcadPrimitives
        {
            // ValidationSingleton registers AcadPrimitives with the manager but neither enables it
            // by default nor puts it in a group.
            get { return AcadPrimitivesStatic; }
        }

        /// <summary>
        /// Rule "AssetsFullyConnected" instance
        /// </summary>
        public static DrawingRule AssetsFullyConnected
        {
            get { return AssetsFullyConnectedStatic; }
        }

        /// <summary>
        /// Rule "FlippedReducers" instance
        /// </summary>
        public static DrawingRule FlippedReducers
        {
            get { return FlippedReducersStatic; }
        }

        /// <summary>
        /// Rule "LinesTerminated" instance
        /// </summary>
        public static DrawingRule LinesTerminated
        {
            get { return LinesTerminatedStatic; }
        }

        /// <summary>
        /// Rule "NonReducingReducers" instance
        /// </summary>
        public static DrawingRule NonReducingReducers
        {
            get { return NonReducingReducersStatic; }
        }

        /// <summary>
        /// Rule "OffPageResolved" instance
        /// </summary>
        public static DrawingRule OffPageResolved
        {
            get { return OffPageResolvedStatic; }
        }

        /// <summary>
        /// Rule "SizeMismatch" instance
        /// </summary>
        public static DrawingRule SizeMismatch
        {
            // SizeMismatch is registered, enabled by default and placed in the PnIDObjects group.
            get { return SizeMismatchStatic; }
        }

        /// <summary>
        /// Rule "SizeSpecMatch" instance
        /// </summary>
        public static DrawingRule SizeSpecMatch
        {
            // SizeSpecMatch is registered with the manager but neither enabled by default nor
            // placed in a group.
            get { return SizeSpecMatchStatic; }
        }

        /// <summary>
        /// Rule "SpecMismatch" instance
        /// </summary>
        public static DrawingRule SpecMismatch
        {
            get { return SpecMismatchStatic; }
        }

        /// <summary>
        /// Rule "ValidAnnotations" instance
        /// </summary>
        public static DrawingRule ValidAnnotations
        {
            get { return ValidAnnotationsStatic; }
        }

        /// <summary>
        /// Rule "ValidFlowDirection" instance
        /// </summary>
        public static DrawingRule ValidFlowDirection
        {
            get { return ValidFlowDirectionStatic; }
        }
        #endregion

        #region private members
        /// <summary>
        /// These initializers run once, in declaration order, when Rules is first touched. Each
        /// rule class is instantiated exactly once.
        /// </summary>
        static readonly DrawingRule AcadAllEntitiesStatic = new DrawingRuleAcadAllEntities();
        static readonly DrawingRule AcadAnnotationsStatic = new DrawingRuleAcadAnnotations();
        static readonly DrawingRule AcadBlocksStatic = new DrawingRuleAcadBlocks();
        static readonly DrawingRule AcadCirclesStatic = new DrawingRuleAcadCircles();
        static readonly DrawingRule AcadLinesStatic = new DrawingRuleAcadLines();
        static readonly DrawingRule AcadPolylinesStatic = new DrawingRuleAcadPolylines();
        static readonly DrawingRule AcadPrimitivesStatic = new DrawingRuleAcadPrimitives();
        static readonly DrawingRule AssetsFullyConnectedStatic = new DrawingRuleAssetsFullyConnected();
        static readonly DrawingRule FlippedReducersStatic = new DrawingRuleFlippedReducers();
        static readonly DrawingRule LinesTerminatedStatic = new DrawingRuleLinesTerminated();
        static readonly DrawingRule NonReducingReducersStatic = new DrawingRuleNonReducingReducers();
        static readonly DrawingRule OffPageResolvedStatic = new DrawingRuleOffPageResolved();
        static readonly DrawingRule SizeMismatchStatic = new DrawingRuleSizeMismatch();
        static readonly DrawingRule SizeSpecMatchStatic = new DrawingRuleSizeSpecMatch();
        static readonly DrawingRule SpecMismatchStatic = new DrawingRuleSpecMismatch();
        static readonly DrawingRule ValidAnnotationsStatic = new DrawingRuleValidAnnotations();
        static readonly DrawingRule ValidFlowDirectionStatic = new DrawingRuleValidFlowDirection();
        #endregion
    }
    #endregion
}
