using System.Collections;
using Autodesk.ProcessPower.PartsRepository.Catalog;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
	/// <summary>
	/// In-place quicksort on any IList using the supplied comparer. Each swap removes and reinserts
	/// items, so notifying lists raise change events per swap. Fixed-size lists such as arrays
	/// throw NotSupportedException.
	/// </summary>
	public class ListItemsSorting
	{
		#region private content
		private IComparer customSortComp;  // user defined sorting methods
		private IList Items;  // the items in the listview
		#endregion
	
		#region constructors and methods
		public ListItemsSorting(IComparer sortCompare)
		{
			CustomSortCompare = sortCompare;
		}

        /// <summary>
        /// The comparer must be set. An empty list is left untouched. The list stays referenced
        /// after sorting.
        /// </summary>
        public void Sort(IList items)
        {
            Items = items;
            if (Items.Count > 0)
                QuickSort(0, items.Count-1);
        }
		#endregion
		#region quick Sorting for customized sorting
		private void QuickSort(int left,int right )
		{
			// check if constraints are valid
			if (left < 0 || right < 0 || left >= Items.Count || right >= Items.Count)
				return ;
			if (left == right)
				return ;
			object pivot ;

			// -1 means every item in the range compares equal, which ends recursion for that
			// range.
			int higherIndex = FindPivot(left,right);
			if (higherIndex != -1)
			{
				pivot = Items[higherIndex];
				int pivotIndex = Partion(left, right, pivot);
				// If the pivot index is the left index, the all elements in the
				// main array greater than the pivot element, hence we try to
				// find the partition for the right portion "pivotIndex+1 to right"
				if (pivotIndex == left)
				{
					QuickSort(pivotIndex+1, right);
				}
					// If the pivot index is the right index, the all elements in the
					// main array less than the pivot element, hence we try to
					// find the partition for the left portion " left to pivotindex -1 "
				else if (pivotIndex == right)
				{
					QuickSort(left, pivotIndex-1);
				}
					//Else two elements would have been found which are respectively
					// less than and greater than the pivot element.
					// And the main array is partitioned into two.
					// Quick sort method has to be called recursively for the two
					// partioned arrays.
				else 
				{
					QuickSort(left, pivotIndex-1);
					// pivotIndex goes to the right half because Partion returns the first slot
					// holding an item not less than the pivot.
					QuickSort(pivotIndex, right);
				}
			}
		}

		/// <summary>
		/// Method to find the pivot element.
		/// The pivot element is the one which greater next to the less than element
		/// if not found then the pivot element will be the first one
		/// </summary>
		/// <param name="first">start index</param>
		/// <param name="last">end index</param>
		/// <returns></returns>
		private int FindPivot ( int first, int last )
		{
			// check if constraints are valid
			if ( first < 0 || last < 0 
				|| first >= Items.Count || last >= Items.Count )
				return -1 ;

			// Find two different elements, one smaller
			// than the other
			int count ;
			object firstItem = Items [first] ;
			for ( count = first + 1 ; count <= last ; count++ )
			{
				// The pivot is the larger of the first two distinct values. For [3,3,5] it is
				// index 2 (5); for [3,1] it is index 0 (3). It is therefore greater than some
				// item, so the left part is never empty.
				int compareResult = customSortComp.Compare( Items[count], firstItem );
				if ( compareResult > 0)
				{
					return count ;
				}
				else if (compareResult < 0 )
				{
					return first ;
				}
			}
			return -1 ;
		}

		/// <summary>
		/// Method to partition the two arrays which lesser and greater than
		/// the pivot element
		/// </summary>
		/// <param name="left">start index</param>
		/// <param name="right">end index</param>
		/// <param name="pivot">Pivot elementt</param>
		/// <returns></returns>
		private int Partion (int left, int right, object pivot )
		{
			int leftPointer = left ;
			int rightPointer = right ;

            do
            {
                // The first pass swaps the two end items before scanning. Later passes swap the
                // pair where both scans stopped.
                Swap(leftPointer, rightPointer);
                while (leftPointer < right && customSortComp.Compare(Items[leftPointer], pivot) < 0)
                {
                    leftPointer++;
                }
                
                // Items equal to the pivot stay on the right side; smaller items move left.
                while (rightPointer > left && customSortComp.Compare(Items[rightPointer], pivot) >= 0)
                {
                    rightPointer--;
                }
            } while (leftPointer < rightPointer);
			return leftPointer;
		}

		//  Method to swap two items in the array
		private void Swap(int I, int J)
		{
			object tempItem = Items[I];
			object tempItem1 = Items[J];
			Items.RemoveAt(I);
			Items.Insert(I, tempItem1);
			Items.RemoveAt(J);
			Items.Insert(J, tempItem);
		}
		#endregion
		
		#region properties
		// the custom sorting method used for reordering the items
		public IComparer CustomSortCompare
		{
			set
			{
				customSortComp = value;
			}
			get
			{
				return customSortComp;
			}
		}
		#endregion
	}
}
