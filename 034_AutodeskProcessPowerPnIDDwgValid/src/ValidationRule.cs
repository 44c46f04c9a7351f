/*
 * Base class for validation rules whose enabled flag is stored in a Plant project part, keyed by a
 * guid, rather than on the rule object. Subclasses implement the two current-project accessors.
 * The protected helpers let them read or write the flag in the "Piping" or "PnId" part. Both
 * private helpers resolve the part through PlantApplication.ProjectPart and check that it is
 * loaded, so a missing or unloaded part reads as disabled and a write to it is silently dropped.
 */
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.Validation;
using Autodesk.ProcessPower.ProjectManager;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public abstract class ValidationRule : AcPpValidationRule
    {
        protected bool GetEnabledFromPipingPart(string guid)
        {
            return GetEnabledFromProjectPart("Piping", guid);
        }

        protected bool GetEnabledFromPnIDPart(string guid)
        {
            return GetEnabledFromProjectPart("PnId", guid);
        }

        /// <summary>
        /// Returns false both for a disabled rule and for a part that is absent or not loaded, so a
        /// caller cannot tell these two cases apart.
        /// </summary>
        private bool GetEnabledFromProjectPart(string partName, string guid)
        {
            Project plantProj = PlantApplication.ProjectPart(partName);

            if (plantProj == null || !plantProj.Isloaded())
                return false;

            return plantProj.GetReportErrorStateString(guid);
        }

        protected void SetEnabledToPipingPart(string guid, bool value)
        {
            SetEnabledToProjectPart("Piping", guid, value);
        }

        protected void SetEnabledToPnIDPart(string guid, bool value)
        {
            SetEnabledToProjectPart("PnId", guid, value);
        }

        private void SetEnabledToProjectPart(string partName, string guid, bool value)
        {
            Project plantProj = PlantApplication.ProjectPart(partName);

            if (plantProj == null || !plantProj.Isloaded())
                return;

            plantProj.SetReportErrorStateString(guid, value);
        }

        public abstract bool GetEnabledFromCurrentProject();
        public abstract void SetEnabledToCurrentProject(bool value);

        /// <summary>
        /// Only sets the inherited Description, Guid and Name; no project part is read or written
        /// until one of the getters or setters runs.
        /// </summary>
        public ValidationRule(string description, string guid, string name)
        {
            this.Description = description;
            this.Guid = guid;
            this.Name = name;
        }

        private static StringCollection legacyPnIDRESNames = new StringCollection()
        { "allEntities", "annotation", "apparentConnection", "block", "circle", "flowDirectionConflict",
            "line", "nonTerminatingLine", "orphanedAnnotation", "polyline", "sizeMismatch", "specMismatch",
            "unresolvedOffPageArrow", "flippedReducer", "nonReducingReducer"};
    }
}
