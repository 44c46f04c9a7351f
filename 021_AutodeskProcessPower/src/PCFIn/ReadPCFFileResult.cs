namespace Autodesk.ProcessPower.PCFIn
{
    /// <summary>
    /// Specifies the result of an attempt to read a PCF file.
    /// </summary>
    public enum ReadPCFFileResult
    {
        /// <summary>
        /// PCF file read OK, no errors.
        /// </summary>
        OK,

        /// <summary>
        /// File not valid, it is empty.
        /// </summary>
        Empty,

        /// <summary>
        /// There is no PCF file selected , so the PCF is invalid.
        /// </summary>
        Invalid,

        /// <summary>
        /// The file has no components.
        /// </summary>
        NoComponents,

        /// <summary>
        /// The file has not specifications.
        /// </summary>
        NoSpecs,

        // The same results as PCFIn (075) names them: read OK (its specs still to be found in the project), read
        // without specs, and the failures.
        eParseOK = OK,
        eWithoutRequiredSpecs = OK,
        Success = OK,
        eNoneResult = NoSpecs,
        eMissingSpec = NoSpecs,
        Partial = NoSpecs,
        eFileIsEmpty = Empty,
        eInvalidPCFFile = Invalid,
        eNoComponents = NoComponents
    }
}
