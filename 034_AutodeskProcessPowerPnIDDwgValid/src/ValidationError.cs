/*
 * Holds the shared validation model for P&ID drawings. DrawingRule wraps each rule's SubEvaluate
 * in error handling. ValidationError records one finding, and its equality is built from its code,
 * object, point and issue objects. ValidationErrorManager keeps a list of unique errors and saves
 * or loads it as JSON in a .pnperrors file next to the project XML, with PpObjectIdJsonConverter
 * handling object ids. ValidationSummary counts errors by status, while ValidationDetail and
 * ValidationAction carry display rows and user actions whose codes map to and from error statuses.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using Autodesk.ProcessPower.Validation;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDObjects;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// Base for drawing rules: derived rules implement SubEvaluate, and callers run them through
    /// Evaluate so that failures are reported instead of thrown.
    /// </summary>
    public abstract class DrawingRule : ValidationRule, IAcPpDrawingValidationRule
    {
        /// <summary>
        /// Do not call this method directly.
        /// Internal Use ONLY. Designed to be called ONLY by Evaluate(Database).
        /// </summary>
        public abstract void SubEvaluate(Database dwg);
        /// <summary>
        /// The arguments go to ValidationRule in the order description, guid, name; the derived
        /// rules shown pass a short literal as the guid.
        /// </summary>
        public DrawingRule(string description, string guid, string name)
            : base(description, guid, name)
        {
        }
        public void Evaluate(Database dwg)
        {
            // The active document's editor, if there is one, receives the error text; with no
            // active document the message is dropped.
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = (acDoc == null ? null : acDoc.Editor);

            try
            {
                SubEvaluate(dwg);
            }
            catch (DLException dle)
            {
                if (ed != null)
                {
                    ed.WriteMessage(dle.ToString());
                }
            }
            catch (PnIDProgressCancelException)
            {
                // Cancellation is rethrown to the caller, while DLException and every other
                // exception end only this rule and are logged.
                throw;
            }
            catch (Exception ex)
            {
                if (ed != null)
                {
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Defaults to false; a derived rule may override either flag.
        /// </summary>
        public virtual bool RequeriesOpenDrawing
        {
            get
            {
                return false;
            }
        }
        public virtual bool RequeriesLoadDatabase
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Tallies errors by status. nErrors counts every selected error, and each other field counts
    /// only its own status, so unassigned errors appear only in nErrors. For example, five errors
    /// with two fixed and one ignored give nErrors 5, nFixed 2, nIgnored 1 and the rest 0.
    /// </summary>
    public class ValidationSummary
    {
        public int nErrors;
        public int nFixed;
        public int nClassified;
        public int nErased;
        public int nIgnored;

        public ValidationSummary()
        {
            nErrors = 0;
            nFixed = 0;
            nClassified = 0;
            nErased = 0;
            nIgnored = 0;
        }

        /// <summary>
        /// A null selector counts every error in the collection; otherwise only errors for which
        /// the selector returns true are counted.
        /// </summary>
        public ValidationSummary(ICollection<IAcPpValidationError> errors, Predicate<IAcPpValidationError> selector)
            : this()
        {
            foreach (IAcPpValidationError operror in errors)
            {
                if (selector == null || selector(operror))
                {
                    BaseValidationError error = operror as BaseValidationError;
                    nErrors++;    // total number of validation errors

                    switch (error.Status)
                    {
                        case ValidationError.ErrorStatus.kFixed:
                            nFixed++;      // number of fixes performed
                            break;
                        case ValidationError.ErrorStatus.kClassified:
                            nClassified++;   // number of objects reclassified
                            break;
                        case ValidationError.ErrorStatus.kErased:
                            nErased++;       // number of objects erased
                            break;
                        case ValidationError.ErrorStatus.kIgnored:
                            nIgnored++;      // number of errors ignored
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Looks each guid up in the manager's Errors and applies the selector to the result; a
        /// guid listed twice is counted twice.
        /// </summary>
        public ValidationSummary(AcPpValidationManager validationMgr, System.Collections.Specialized.StringCollection errorGuids, Predicate<IAcPpValidationError> selector)
            : this()
        {
            foreach (string id in errorGuids)
            {
                IAcPpValidationError operror = validationMgr.Errors[id];
                if (selector == null || selector(operror))
                {
                    BaseValidationError error = operror as BaseValidationError;
                    nErrors++;    // total number of validation errors

                    switch (error.Status)
                    {
                        case ValidationError.ErrorStatus.kFixed:
                            nFixed++;      // number of fixes performed
                            break;
                        case ValidationError.ErrorStatus.kClassified:
                            nClassified++;   // number of objects reclassified
                            break;
                        case ValidationError.ErrorStatus.kErased:
                            nErased++;       // number of objects erased
                            break;
                        case ValidationError.ErrorStatus.kIgnored:
                            nIgnored++;      // number of errors ignored
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// One labelled row for display: a field name, its value and a helper text. The parameterless
    /// constructor leaves all three null.
    /// </summary>
    [Serializable]
    public class ValidationDetail
    {
        private string m_strField;
        private string m_strValue;
        private string m_strHelper;

        public ValidationDetail()
        {
        }

        public ValidationDetail(string strField, string strValue, string strHelper)
        {
            m_strField = strField;
            m_strValue = strValue;
            m_strHelper = strHelper;
        }
        public string Field
        {
            get { return m_strField; }
            set { m_strField = value; }
        }
        public string Value
        {
            get { return m_strValue; }
            set { m_strValue = value; }
        }
        public string HelperString
        {
            get { return m_strHelper; }
            set { m_strHelper = value; }
        }
    }

    /// <summary>
    /// A user action on an error, made of its code and the text shown for it.
    /// </summary>
    [Serializable]
    public class ValidationAction
    {
        /// <summary>
        /// Each code is a distinct bit, so codes can be OR-ed into a mask such as
        /// ValidationError.ActionFlags.
        /// </summary>
        public enum ActionCode
        {
            kUnassigned = 0x0001,
            kIgnore = 0x0002,
            kErase = 0x0004,
            kClassify = 0x0008,
            kFix = 0x0010
        }
        private ActionCode m_action;
        private string m_strName;

        /// <summary>
        /// An unassigned action with no display name.
        /// </summary>
        public ValidationAction()
        {
            m_action = ActionCode.kUnassigned;
        }

        /// <summary>
        /// Only kFix takes its display name from the name argument; the other codes use fixed
        /// resource strings and ignore it. A value that matches no case, such as two codes OR-ed
        /// together, leaves DisplayName null.
        /// </summary>
        public ValidationAction(ActionCode action, string name)
        {
            Code = action;
            switch (action)
            {
                case ActionCode.kUnassigned:
                    DisplayName = LocalResources.IDS_Unassigned_ACTION_DISPLAYNAME;
                    break;
                case ActionCode.kIgnore:
                    DisplayName = LocalResources.IDS_Ignore_ACTION_DISPLAYNAME;
                    break;
                case ActionCode.kErase:
                    DisplayName = LocalResources.IDS_Erase_ACTION_DISPLAYNAME;
                    break;
                case ActionCode.kClassify:
                    DisplayName = LocalResources.IDS_Classify_ACTION_DISPLAYNAME;
                    break;
                case ActionCode.kFix:
                    DisplayName = name;
                    break;
            }
        }

        public ActionCode Code
        {
            get { return m_action; }
            set { m_action = value; }
        }

        public string DisplayName
        {
            get { return m_strName; }
            set { m_strName = value; }
        }
    }

    /// <summary>
    /// One validation finding. Two errors are equal when their CodeString, ObjectId, Point and
    /// issue object ids match, which lets ValidationErrorManager keep its list free of duplicates.
    /// </summary>
    public class ValidationError : IComparable<ValidationError>, IEquatable<ValidationError>
    {
        /// <summary>
        /// Plain sequential values, not bits; ValidationErrorManager converts between these and
        /// ValidationAction codes.
        /// </summary>
        public enum ErrorStatus
        {
            kUnassigned = 0,
            kIgnored = 1,
            kErased = 2,
            kClassified = 3,
            kFixed = 4      // i.e. Status when have been an action performed on the error element
        }

        // private members
        private ErrorStatus m_errorStatus;
        private PpObjectId m_PpObjId;
        private LinkedList<PpObjectId> m_issuePpObjIds;
        private Point3d m_point;
        private string m_strDisplay;
        private ValidationErrorManager m_oValidationErrorManager;
        private bool m_bIsErrorVerified = false;

        private string m_sLineSize;
        private string m_sAssetSize;

        private string m_strLineSpec;
        private string m_strAssetSpec;

        private float m_offsetToTarget = 0;
        private bool m_bUsePoint = false;

        public ValidationError()
        {
            m_errorStatus = ErrorStatus.kUnassigned;
            m_issuePpObjIds = new LinkedList<PpObjectId>();
            m_oValidationErrorManager = null;
            m_bIsErrorVerified = false;

            // Sizes start as the text 0.0f and specs as empty strings until they are set.
            m_sLineSize = "0.0f";
            m_sAssetSize = "0.0f";

            m_strLineSpec = "";
            m_strAssetSpec = "";

            m_offsetToTarget = 0.0f;
            m_bUsePoint = false;
            // Default allowed actions are 0x0001 | 0x0002 | 0x0010 = 0x0013, so unassigned, ignore
            // and fix are offered while erase and classify are not.
            ActionFlags = (int)(ValidationAction.ActionCode.kUnassigned | ValidationAction.ActionCode.kIgnore | ValidationAction.ActionCode.kFix);

            ActionHelperString = string.Empty;
            FixedActionDisplayString = string.Empty;
            FixErrorInheritProperty = string.Empty;
        }
        /// <summary>
        /// Returns 0 only for an equal error and -1 otherwise, including for null, so it tests
        /// equality and gives no ordering.
        /// </summary>
        public int CompareTo(ValidationError oError)
        {
            if (oError == null)
                return -1;

            // Issue ids are compared by count plus one-way containment: {A, B} against {B, A}
            // matches, so the order of the ids does not matter.
            if (CodeString == oError.CodeString &&
                m_PpObjId.Equals(oError.ObjectId) &&
                m_point == oError.Point &&
                m_issuePpObjIds.Count == oError.IssueObjectIds.Count)
            {
                bool bIssueObjIdMismatch = false;
                foreach (PpObjectId id in m_issuePpObjIds)
                {
                    if (!oError.IssueObjectIds.Contains(id))
                    {
                        bIssueObjIdMismatch = true;
                        break;
                    }
                }
                if (bIssueObjIdMismatch == false)
                    return 0;
            }
            return -1;
        }
        /// <summary>
        /// LinkedList Contains and Find call this through IEquatable, so it decides what
        /// AddUniqueError treats as a duplicate.
        /// </summary>
        public bool Equals(ValidationError oError)
        {
            return (CompareTo(oError) == 0);
        }
        /// <summary>
        /// The JsonIgnore properties are not written by Save, so after Load they hold their
        /// constructor defaults.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public string LineSize
        {
            get { return m_sLineSize; }
            set { m_sLineSize = value; }
        }
        [System.Text.Json.Serialization.JsonIgnore]
        public string AssetSize
        {
            get { return m_sAssetSize; }
            set { m_sAssetSize = value; }
        }
        [System.Text.Json.Serialization.JsonIgnore]
        public string LineSpec
        {
            get { return m_strLineSpec; }
            set { m_strLineSpec = value; }
        }
        [System.Text.Json.Serialization.JsonIgnore]
        public string AssetSpec
        {
            get { return m_strAssetSpec; }
            set { m_strAssetSpec = value; }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        public float OffsetToTarget
        {
            get { return m_offsetToTarget; }
            set { m_offsetToTarget = value; }
        }

        /// <summary>
        /// Kept out of JSON because the manager holds this error, and writing the back reference
        /// would form a cycle; Load sets it again after reading.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public ValidationErrorManager Parent
        {
            get { return m_oValidationErrorManager; }
            set { m_oValidationErrorManager = value; }
        }
        /// <summary>
        /// Set to true by AddUniqueError on whichever instance stays in the list, new or existing.
        /// </summary>
        public bool IsErrorVerified
        {
            get { return m_bIsErrorVerified; }
            set { m_bIsErrorVerified = value; }
        }
        public string CodeString { get; set; }
        public ErrorStatus Status
        {
            get { return m_errorStatus; }
            set { m_errorStatus = value; }
        }
        public PpObjectId ObjectId
        {
            get { return m_PpObjId; }
            set { m_PpObjId = value; }
        }

        /// <summary>
        /// Any assignment, including one made while reading JSON, also turns UsePoint on, and
        /// nothing turns it off again.
        /// </summary>
        public Point3d Point
        {
            get { return m_point; }
            set { m_point = value; m_bUsePoint = true; }
        }
        [System.Text.Json.Serialization.JsonIgnore]
        public bool UsePoint
        {
            get { return m_bUsePoint; }
        }
        /// <summary>
        /// Assigning null stores an empty list, so CompareTo can always read Count.
        /// </summary>
        public System.Collections.Generic.LinkedList<PpObjectId> IssueObjectIds
        {
            get { return m_issuePpObjIds; }
            set { m_issuePpObjIds = value ?? new System.Collections.Generic.LinkedList<PpObjectId>(); }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        public string DisplayName
        {
            get { return m_strDisplay; }
            set { m_strDisplay = value; }
        }
        [System.Text.Json.Serialization.JsonIgnore]
        public string ActionHelperString { get; set; }
        [System.Text.Json.Serialization.JsonIgnore]
        public int ActionFlags { get; set; }
        [System.Text.Json.Serialization.JsonIgnore]
        public string FixedActionDisplayString { get; set; }
        [System.Text.Json.Serialization.JsonIgnore]
        public string FixErrorInheritProperty { get; set; }

        #region ValidationError Member Implementations

        public bool IsIgnored
        {
            get
            {
                return Status == ValidationError.ErrorStatus.kIgnored ? true : false;
            }
        }
        /// <summary>
        /// Virtual with no logic here; JsonIgnore keeps it out of the saved file.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public virtual int SubActionFlags { get; set; }

        #endregion
    }

    /// <summary>
    /// Owns the error list for a drawing and its .pnperrors file; each error it adds or loads
    /// points back to the manager through Parent.
    /// </summary>
    public class ValidationErrorManager
    {
        private LinkedList<ValidationError> m_oErrors;

        public ValidationErrorManager()
        {
            m_oErrors = new LinkedList<ValidationError>();
        }
        public LinkedList<ValidationError> Errors
        {
            get { return m_oErrors; }
            // A null assignment becomes an empty list, so the add and save paths never see null.
            set { m_oErrors = value ?? new LinkedList<ValidationError>(); }
        }
        /// <summary>
        /// Adds the error only if no equal one is present; otherwise the stored instance is kept
        /// and the new one gets no Parent. Either way the kept instance is marked verified and the
        /// method returns true. It returns false only when one of the two caught exceptions occurs.
        /// </summary>
        public bool AddUniqueError(ValidationError oError)
        {
            try
            {
                ValidationError resultError = null;
                if (!m_oErrors.Contains(oError))
                {
                    m_oErrors.AddLast(oError);
                    oError.Parent = this;

                    resultError = oError;
                }
                else
                {
                    // Find returns the first node equal to oError, which is the instance already
                    // in the list.
                    resultError = m_oErrors.Find(oError).Value;
                }
                resultError.IsErrorVerified = true;
            }
            catch (ArgumentNullException e)
            {
                return false;
            }
            catch (InvalidOperationException e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when the drawing has no errors file or when reading it fails, since every
        /// deserialization exception is swallowed. An exception from opening the file is outside
        /// the try and reaches the caller.
        /// </summary>
        public static ValidationErrorManager Load(PnPProjectDrawing ppdwg)
        {
            string strErrorFileName = GetPnPErrorsFileName(ppdwg);
            if (!File.Exists(strErrorFileName))
                return null;

            ValidationErrorManager oValidationErrorManager = null;
            FileStream fs = new FileStream(strErrorFileName, FileMode.Open);
            try
            {
                // Case-insensitive names let files whose property casing differs from the C# names
                // still load; the PpObjectId converter is needed because ObjectId and
                // IssueObjectIds hold that type.
                var options = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                };
                options.Converters.Add(new PpObjectIdJsonConverter());

                oValidationErrorManager = JsonSerializer.Deserialize<ValidationErrorManager>(fs, options);
                if (oValidationErrorManager != null && oValidationErrorManager.Errors != null)
                {
                    // Parent is not stored in the file, so each loaded error is linked back to
                    // this manager here.
                    foreach (ValidationError error in oValidationErrorManager.Errors)
                    {
                        error.Parent = oValidationErrorManager;
                    }
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                // Closed in finally whether or not deserialization succeeded.
                fs.Close();
            }
            return oValidationErrorManager;

        }
        /// <summary>
        /// Writes the manager and its errors as indented JSON to the drawing's .pnperrors file, and
        /// returns false if serialization throws.
        /// </summary>
        public bool Save(Autodesk.ProcessPower.ProjectManager.PnPProjectDrawing ppdwg)
        {
            string strErrorFileName = GetPnPErrorsFileName(ppdwg);

            bool bSuccess = true;
            // FileMode.Create truncates an existing file when it is opened, before serialization
            // starts.
            FileStream fs = new FileStream(strErrorFileName, FileMode.Create);
            try
            {
                var options = new JsonSerializerOptions
                {
                    WriteIndented = true,
                };
                options.Converters.Add(new PpObjectIdJsonConverter());

                JsonSerializer.Serialize(fs, this, options);
            }
            catch (Exception e)
            {
                bSuccess = false;
            }
            finally
            {
                fs.Close();
            }
            return bSuccess;
        }

        /// <summary>
        /// Maps each status to its matching action code; an undefined value falls back to
        /// kUnassigned.
        /// </summary>
        public static ValidationAction.ActionCode GetCorrespondingActionCode(ValidationError.ErrorStatus oStatus)
        {
            switch (oStatus)
            {
                case ValidationError.ErrorStatus.kUnassigned:
                    return ValidationAction.ActionCode.kUnassigned;
                case ValidationError.ErrorStatus.kIgnored:
                    return ValidationAction.ActionCode.kIgnore;
                case ValidationError.ErrorStatus.kFixed:
                    return ValidationAction.ActionCode.kFix;
                case ValidationError.ErrorStatus.kErased:
                    return ValidationAction.ActionCode.kErase;
                case ValidationError.ErrorStatus.kClassified:
                    return ValidationAction.ActionCode.kClassify;
            }
            return ValidationAction.ActionCode.kUnassigned;
        }
        /// <summary>
        /// Inverse of GetCorrespondingActionCode. A mask such as kIgnore | kFix (0x0012) matches no
        /// case and gives kUnassigned.
        /// </summary>
        public static ValidationError.ErrorStatus GetCorrespondingErrorStatus(ValidationAction.ActionCode oActionCode)
        {
            switch (oActionCode)
            {
                case ValidationAction.ActionCode.kUnassigned:
                    return ValidationError.ErrorStatus.kUnassigned;
                case ValidationAction.ActionCode.kIgnore:
                    return ValidationError.ErrorStatus.kIgnored;
                case ValidationAction.ActionCode.kFix:
                    return ValidationError.ErrorStatus.kFixed;
                case ValidationAction.ActionCode.kErase:
                    return ValidationError.ErrorStatus.kErased;
                case ValidationAction.ActionCode.kClassify:
                    return ValidationError.ErrorStatus.kClassified;
            }
            return ValidationError.ErrorStatus.kUnassigned;
        }
        /// <summary>
        /// Builds the path from the drawing's file name and the project XML file's folder: Pump.dwg
        /// gives Pump.pnperrors in the folder that holds the project XML, wherever the drawing
        /// itself is stored.
        /// </summary>
        private static string GetPnPErrorsFileName(PnPProjectDrawing ppdwg)
        {
            string strErrorFileName = Path.GetFileNameWithoutExtension(ppdwg.ResolvedFilePath) + ".pnperrors";
            return Path.Combine(Path.GetDirectoryName(ppdwg.OwnerProject.ProjectXmlFile), strErrorFileName);
        }
    }

    /// <summary>
    /// Reads and writes PpObjectId as a JSON object with DwgId, dbHandle, SubIndex and IsNull
    /// members.
    /// </summary>
    internal sealed class PpObjectIdJsonConverter : JsonConverter<PpObjectId>
    {
        public override PpObjectId Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // A JSON null gives PpObjectId.Null; any other token that does not start an object is
            // rejected.
            if (reader.TokenType == JsonTokenType.Null)
                return PpObjectId.Null;

            if (reader.TokenType != JsonTokenType.StartObject)
                throw new JsonException();

            // Members that are missing or not numbers keep these zeros: {"DwgId":"7"} still counts
            // as having a DwgId but yields 0.
            int dwgId = 0;
            int subIndex = 0;
            long dbHandle = 0;
            bool hasDwgId = false;
            bool hasDbHandle = false;

            // The loop ends on the object's EndObject token, which is where System.Text.Json
            // expects a converter to leave the reader.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                    break;

                if (reader.TokenType != JsonTokenType.PropertyName)
                    continue;

                // Names are matched exactly, so PropertyNameCaseInsensitive in Load does not apply
                // to these members.
                string propName = reader.GetString();
                if (!reader.Read())
                    break;

                switch (propName)
                {
                    case "DwgId":
                        dwgId = reader.TokenType == JsonTokenType.Number ? reader.GetInt32() : 0;
                        hasDwgId = true;
                        break;

                    // Accepts the handle as a number or as a numeric string; a string that does
                    // not parse leaves it 0 but still marks it present.
                    case "dbHandle":
                        if (reader.TokenType == JsonTokenType.Number)
                            dbHandle = reader.GetInt64();
                        else if (reader.TokenType == JsonTokenType.String && long.TryParse(reader.GetString(), out long parsed))
                            dbHandle = parsed;
                        hasDbHandle = true;
                        break;

                    case "SubIndex":
                        subIndex = reader.TokenType == JsonTokenType.Number ? reader.GetInt32() : 0;
                        break;

                    // IsNull decides the result only when it comes before both DwgId and dbHandle.
                    // Write emits it last, so for data written here the id is rebuilt from its
                    // numbers.
                    case "IsNull":
                        if (reader.TokenType == JsonTokenType.True && hasDwgId == false && hasDbHandle == false)
                            return PpObjectId.Null;

                        break;

                    default:
                        continue;
                }
            }

            // An object with neither DwgId nor dbHandle is treated as the null id.
            if (hasDwgId == false && hasDbHandle == false)
                return PpObjectId.Null;

            // Tries the constructor with a sub-index first, then the one without, and falls back
            // to PpObjectId.Null if both throw.
            try
            {
                return new PpObjectId(dwgId, dbHandle, subIndex);
            }
            catch
            {
                try
                {
                    return new PpObjectId(dwgId, dbHandle);
                }
                catch
                {
                    return PpObjectId.Null;
                }
            }
        }

        public override void Write(
            Utf8JsonWriter writer,
            PpObjectId value,
            JsonSerializerOptions options)
        {
            // Always writes all four members in this order, with dbHandle as a number, which Read
            // accepts directly.
            writer.WriteStartObject();
            writer.WriteNumber("DwgId", value.DwgId);
            writer.WriteNumber("dbHandle", value.dbHandle);
            writer.WriteNumber("SubIndex", value.SubIndex);
            writer.WriteBoolean("IsNull", value.IsNull);
            writer.WriteEndObject();
        }
    }
}
