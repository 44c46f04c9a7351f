/*
 * Keeps a snapshot of the validation manager's errors together with the file name of the project
 * they came from, so a later run can be compared with it. SetHistoryFromCurrent takes the
 * snapshot. CurrentHasSameErrors compares the manager's present errors with the snapshot drawing
 * by drawing. IsMatchingCurrentProject reports whether the snapshot belongs to the loaded project.
 */
using System;

using Autodesk.ProcessPower.Validation; 

using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    class ValidationErrorHistory
    {
        /// <summary>
        /// A separate collection, refilled from the manager only by SetHistoryFromCurrent and
        /// emptied by Clear.
        /// </summary>
        private AcPpValidationErrorCollection m_errors;
        /// <summary>
        /// Empty means no snapshot, and IsMatchingCurrentProject then returns false.
        /// </summary>
        private string m_pfn;
        private AcPpValidationManager m_vmgr;

        public ValidationErrorHistory(AcPpValidationManager vmgr)
        {
            m_errors = new AcPpValidationErrorCollection();
            m_pfn = string.Empty;
            m_vmgr = vmgr;
        }
        public bool IsMatchingCurrentProject
        {
            get
            {
                if (m_pfn.Length == 0) return false;
                string curPrjPath = GetCurrentProjectFileName();
                // The comparison ignores letter case under the invariant culture, so paths that
                // differ only in case match.
                return System.StringComparer.InvariantCultureIgnoreCase.Equals(m_pfn, curPrjPath);
            }
        } //end IsMatchingCurrentProject

        public string  ProjectFileName
        {
            get {return m_pfn;}
        }

        public void Clear()
        {
            m_errors.Clear();
            m_pfn = string.Empty;
        } //end Clear

        public bool CurrentHasSameErrors()
        {
            AcPpValidationErrorCollection newErrors = m_vmgr.Errors;
            AcPpValidationErrorCollection preErors = m_errors;
            System.Collections.Specialized.StringCollection currentGuids = newErrors.DrawingGuids;
            System.Collections.Specialized.StringCollection previousGuids = preErors.DrawingGuids;

            // The drawing sets must match: the same count, and every current GUID present in the
            // previous set. Previous {A, B} against current {A, C} fails on C.
            if(currentGuids.Count != previousGuids.Count ) return false;

            foreach(string df in currentGuids)
            {
                if(!previousGuids.Contains(df)) return false;


                // Once the drawing sets match, the errors of each drawing are compared in turn.
                if(!GetTargetRuleGuidsHasSameErrors(df, preErors, newErrors)) return false;

            }

            return true;
        } //end CurrentHasSameErrors

        public static bool GetTargetRuleGuidsHasSameErrors(string guid, AcPpValidationErrorCollection previous, AcPpValidationErrorCollection current)
        {

            AcPpValidationErrorCollection preErrs = previous.GetDrawingErrors(guid);
            AcPpValidationErrorCollection newErrs = current.GetDrawingErrors(guid);

            // Unequal counts end the check at once, before any pairwise matching.
            if(preErrs.Count != newErrs.Count) return false;

            bool bRetVal = true;
            foreach(IAcPpValidationError ia1 in preErrs)
            {
                bool bFound = false;
                ValidationError ve1 = (ia1 as BaseValidationError).GetValidationError();
                foreach(IAcPpValidationError ia2 in newErrs)
                {
                    ValidationError ve2 = (ia2 as BaseValidationError).GetValidationError();
                    // Matches use ValidationError.Equals, and a matched error is not removed.
                    // Previous {X, X} against current {X, Y} therefore counts as the same errors.
                    if(ve1.Equals(ve2))
                    {
                        bFound = true;
                        break;
                    }
                }

                if(!bFound)
                {
                    bRetVal = false;
                    break;
                }

            } 

            return bRetVal;
        } //end GetTargetRuleGuidsHasSameErrors

        /// <summary>
        /// Records the current project file name and replaces the stored errors with the manager's
        /// present errors.
        /// </summary>
        public void SetHistoryFromCurrent()
        {
            m_pfn = GetCurrentProjectFileName();
            m_errors.Clear();
            foreach(IAcPpValidationError error in m_vmgr.Errors)
            {
                m_errors.Add(error);
            }
        } //end SetHistory

        private string GetCurrentProjectFileName()
        {
            // Stays empty when no project is loaded, so a snapshot taken then never matches,
            // because an empty stored name makes IsMatchingCurrentProject false.
            string strPath = string.Empty;
            PlantProject prj = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject;
            if(prj != null) strPath = prj.FileName;

            return strPath;
        } //end GetCurrentProjectFileName

    } //end ValidationErrorHistory
}
