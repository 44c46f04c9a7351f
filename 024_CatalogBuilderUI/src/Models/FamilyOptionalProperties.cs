/*
 * Holds a family's material, long description and per-port properties, with a deep-copy
 * constructor and a helper that fills every port from one value.
 */
using System;
using System.Collections.Generic;

namespace CatalogBuilderUI.Models
{
	[Serializable]
	public class FamilyOptionalProperties
	{
		public bool		BSetAllPortSame	{	get;	set;	}
		public string	Material		{	get;	set;	}
		public string	MaterialCode	{	get;	set;	}
		public string	FamilyLongDes	{	get;	set;	}
		public List<PortProperty> PortProps { get; set; }

		public FamilyOptionalProperties()
		{
			BSetAllPortSame	= true;
			Material		= string.Empty;
			MaterialCode	= string.Empty;
			FamilyLongDes	= string.Empty;
			PortProps = new List<PortProperty>();
		}

		/// <summary>
		/// Deep copy: each PortProperty is cloned, so edits to the copy's ports do not reach the
		/// reference.
		/// </summary>
		public FamilyOptionalProperties(FamilyOptionalProperties reference)
		{
			BSetAllPortSame = reference.BSetAllPortSame;
			Material		= reference.Material;
			MaterialCode	= reference.MaterialCode;
			FamilyLongDes	= reference.FamilyLongDes;
			PortProps = new List<PortProperty>();
			foreach(PortProperty portProp in reference.PortProps)
			{
				PortProperty copyPProp = new PortProperty(portProp);
				PortProps.Add(copyPProp);
			}
		}

		/// <summary>
		/// Refills the list with PortNum entries that are all the same PortProperty object, so a
		/// change through one entry shows in every entry; a PortNum of zero or less leaves the list
		/// empty.
		/// </summary>
		public void SetAllPortSame(PortProperty PortProp, int PortNum)
		{
			if (PortProps == null)
				PortProps = new List<PortProperty>();
			PortProps.Clear();
			for (int i = 1; i <= PortNum; i++)
			{
				PortProps.Add(PortProp);
			}
			BSetAllPortSame = true;
		}
	}
}
