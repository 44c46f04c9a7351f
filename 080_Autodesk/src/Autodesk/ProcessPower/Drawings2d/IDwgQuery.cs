using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>A query over the model files of a view, selecting the model objects it shows.</summary>
	public interface IDwgQuery
	{
		ModelFile[] ModelFiles { get; set; }

		IDwgSet Execute(StringCollection frozenLayers, StringCollection offLayers);

		void Erase();
	}
}
