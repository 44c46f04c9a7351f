using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    #region BaseValidationError

    /// <summary>
    /// BaseValidationError 
    /// </summary>
    /// <remarks>
    /// This abstract class has the basic functionalities for all the derived classes. And within the
    /// validation framework, all the IPPValidationError objects derive from this.
    /// </remarks>
    public abstract class BaseValidationError : IAcPpValidationError
    {
        /// <summary>
        /// BaseValidationError Constructor
        /// </summary>
        /// <remarks>
        /// If the derived class doesn't provide any constructor, this one will use. Its default constructor is the constructor below.
        /// The Guid is derived from the object's type name and a new GUID.
        /// </remarks>
        public BaseValidationError() 
        {
            // Empty means no group has been assigned, so GroupRuleGuid falls back to RuleGuid
            // until a setter stores a value.
            m_groupGuid = string.Empty;
            m_named = new AcPpValidationNamedItem();
            m_ruleGuid = new AcPpValidationNonEmptyString();
            m_validationError = new ValidationError();

            // The code string is the runtime type's full name, so every error of one derived class
            // shares a code.
            m_validationError.CodeString = GetType().FullName;
            // The Guid is the runtime type name, a dot, then a fresh GUID. Two errors of the same
            // type still get different Guids, e.g. "MyNamespace.MyError.<new guid>".
            this.Guid = string.Format("{0}.{1}", GetType().ToString(), System.Guid.NewGuid());
        }

        /// <summary>
        /// BaseValidationError alternate Constructor
        /// </summary>
        /// <param name="name">Name of the related Rule</param>
        /// <param name="description">Description of this error</param>
        /// <param name="ruleGuid">GUID of the related Rule</param>
        /// <remarks>If the derived class decide to provides constructors, this is the recommended one to provide. The designer can get defaults from the default constructor.</remarks>
        public BaseValidationError(string name, string description, string ruleGuid): this()
        {
            // This runs after this(), so these arguments overwrite the defaults set above. Guid
            // and CodeString keep their generated values.
            this.Description = description;
            this.Name = name;
            this.RuleGuid = ruleGuid;
        }

        /// <summary>
        /// Gets or sets the set of possible flags to indicate what
        /// types of Fixup Options are available to the user.
        /// </summary>
        public int ActionFlags
        {
            // Every property backed by m_validationError reads and writes that one object, which
            // GetValidationError hands out directly.
            get { return m_validationError.ActionFlags; }
            set { m_validationError.ActionFlags = value; }
        }

        /// <summary>
        /// sets the first parameter in the sentence describing the consequence of a fixup.
        /// </summary>
        public string ActionHelperString
        {
            // This is write-only here. The stored value can only be read back through
            // GetValidationError().
            set { m_validationError.ActionHelperString = value; }
        }

        /// <summary>
        /// Gets/sets the Asset Size
        /// </summary>
        public string AssetSize
        {
            get { return m_validationError.AssetSize; }
            set { m_validationError.AssetSize = value; }
        }

        /// <summary>
        /// Gets/sets the Asset Spec
        /// </summary>
        public string AssetSpec
        {
            get { return m_validationError.AssetSpec; }
            set { m_validationError.AssetSpec = value; }
        }


        /// <summary>
        /// Gets or sets the description of this error
        /// </summary>
        public string Description
        {
            get { return m_named.Description; }
            set { m_named.Description = value; }
        }

        /// <summary>
        /// Gets/sets the DisplayName
        /// </summary>
        public string DisplayName
        {
            get { return m_validationError.DisplayName; }
            set { m_validationError.DisplayName = value; }
        }


        /// <summary>
        /// Sets the message to indicate what action has been taken to fix the error.
        /// </summary>
        public string FixedActionDisplayString
        {
            set { m_validationError.FixedActionDisplayString = value; }
        }

        /// <summary>
        /// Sets the property to inherit when fixing the error.
        /// </summary>
        public string FixErrorInheritProperty
        {
            set { m_validationError.FixErrorInheritProperty = value; }
        }


        /// <summary>
        /// Gets or sets the error group guid
        /// </summary>
        public string GroupRuleGuid
        {
            get
            {
                // A group guid is stored only through the setter below, so an unset group reports
                // the error's own rule guid.
                return (m_groupGuid.Length == 0) ? RuleGuid : m_groupGuid;
            }
            set
            {
                // The value passes through AcPpValidationNonEmptyString under the name
                // "GroupRuleGuid", and only what GetValue returns is kept. The same handling
                // applies to RuleGuid.
                AcPpValidationNonEmptyString acValue = new AcPpValidationNonEmptyString();
                acValue.SetValue(this, "GroupRuleGuid", value);
                m_groupGuid = acValue.GetValue(this, "GroupRuleGuid");
            }
        }

        /// <summary>
        /// Gets or sets the GUID of this dynamic validation error
        /// </summary>
        public string Guid
        {
            get { return m_named.Guid; }
            set { m_named.Guid = value; }
        }

        /// <summary>
        /// indicated to process whether the error is ignored or deleted.
        /// </summary>
        public bool IsIgnored
        {
            // This is read-only here. The ignored state lives on the wrapped ValidationError.
            get { return m_validationError.IsIgnored; }
        }

        /// <summary>
        /// all the pid objects related to this error.
        /// </summary>
        public LinkedList<PpObjectId> IssueObjectIds
        {
            get { return m_validationError.IssueObjectIds; }
        }

        /// <summary>
        /// Gets/sets the Line Size
        /// </summary>
        public string LineSize
        {
            get { return m_validationError.LineSize; }
            set { m_validationError.LineSize = value; }
        }

        /// <summary>
        /// Gets/sets the Line Spec
        /// </summary>
        public string LineSpec
        {
            get { return m_validationError.LineSpec; }
            set { m_validationError.LineSpec = value; }
        }


        /// <summary>
        /// Gets or sets the name of this error
        /// </summary>
        public string Name
        {
            get { return m_named.Name; }
            set { m_named.Name = value; }
        }

        /// <summary>
        /// Gets/sets the Object Id
        /// </summary>
        public PpObjectId ObjectId
        {
            get { return m_validationError.ObjectId; }
            set { m_validationError.ObjectId = value; }
        }

        /// <summary>
        /// Gets/sets the Offset to Target
        /// </summary>
        public float OffsetToTarget
        {
            get { return m_validationError.OffsetToTarget; }
            set { m_validationError.OffsetToTarget = value; }
        }

        /// <summary>
        /// Gets or sets the point of the error for navigation, given if Point member is valid.
        /// </summary>
        public Point3d Point
        {
            get { return m_validationError.Point; }
            set { m_validationError.Point = value; }
        }


        /// <summary>
        /// Gets or sets the GUID of the associated Rule
        /// </summary>
        public string RuleGuid
        {
            // Both get and set go through the AcPpValidationNonEmptyString wrapper, keyed by this
            // instance and the property name.
            get { return m_ruleGuid.GetValue(this, "RuleGuid"); }
            set { m_ruleGuid.SetValue(this, "RuleGuid", value); }
        }

        /// <summary>
        /// Gets/sets the Status
        /// </summary>
        public ValidationError.ErrorStatus Status
        {
            get { return m_validationError.Status; }
            set { m_validationError.Status = value; }
        }

        /// <summary>
        /// indicated how the error's data is valid (point or 3d object) 
        /// </summary>
        public bool UsePoint
        {
            get { return m_validationError.UsePoint; }
        }

        /// <summary>
        /// This returns the wrapped object itself, so changes made through it show up in the
        /// forwarding properties of this error.
        /// </summary>
        public ValidationError GetValidationError()
        {
            return m_validationError;
        }

        /// <summary>
        /// gets a collection of ValidationDetail objects.
        /// </summary>
        /// <param name="details">the list collecting all the ValidationDetail objects.</param>
        /// <returns>true if any detail was collected</returns>
        public bool TryGetDetails(LinkedList<ValidationDetail> details)
        {
            // Details is read once, so an override that builds a new list on each access is
            // evaluated only once per call.
            var vargs = Details;
            // A null Details leaves the caller's list untouched and reports nothing collected.
            if (vargs == null)
                return false;
            // Details are appended after whatever the caller's list already holds. Existing
            // entries are kept.
            foreach (ValidationDetail detail in vargs)
                details.AddLast(detail);
            // A non-null but empty Details also returns false.
            return vargs.Count > 0;
        }

        #region members
        /// <summary>
        /// gets the collection of ValidationDetail objects. 
        /// </summary>
        public abstract LinkedList<ValidationDetail> Details
        {
            get;
        }

        private ValidationError m_validationError;
        private string m_groupGuid;
        private AcPpValidationNamedItem m_named;
        private AcPpValidationNonEmptyString m_ruleGuid;
        #endregion
    }
    #endregion
}
