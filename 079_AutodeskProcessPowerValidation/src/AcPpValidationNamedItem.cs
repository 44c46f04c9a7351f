/*
 * Holds a Description, Guid and Name, each in an AcPpValidationNonEmptyString. Setting any of them
 * to null or empty throws. Reading one that was never set returns a placeholder instead of an
 * empty string, for example "AcPpValidationNamedItem.Guid.GetValue.Empty".
 */
using System;

namespace Autodesk.ProcessPower.Validation
{
	public sealed class AcPpValidationNamedItem : IAcPpValidationNamedItem
	{
		AcPpValidationNonEmptyString description;
		AcPpValidationNonEmptyString guid;
		AcPpValidationNonEmptyString name;

		public AcPpValidationNamedItem()
		{
			description = new AcPpValidationNonEmptyString();
			guid = new AcPpValidationNonEmptyString();
			name = new AcPpValidationNonEmptyString();

		}

		public String Description
		{
			get { return description.GetValue(this, "Description"); }
			set { description.SetValue(this, "Description", value); }

		}

		public String Guid
		{
			get { return guid.GetValue(this, "Guid"); }
			set { guid.SetValue(this, "Guid", value); }

		}

		public String Name
		{
			get { return name.GetValue(this, "Name"); }
			set { name.SetValue(this, "Name", value); }

		}

	}

}
