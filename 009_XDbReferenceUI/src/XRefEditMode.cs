/*
 * Editing modes: View, Edit or Create.
 */
namespace XDbReferenceUI
{
	public enum XRefEditMode
	{
		View,
		Edit,
		Create
	}
}
