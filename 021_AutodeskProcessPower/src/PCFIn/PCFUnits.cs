namespace Autodesk.ProcessPower.PCFIn
{
    /// <summary>
    /// Specifies whether measurements are metric or
    /// inches (English).
    /// </summary>
    public enum PCFUnits
    {
        /// <summary>
        /// No units have been specified.
        /// </summary>
        Undefined,

        /// <summary>
        /// Units are metric
        /// </summary>
        Mm,

        /// <summary>
        /// Units are English
        /// </summary>
        Inch,

        /// <summary>
        /// Units are English fractional part is in
        /// sixteenth of an inch.
        /// </summary>
        InchSixteenth,
        
        /// <summary>
        /// Units are metric, the fractional part is
        /// hundredth of a millimetre.
        /// </summary>
        MmHundredths,

        // Millimetres as PCFIn (075) names them.
        mm = Mm
    }
}
