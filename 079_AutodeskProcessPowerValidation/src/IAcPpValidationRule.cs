using System;

namespace Autodesk.ProcessPower.Validation
{
	/// <summary>
	/// A rule as the manager's rule collection hands it out; the level interfaces tell what it checks.
	/// </summary>
	public interface IAcPpValidationRule : IAcPpValidationGuidItem
	{
		String Description { get; }

		String Name { get; }

	}

}
