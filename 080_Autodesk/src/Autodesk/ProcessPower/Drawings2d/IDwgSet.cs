namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>The model objects a query selected.</summary>
	public interface IDwgSet
	{
		bool Add(ref MdObjectId mdObjectId);

		bool Contains(ref MdObjectId mdObjectId);

		void Clear();

		uint Count { get; }

		bool GetItem(int nItem, ref MdObjectId mdObjectId);
	}
}
