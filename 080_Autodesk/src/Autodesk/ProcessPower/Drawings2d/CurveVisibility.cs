namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>
	/// Visibility of a hidden-line curve (085's DwgHlcCurve.m_visibility). No caller reads or sets a
	/// value yet; the values come with the drawing generator that classifies the curves.
	/// </summary>
	public enum CurveVisibility
	{
	}
}
