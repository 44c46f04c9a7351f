/*
 * Observable list of FamilyTemplate that raises change notifications on add and remove.
 */
using System.Collections.ObjectModel;

namespace CatalogBuilderUI.Models
{
	public class FamilyCollection : ObservableCollection<FamilyTemplate>
	{
		public FamilyCollection()
		{
		}
	}
}
