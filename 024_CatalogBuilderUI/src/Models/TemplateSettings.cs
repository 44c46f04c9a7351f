/*
 * Holds the catalog-wide unit, which starts as NominalDiameter.Imperial.
 */
using System;
using Autodesk.ProcessPower.PartsRepository;

namespace CatalogBuilderUI.Models
{
	[Serializable]
	public class TemplateSettings
	{
		public string	Unit	{	get;	set;	}

		public TemplateSettings()
		{
			Unit	=	NominalDiameter.Imperial;
		}
	}
}
