using System.Collections.Generic;
using System.Linq;

using Autodesk.Extensions;
using System;
using System.Web;

namespace Autodesk.Plant.Common.Exceptions;

/// <summary>
/// Generic basic validation checking layer
/// </summary>
public static class Check
{
    /// <summary>
    /// Allowed part names, compared ignoring case. This list and the schema list differ only in
    /// their first entry.
    /// </summary>
    private static readonly List<string> s_partNames = new()
        { "PnId", "Piping", "Iso", "Ortho", "Misc" };

    private static readonly List<string> s_schemaNames = new()
        {  "ProcessPower", "Piping", "Iso", "Ortho", "Misc" };

    /// <summary>
    /// Check the argument value is not NULL or white space
    /// </summary>
    public static void IsNotNullOrWhitespace(string argumentValue, string argumentName)
    {
        // Runs first so a null value and a blank value both give EmptyValue with the argument
        // name.
        IsNotNull(argumentValue, argumentName);

        if (string.IsNullOrWhiteSpace(argumentValue))
            throw PlantException.Create(PlantErrorCode.EmptyValue, argumentName);
    }

    /// <summary>
    /// Check the argument value is guid format or not
    /// </summary>
    public static void IsGuid(string argumentValue, string argumentName)
    {
        IsNotNullOrWhitespace(argumentValue, argumentName);

        // The value is validated but not returned; Guid.TryParse also accepts braced and
        // hyphen-less forms.
        if ((!Guid.TryParse(argumentValue, out _)))
            throw PlantException.Create(PlantErrorCode.InvalidInput, $"{argumentName}:{argumentValue}");
    }

    /// <summary>
    /// Check the argument value is not NULL
    /// </summary>
    public static void IsNotNull(object argumentValue, string argumentName)
    {
        if (argumentValue == null)
            throw PlantException.Create(PlantErrorCode.EmptyValue, argumentName);
    }

    /// <summary>
    /// Check the checked value is true or false
    /// </summary>
    public static void IsTrue(
        bool checkedValue,
        string argumentName,
        string argumentValue = null,
        Exception inner = null)
    {
        // NoError makes Create return an empty exception, so the name and value passed here do not
        // reach the message.
        if (!checkedValue)
            throw PlantException.Create(
                PlantErrorCode.NoError,
                argumentValue == null ? argumentName ?? "" : $"{argumentName}:{argumentValue}",
                inner);
    }

    /// <summary>
    /// Check the checked value is positive or not
    /// </summary>
    public static void IsPositive(
        double checkedValue,
        string argumentName,
        string argumentValue = null)
    {
        // A value of zero fails here; NaN passes, because every comparison with NaN is false.
        if (checkedValue <= 0)
            throw PlantException.Create(
                PlantErrorCode.NoError,
                argumentValue == null ? argumentName ?? "" : $"{argumentName}:{argumentValue}");
    }

    /// <summary>
    /// Check the checked value is true or false
    /// </summary>
    public static void IsFalse(
        bool checkedValue,
        string argumentName,
        string argumentValue = null)
    {
        if (checkedValue)
            throw PlantException.Create(
                PlantErrorCode.NoError,
                argumentValue == null ? argumentName ?? "" : $"{argumentName}:{argumentValue}");
    }

    /// <summary>
    /// Check the checked value is positive or zero or not
    /// </summary>
    public static void IsPositiveOrZero(
        double checkedValue,
        string argumentName,
        string argumentValue = null)
    {
        if (checkedValue < 0)
            throw PlantException.Create(
                PlantErrorCode.NoError,
                argumentValue == null ? argumentName ?? "" : $"{argumentName}:{argumentValue}");
    }

    /// <summary>
    /// Check the argument value is valid part name, case insensitive
    /// </summary>
    public static void IsValidPartName(string argumentValue, string argumentName)
    {
        IsNotNullOrWhitespace(argumentValue, argumentName);

        if (!s_partNames.Any(p => p.Equals(argumentValue, StringComparison.InvariantCultureIgnoreCase)))
            throw PlantException.Create(PlantErrorCode.ResourceNotFound, $"{argumentName}:{argumentValue}");
    }

    /// <summary>
    /// Check the argument value is valid schema name, case insensitive
    /// </summary>
    public static void IsValidSchemaName(string argumentValue, string argumentName)
    {
        IsNotNullOrWhitespace(argumentValue, argumentName);

        if (!s_schemaNames.Any(p => p.Equals(argumentValue, StringComparison.InvariantCultureIgnoreCase)))
            throw PlantException.Create(PlantErrorCode.ResourceNotFound, $"{argumentName}:{argumentValue}");
    }

    /// <summary>
    /// Check the argument T is existed or not
    /// </summary>
    public static void IsResourceExists<T>(T obj, string argumentName)
    {
        if (obj == null)
            throw PlantException.Create(PlantErrorCode.ResourceNotFound, $"{argumentName}:{string.Empty}");

        // Only reference-type sequences match IEnumerable<object>; a List<int> is not caught by
        // this empty check.
        if ((obj is IEnumerable<object> list) && !list.Any())
            throw PlantException.Create(PlantErrorCode.ResourceNotFound, $"{argumentName}:{string.Empty}");
    }

    /// <summary>
    /// Check the argument value is URN format or not
    /// </summary>
    public static void IsUrn(
        string argumentValue,
        string argumentName,
        bool skipIfEmpty = true)
    {
        // With skipIfEmpty on, a null or empty value passes; a whitespace value still goes on to
        // parsing.
        if (skipIfEmpty && string.IsNullOrEmpty(argumentValue))
            return;

        var urn = Urn.TryFromString(argumentValue);
        // A value that would change under HTML encoding is rejected, so <, >, &, quotes and
        // similar characters fail even in a well-formed URN.
        if (urn.HasNoValue || urn.Value == null || argumentValue != HttpUtility.HtmlEncode(argumentValue))
        {
            throw PlantException.Create(PlantErrorCode.InvalidInput, $"{argumentName}:{argumentValue}");
        }
    }
}
