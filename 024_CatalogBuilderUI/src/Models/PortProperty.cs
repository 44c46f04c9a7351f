/*
 * Holds the connection data for one port of a family: end type, facing, pressure class, flange
 * standard, schedule and gasket standard, all as strings.
 */
using System;

namespace CatalogBuilderUI.Models
{
	[Serializable]
	public class PortProperty
	{
		public string	EndType			{	get;	set;	}
		public string	Facing			{	get;	set;	}
		public string	PressureClass	{	get;	set;	}
		public string	FlangeStd		{	get;	set;	}
		public string	Schedule		{	get;	set;	}
		public string	GasketStd		{	get;	set;	}

		/// <summary>
		/// Every field starts as an empty string, which the FamilyTemplate display properties treat
		/// as not set.
		/// </summary>
		public PortProperty()
		{
			EndType			= string.Empty;
			Facing			= string.Empty;
			PressureClass	= string.Empty;
			FlangeStd		= string.Empty;
			Schedule		= string.Empty;
			GasketStd		= string.Empty;
		}

		/// <summary>
		/// Copies each string into a new, separate PortProperty object.
		/// </summary>
		public PortProperty(PortProperty reference)
		{
			EndType			= reference.EndType;
			Facing			= reference.Facing;
			PressureClass	= reference.PressureClass;
			FlangeStd		= reference.FlangeStd;
			Schedule		= reference.Schedule;
			GasketStd		= reference.GasketStd;
		}

		/// <summary>
		/// Ordinal, case-sensitive comparison of all six fields, stopping at the first difference;
		/// null matches only null, so null and an empty string count as different.
		/// </summary>
		public bool BeEqualCompare(PortProperty other)
		{
			if (string.Compare(EndType, other.EndType, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(Facing, other.Facing, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(PressureClass, other.PressureClass, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(FlangeStd, other.FlangeStd, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(Schedule, other.Schedule, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(GasketStd, other.GasketStd, StringComparison.Ordinal) != 0)
				return false;
			return true;
		}
	}
}
