/*
 * Sets one rule for comparing Guid strings: equality and hash codes both use the invariant culture
 * and ignore case, so "ABC" and "abc" match and hash alike. The comparer applies that rule to
 * items through their Guid.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Validation
{
	public class AcPpValidationGuid
	{
		public static Boolean EqualStrings(String x, String y)
		{
			return StringComparer.InvariantCultureIgnoreCase.Equals(x, y);

		}

		public static Int32 GetStringHashCode(String x)
		{
			return StringComparer.InvariantCultureIgnoreCase.GetHashCode(x);

		}

	}

	public sealed class AcPpValidationGuidEqualityComparer<T_ITEM> : IEqualityComparer<T_ITEM>
		where T_ITEM : class, IAcPpValidationGuidItem
	{
		public bool Equals(T_ITEM x, T_ITEM y)
		{
			return AcPpValidationGuid.EqualStrings(x.Guid, y.Guid);

		}

		public int GetHashCode(T_ITEM obj)
		{
			return AcPpValidationGuid.GetStringHashCode(obj.Guid);

		}

	}

}
