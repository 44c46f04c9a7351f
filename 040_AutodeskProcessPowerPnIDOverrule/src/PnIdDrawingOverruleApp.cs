using System;

using AcRuntime = Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDOverrule
{
	/// <summary>
	/// Extension application for PnPIDDrawingOverrule (Object Enabler)
	/// </summary>
	public class PnIdDrawingOverruleApp : AcRuntime.IExtensionApplication
	{
		/// <summary>
		/// Static, so one overrule is registered per session; null means none is registered.
		/// </summary>
		private static PnIdDrawingOverrule m_drawingOverrule = null;

		#region IExtensionApplication Members
		public void Initialize()
		{
			AddDrawingOverrule();
		}

		public void Terminate()
		{
			RemoveDrawingOverrule();
		}

		#endregion

		/// <summary>
		/// Connects the overrule to the class.
		/// </summary>
		private void AddDrawingOverrule()
		{
			if (m_drawingOverrule == null)
			{
				// Create overrule instance
				m_drawingOverrule = new PnIdDrawingOverrule();
				// The filter is set before registration so the overrule never runs unfiltered.
				m_drawingOverrule.SetCustomFilter();
				// AddOverrule accepts only objects with type derived from Entity
				PnIdDrawingOverrule overruleInstance = m_drawingOverrule;
				AcRuntime.Overrule.AddOverrule(
					AcRuntime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Entity)),
					overruleInstance,
					true);
			}
			// Overruling is a global switch shared by every overrule in the session, so it is set
			// on every load even when the instance already exists.
			AcRuntime.Overrule.Overruling = true;            
		}
		
		/// <summary>
		/// Disconnects the overrule from the class and deletes instance.
		/// </summary>
		private void RemoveDrawingOverrule()
		{
			if (null != m_drawingOverrule)
			{
				PnIdDrawingOverrule overruleInstance = m_drawingOverrule;
				AcRuntime.Overrule.RemoveOverrule(
					AcRuntime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Entity)),
					overruleInstance);
				// Clearing the field lets a later load register a fresh instance.
				m_drawingOverrule = null;
			}
			// Turning the global switch off disables every registered overrule in the session, not
			// only this one.
			AcRuntime.Overrule.Overruling = false;
		}
	}
}
