using Autodesk.ProcessPower.Iso.Data;
using System.Collections.Generic;


namespace Autodesk.ProcessPower.Iso.Generator
{
	/// <summary>
	/// Dimension with its components
	/// </summary>
	internal struct DimensionData
	{
		#region Members

		/// <summary>
		/// ISO dimension reference
		/// </summary>
		public IsoComponent ISODimension;


		/// <summary>
		/// Iso dimension components list
		/// </summary>
		public List<IsoComponent> DimensionComponents;

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="isoDimension">Dimesnion component</param>
		/// <param name="dimensionComponents">Iso dimension components</param>
		public DimensionData(IsoComponent isoDimension, List<IsoComponent> dimensionComponents)
		{
			// The struct holds these references as given; the list is not copied, so changes made
			// through the original list show here too.
			ISODimension = isoDimension;
			DimensionComponents = dimensionComponents;
		}
	}
}
