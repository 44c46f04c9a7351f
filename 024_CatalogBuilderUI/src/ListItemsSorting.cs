/*
 * Sorts an IList in place by recursive quicksort, ordered by the supplied IComparer. Sort stores
 * the list in a field that QuickSort, FindPivot, Partion and Swap all read, so one instance must
 * sort one list at a time. A range whose items all compare equal is left as it is. Swaps use
 * RemoveAt and Insert, so the list must allow both.
 */
using System;
using System.Collections;

namespace CatalogBuilderUI
{
    public class ListItemsSorting
    {
        private IComparer customSortComp;
        private IList Items;

        public IComparer CustomSortCompare
        {
            get { return customSortComp; }
            set { customSortComp = value; }
        }

        public ListItemsSorting(IComparer sortCompare)
        {
            CustomSortCompare = sortCompare;
        }

        public void Sort(IList items)
        {
            Items = items;
            // An empty list is skipped, since Count - 1 would be -1.
            if (Items.Count > 0)
                QuickSort(0, items.Count - 1);
        }

        // quicksort
        private void QuickSort(int left, int right)
        {
            if (left < 0 || right < 0 || left >= Items.Count || right >= Items.Count)
                return;

            // A single-item range is already sorted.
            if (left == right)
                return;

            object pivot;

            int pivotIndex = FindPivot(left, right);
            // A result of -1 means every item in the range equals the first, so the range needs no
            // work.
            if (pivotIndex != - 1) // valid pivot found
            {
                pivot = Items[pivotIndex];
                int pivotNewIndex = Partion(left, right, pivot);

                if (pivotNewIndex == left)
                {
                    // all items right of the pivot
                    QuickSort(pivotNewIndex + 1, right);
                }
                else if (pivotNewIndex == right)
                {
                    // all items left of the new index
                    QuickSort(left, pivotNewIndex - 1);
                }
                else
                {
                    QuickSort(left, pivotNewIndex - 1);
                    // The right half starts at pivotNewIndex, because Partion returns the first
                    // index of items comparing at or above the pivot.
                    QuickSort(pivotNewIndex, right);
                }
            }
        }

        private int FindPivot(int first, int last)
        {
            if (first < 0 || last < 0 || first >= Items.Count || last >= Items.Count)
                return -1;

            object firstVal = Items[first];

            int index;
            // Returns the larger of the first item and the first differing item, so at least one
            // item in the range compares below the pivot. For example, [3,3,5] returns index 2
            // (pivot 5), and [3,1] returns index 0 (pivot 3).
            for (index = first + 1; index <= last; index++)
            {
                int result = customSortComp.Compare(Items[index], firstVal);

                if (result > 0)
                    return index; // takes bigger number that is found first
                else if (result < 0)
                    return first; // takes smaller number that is found first
            }

            return -1; // no pivot point found
        }

        private int Partion(int left, int right, object pivot)
        {
            int lp = left;
            int rp = right;

            do
            {
                // Each pass swaps the current pair. lp then moves right past items below the
                // pivot, and rp moves left past items at or above it, until the two cross. lp ends
                // as the split point.
                Swap(lp, rp);

                while (lp < right && customSortComp.Compare(Items[lp], pivot) < 0)
                    lp++;

                while (rp > left && customSortComp.Compare(Items[rp], pivot) >= 0)
                    rp--;
            }
            while (lp < rp);

            return lp;
        }

        private void Swap(int I, int J)
        {
            object IVal = Items[I];
            object JVal = Items[J];

            Items.RemoveAt(I);
            Items.Insert(I, JVal);
            Items.RemoveAt(J);
            Items.Insert(J, IVal);
        }
    }
}
