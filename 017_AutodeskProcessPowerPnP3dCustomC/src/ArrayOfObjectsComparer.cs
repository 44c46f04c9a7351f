/*
 * Equality comparer that treats two ArrayLists as equal when they have the same count and matching
 * elements position by position, with a lazily created shared instance in Default.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
	class ArrayOfObjectsComparer : IEqualityComparer<ArrayList>
	{
		#region IEqualityComparer<ArrayList> Members

		public virtual bool Equals(ArrayList x, ArrayList y)
		{
			if (object.ReferenceEquals(x, y))
				return true;
			if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
				return false;
			if (x.Count != y.Count)
				return false;

			bool match = true;
			for (int i = 0; match && i < x.Count; i++)
			{
				object left = x[i];
				object right = y[i];

				// DBNull in both positions counts as a match and DBNull in only one is a mismatch;
				// otherwise CompareTo is used when both are IComparable, else Equals.
				if ((left != DBNull.Value) || (right != DBNull.Value))
				{
					if ((left == DBNull.Value) || (right == DBNull.Value))
					{
						match = false;
					}
					else
					{
						IComparable iLeft = left as IComparable;
						IComparable iRight = right as IComparable;

						if ((iLeft != null) && (iRight != null))
						{
							match = (iLeft.CompareTo(iRight) == 0);
						}
						else
						{
							match = left.Equals(right);
						}
					}
				}
			}

			return match;
		}

		public virtual int GetHashCode(ArrayList x)
		{
			// Hashes only the first element, so lists that differ only later get the same hash; an
			// empty list hashes to 0.
			if (x.Count > 0)
				return x[0].GetHashCode();

			return 0;
		}

		#endregion

		static ArrayOfObjectsComparer s_comp;

		public static ArrayOfObjectsComparer Default
		{
			get
			{
				if (s_comp == null)
					s_comp = new ArrayOfObjectsComparer();

				return s_comp;
			}
		}
	}
}
