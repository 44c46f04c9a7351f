/*
 * Base for rules: Description, Guid and Name pass through to an AcPpValidationNamedItem and share
 * its non-empty checks. The manager's Rules events set OwnerManager when the rule is added or
 * removed.
 */
using System;

namespace Autodesk.ProcessPower.Validation
{
	public abstract class AcPpValidationRule : IAcPpValidationRule
	{
		AcPpValidationNamedItem named;

		public AcPpValidationRule()
		{
			named = new AcPpValidationNamedItem();

		}

		public String Description
		{
			get { return named.Description; }
			set { named.Description = value; }
			
		}

		public String Guid
		{
			get { return named.Guid; }
			set { named.Guid = value; }

		}

		public String Name
		{
			get { return named.Name; }
			set { named.Name = value; }
			
		}

		public AcPpValidationManager OwnerManager { get; set; }		
	
	}

}
