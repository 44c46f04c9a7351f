namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>The settings of one drawing sheet.</summary>
	public interface IDwgSettings
	{
		void Erase();
	}
}
