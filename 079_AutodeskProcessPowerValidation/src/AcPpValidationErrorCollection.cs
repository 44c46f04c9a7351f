/*
 * Keeps validation errors by Guid and, for errors that belong to a drawing, an index from each
 * drawing Guid to the Guids of that drawing's errors. The base collection's Add, Remove and Clear
 * call the After hooks here, and those hooks keep the index and the drawing list in step.
 * GetDrawingErrors reads the index back out into a new collection.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Validation
{
	public sealed class AcPpValidationErrorCollection : AcPpValidationGuidCollection<IAcPpValidationError>
	{
		/// <summary>
		/// Drawing Guids in the order each drawing's first error arrived; a drawing stays listed
		/// only while it has at least one error in the collection.
		/// </summary>
		StringCollection m_drawingGuids;
		/// <summary>
		/// Maps a drawing Guid, matched exactly as stored, to the Guids of its errors in insertion
		/// order.
		/// </summary>
		Dictionary<String, StringCollection> m_drawingMap;

		public AcPpValidationErrorCollection()
		{
			m_drawingGuids = new StringCollection();
			m_drawingMap = new Dictionary<String, StringCollection>();

		}

		public StringCollection DrawingGuids
		{
			get { return m_drawingGuids; }
		}

		/// <summary>
		/// Does a linear scan with case-insensitive matching; an empty collection returns false.
		/// </summary>
		public Boolean ContainsRuleGuid(String guid)
		{
			foreach (IAcPpValidationError error in this)
			{
				if (AcPpValidationGuid.EqualStrings( error.RuleGuid, guid))
				{
					return true;

				}

			}

			return false;

		}

		/// <summary>
		/// Looks up each indexed error Guid in this collection and adds that error to a new
		/// collection; an unknown drawing Guid gives an empty one.
		/// </summary>
		public AcPpValidationErrorCollection GetDrawingErrors(String drawingGuid)
		{
			StringCollection errorGuids = null;
			AcPpValidationErrorCollection errors = new AcPpValidationErrorCollection(); ;

			if (m_drawingMap.TryGetValue(drawingGuid, out errorGuids))
			{
				foreach (String errorGuid in errorGuids)
				{
					errors.Add(this[errorGuid]);

				}

			}

			return errors;

		}

		/// <summary>
		/// Runs after the base Add has stored the item; errors that are not drawing errors are left
		/// out of the index.
		/// </summary>
		protected override void AfterAdd(IAcPpValidationError item)
		{
			String drawingGuid = null;
			StringCollection errorGuids = null;

			IAcPpDrawingValidationError error = item as IAcPpDrawingValidationError;

			if (error == null)
			{
				return;

			}

			drawingGuid = error.DrawingGuid;

			if (m_drawingMap.ContainsKey(drawingGuid))
			{
				errorGuids = m_drawingMap[drawingGuid];

			}
			else
			{
				// This is the drawing's first error, so create its list and record the drawing
				// Guid once.
				errorGuids = m_drawingMap[drawingGuid] = new StringCollection();
				m_drawingGuids.Add(drawingGuid);

			}

			errorGuids.Add(item.Guid);

		}

		protected override void AfterClear()
		{
			m_drawingGuids.Clear();
			m_drawingMap.Clear();

		}

		/// <summary>
		/// Undoes AfterAdd; when a drawing's list empties, the drawing leaves both the map and
		/// DrawingGuids.
		/// </summary>
		protected override void AfterRemoveIndex(Int32 index, IAcPpValidationError item)
		{
			String drawingGuid = null;
			StringCollection errorGuids = null;

			IAcPpDrawingValidationError error = item as IAcPpDrawingValidationError;

			if (error == null)
			{
				return;

			}

			drawingGuid = error.DrawingGuid;

			errorGuids = m_drawingMap[drawingGuid];

			errorGuids.Remove(item.Guid);

			if (errorGuids.Count == 0)
			{
				m_drawingGuids.Remove(drawingGuid);
				m_drawingMap.Remove(drawingGuid);

			}

		}

	}

}
