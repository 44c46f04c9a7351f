/*
 * Defines the exception used across the plant code, which carries a PlantErrorCode and an HTTP
 * status derived from it. Create builds each instance: it formats the message through
 * PlantErrorStrings, then picks the status by code. ToString writes the fields as Key=>Value pairs
 * joined by semicolons. ToObject parses that text, or a JSON object with the same keys, back into
 * an exception by calling Create again, so the status is re-derived from the code rather than
 * read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Net;
using System.Web;

namespace Autodesk.Plant.Common.Exceptions;

/// <summary>
/// Generic exception
/// </summary>
public class PlantException : Exception
{
    /// <summary>
    /// Create an empty exception instance
    /// </summary>
    public static PlantException Create()
    {
        // Blank instance with an empty message, no inner exception, InternalError at its default
        // value and MajorError at its InternalServerError default.
        return new PlantException(string.Empty);
    }
    /// <summary>
    /// Create the instance of the exception
    /// </summary>
    public static PlantException Create(
        PlantErrorCode errorCode,
        string message = "",
        Exception inner = null)
    {
        // The message is formatted before the switch, so the cases below either set MajorError on
        // this instance or replace it outright.
        var ex = new PlantException(PlantErrorStrings.CreatePlantErrorString(errorCode, message), inner)
        {
            InternalError = errorCode
        };

        switch (errorCode)
        {
            case PlantErrorCode.NoError:
                // NoError swaps in a blank instance, dropping the formatted message, the inner
                // exception and the code. The IsTrue, IsFalse and IsPositive checks in Check throw
                // with this code.
                ex = Create();
                break;
            case PlantErrorCode.InvalidInput:
            case PlantErrorCode.BackupMismatch:
            case PlantErrorCode.EmptyValue:
                {
                    ex.MajorError = HttpStatusCode.BadRequest;
                    break;
                }
            case PlantErrorCode.CheckedOutByOther:
            case PlantErrorCode.CheckOutByCurrentUser:
            case PlantErrorCode.ProjectAlreadyExists:
            case PlantErrorCode.ItemRepositoryAlreadyExists:
            case PlantErrorCode.NotCheckoutByCurrentUser:
            case PlantErrorCode.FolderAlreadyExists:
                {
                    ex.MajorError = HttpStatusCode.Conflict;
                    break;
                }
            case PlantErrorCode.ProjectNotExists:
            case PlantErrorCode.DocumentNotExists:
            case PlantErrorCode.ProjectItemNotExists:
            case PlantErrorCode.DataSetNotExists:
            case PlantErrorCode.TableNotExists:
            case PlantErrorCode.ColumnNotExists:
            case PlantErrorCode.RowNotExists:
            case PlantErrorCode.LineGroupNotExists:
            case PlantErrorCode.LineNotExists:
            case PlantErrorCode.JobNotExists:
            case PlantErrorCode.FolderNotExists:
            case PlantErrorCode.FileNotExists:
            case PlantErrorCode.ResourceNotFound:
                {
                    ex.MajorError = HttpStatusCode.NotFound;
                    break;
                }
            case PlantErrorCode.NotAuthorizedProject:
            case PlantErrorCode.AuthenticationFailed:
            case PlantErrorCode.EntitlementNotExists:
                {
                    ex.MajorError = HttpStatusCode.Forbidden;
                    break;
                }
            case PlantErrorCode.ProjectDbCreationFailure:
            case PlantErrorCode.ThirdPartyError:
            case PlantErrorCode.CommandFailed:
            case PlantErrorCode.ProjectBackupCreationFailure:
            case PlantErrorCode.InternalServerError:
                {
                    ex.MajorError = HttpStatusCode.InternalServerError;
                    break;
                }
            case PlantErrorCode.EntitlementExpired:
            case PlantErrorCode.GatewaySecreteMissing:
            default:
                // The two listed codes, and any code not named above, also yield a blank instance
                // whose status stays InternalServerError.
                ex = Create();
                break;
        }

        return ex;
    }

    /// <summary>
    /// Get the http main error
    /// </summary>
    public HttpStatusCode MajorError { get; private set; } = HttpStatusCode.InternalServerError;

    /// <summary>
    /// Get the specific error code
    /// </summary>
    public PlantErrorCode InternalError { get; private set; }

    /// <summary>
    /// Override to string to return all internal exception info
    /// </summary>
    public override string ToString()
    {
        // Message is HTML-encoded and both enums are written by name (format g). A
        // ResourceNotFound error with no inner exception gives
        // Message=>text;MajorError=>NotFound;InternalError=>ResourceNotFound;InnerException=>.
        return
            $"{nameof(Message)}=>{HttpUtility.HtmlEncode(Message)};" +
            $"{nameof(MajorError)}=>{MajorError:g};" +
            $"{nameof(InternalError)}=>{InternalError:g};" +
            $"{nameof(InnerException)}=>{InnerException?.Message}";
    }

    /// <summary>
    /// The plant exceptipn info string format
    /// key-value format
    /// </summary>
    public static PlantException ToObject(string stringData)
    {
        if (string.IsNullOrEmpty(stringData))
            return null;

        // Both key names must appear somewhere in the text, or null is returned without any
        // parsing.
        if (stringData.Contains(nameof(MajorError)) && stringData.Contains(nameof(InternalError)))
        {
            Dictionary<string, string> keyValuePairs = new();

            try
            {
                // A JSON object whose values convert to strings is read directly. Text that is not
                // JSON raises JsonReaderException and falls through to the key-value form.
                keyValuePairs = JObject.Parse(stringData).ToObject<Dictionary<string, string>>();
            }
            catch (JsonReaderException)
            {
                // Undoes the HTML encoding from ToString and strips every '>', turning Key=>Value
                // into Key=Value for ToDictionary. A '>' inside the message itself is stripped as
                // well.
                keyValuePairs = ToDictionary(HttpUtility.HtmlDecode(stringData).Replace(">", string.Empty));
            }
            catch
            {
                // Any other failure, such as JSON values that cannot become strings, yields null.
                keyValuePairs = null;
            }

            if (keyValuePairs != null && keyValuePairs.Count > 0)
            {
                keyValuePairs.TryGetValue(nameof(InternalError), out string internalError);
                keyValuePairs.TryGetValue(nameof(Message), out string message);
                keyValuePairs.TryGetValue(nameof(InnerException), out string innerException);

                // If the name is missing or unknown, TryParse leaves the enum's zero value.
                Enum.TryParse<PlantErrorCode>(internalError, out var parsedInternalError);

                // MajorError from the text is not read. Create re-derives it from the code and
                // passes the stored message through that code's format string again. The inner
                // exception comes back as a plain Exception holding only its message.
                return Create(
                    parsedInternalError,
                    message,
                    string.IsNullOrEmpty(innerException) ? null : new Exception(innerException)
                    );
            }
        }

        return null;
    }

 

    /// <summary>
    /// Private, so instances come only from the Create methods.
    /// </summary>
    private PlantException(string message, Exception inner = null) : base(message, inner)
    {
    }

    /// <summary>
    /// Splits on ';' into segments and splits each segment on '=' into key and value, skipping
    /// empty segments. For example, Message=x;InternalError=FileNotExists;InnerException= yields
    /// three pairs, and ToObject treats the last, empty value as no inner exception. A segment with
    /// no '=' or a repeated key throws inside the loop, which makes the whole result null. When a
    /// segment has more than one '=', the text after the second is dropped.
    /// </summary>
    private static Dictionary<string, string> ToDictionary(
        string stringData,
        char propertyDelimiter = ';',
        char keyValueDelimiter = '=')
    {
        if (string.IsNullOrEmpty(stringData))
            return null;

        Dictionary<string, string> keyValuePairs = new();

        try
        {
            Array.ForEach(stringData.Split(propertyDelimiter), s =>
            {
                if (string.IsNullOrEmpty(s))
                    return;

                var innerSplits = s.Split(keyValueDelimiter);

                keyValuePairs.Add(innerSplits[0], innerSplits[1]);
            });
        }
        catch
        {
            keyValuePairs = null;
        }

        return keyValuePairs;
    }
}
