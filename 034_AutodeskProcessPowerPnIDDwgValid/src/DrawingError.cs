/*
 * Abstract validation error that pairs the base name, description and rule id with the identifier
 * of the drawing that holds the error, which is exposed read-only.
 */
using System;

using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
	public abstract class DrawingError : BaseValidationError, IAcPpDrawingValidationError
    {
        public DrawingError(string name, string description, string ruleGuid, string drawingGuid) : base(name, description, ruleGuid)
        {
            // Assigned only here, so DrawingGuid never changes after construction.
            m_drawingGuid = drawingGuid;
        }

        #region IAcPpDrawingValidationError Members

        /// <summary>
        /// Guid or unique Id of the containing drawing
        /// </summary>
        public string DrawingGuid
        {
            get { return m_drawingGuid; }
        }
        private string m_drawingGuid;

        #endregion
    }
}
