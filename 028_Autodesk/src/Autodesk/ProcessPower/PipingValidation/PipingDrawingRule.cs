/*
 * Defines three piping drawing checks, each as a rule and an error class: disconnected parts,
 * property mismatches and placeholders. Each rule and error class returns a fixed identifier
 * string from a static ConstGuid that hides the base class's method. The shared rule base stores
 * its enabled switch through GetEnabledFromPipingPart and SetEnabledToPipingPart, keyed by the
 * rule's Guid. Each error builds a fresh one-entry list of resource text every time its Details
 * property is read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.ProcessPower.PnP3dPipeData;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dPipe;
using Autodesk.ProcessPower.ConnectionGraph;

using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.Validation;
using Autodesk.AutoCAD.EditorInput;


namespace Autodesk.ProcessPower.PipingValidation
{
    /// <summary>
    ///  P&amp;ID piping drawing rule base class
    /// </summary>
    abstract class PipingDrawingRule : DrawingRule, IAcPpDrawingValidationRule
    {
        public PipingDrawingRule(string desc, string guid, string name)
            : base(desc, guid, name) { }

        /// <summary>
        /// Returns the enabled switch from the current project.
        /// </summary>
        /// <returns>The enabled switch.</returns>
        public override bool GetEnabledFromCurrentProject()
        {
            // The rule's Guid is the lookup key, so rules with the same identifier share one
            // switch.
            return GetEnabledFromPipingPart(Guid);
        }

        /// <summary>
        /// Sets the enabled switch to the current project.
        /// </summary>
        /// <param name="value">The enabled switch.</param>        
        public override void SetEnabledToCurrentProject(bool value)
        {
            SetEnabledToPipingPart(Guid, value);
        }

        /// <summary>
        /// Reads the first eight bytes at the native id as a long and wraps that value as the new
        /// ObjectId's handle; the pointer must be non-null and point to a readable id.
        /// </summary>
        protected unsafe static ObjectId AcDbObjectIdToObjectId(AcDbObjectId * objId)
        {
            ObjectId objectId;
            IntPtr pObjId = new IntPtr(*(long*)objId);
            objectId = new ObjectId(pObjId);
            return objectId;
        }
    }

    internal class DisconnectedError : DrawingError
    {
        /// <summary>
        /// Static methods cannot be overridden, so which string comes back depends on the class
        /// name the call is written against, not on any instance.
        /// </summary>
        public new static string ConstGuid()
        {
            return "Piping.DisconnectedError.Guid";
        }

        /// <summary>
        /// A new list is built on each read, so a caller changing the returned list does not affect
        /// later reads.
        /// </summary>
        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                ValidationDetail detail;
                LinkedList<ValidationDetail> data = new LinkedList<ValidationDetail>();

                detail = new ValidationDetail();
                detail.Field = ResourceReader.GetString("TXT_DISCONNECTED_FIELD");
                detail.Value = ResourceReader.GetString("TXT_DISCONNECTED_VALUE");
                detail.HelperString = ResourceReader.GetString("TXT_DISCONNECTED_HELPER");
                data.AddLast(detail);

                return data;
            }
        }
    }

    /// <summary>
    /// Adds only its identifier string; the enabled switch handling comes from PipingDrawingRule.
    /// </summary>
    internal class DisconnectedRule : PipingDrawingRule
    {
        public new static string ConstGuid()
        {
            return "Piping.DisconnectedRule.Guid";
        }
    }

    internal class PropertyMismatchError : DrawingError
    {
        public new static string ConstGuid()
        {
            return "Piping.PropertyMismatchError.Guid";
        }

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                ValidationDetail detail;
                LinkedList<ValidationDetail> data = new LinkedList<ValidationDetail>();

                detail = new ValidationDetail();
                detail.Field = ResourceReader.GetString("TXT_DISCONNECTED_FIELD");
                detail.Value = ResourceReader.GetString("TXT_MISMATCH_VALUE");
                detail.HelperString = ResourceReader.GetString("TXT_MISMATCH_HELPER");
                data.AddLast(detail);

                return data;
            }
        }
    }

    internal class PropertyMismatchRule : PipingDrawingRule
    {
        public new static string ConstGuid()
        {
            return "Piping.PropertyMismatchRule.Guid";
        }
    }
    internal class PlaceholderError : DrawingError
    {
        public new static string ConstGuid()
        {
            return "Piping.PlaceholderError.Guid";
        }

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                ValidationDetail detail;
                LinkedList<ValidationDetail> data = new LinkedList<ValidationDetail>();

                detail = new ValidationDetail();
                // As in the other two errors, the field label comes from TXT_DISCONNECTED_FIELD;
                // only the value and helper text differ.
                detail.Field = ResourceReader.GetString("TXT_DISCONNECTED_FIELD");
                detail.Value = ResourceReader.GetString("TXT_PLACEHOLDER_VALUE");
                detail.HelperString = ResourceReader.GetString("TXT_PLACEHOLDER_HELPER");
                data.AddLast(detail);

                return data;
            }
        }
    }

    internal class PlaceholderRule : PipingDrawingRule
    {
        public new static string ConstGuid()
        {
            return "Piping.PlaceholderRule.Guid";
        }
    }
}
