/*
 * Carries the single item an AcPpValidationGuidCollection added or removed when it raises OnAdded
 * or OnRemoved.
 */
using System;

namespace Autodesk.ProcessPower.Validation
{
	public sealed class AcPpValidationGuidCollectionEventArgs<T_ITEM> : EventArgs
	{
		T_ITEM item;

		public AcPpValidationGuidCollectionEventArgs(T_ITEM item)
		{
			this.item = item;

		}

		public T_ITEM Item
		{
			get { return item; }

		}

	}

}
