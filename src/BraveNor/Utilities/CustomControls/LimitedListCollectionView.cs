/*
 * Caps a collection view at its first Limit items. Count returns the smaller of the source count
 * and Limit, and the navigation overrides redirect any position at or beyond that cap to the base
 * view's after-last slot. Limit starts at int.MaxValue, so nothing is hidden until it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace BraveNor.Utilities.CustomControls
{
    public class LimitedListCollectionView : CollectionView, IEnumerable
    {
        public int Limit { get; set; }

        public LimitedListCollectionView(IEnumerable list) : base(list)
        {
            Limit = int.MaxValue;
        }

        public override int Count
        {
            get
            {
                return Math.Min(base.Count, Limit);
            }
        }

        public override bool MoveCurrentToLast()
        {
            return base.MoveCurrentToPosition(Count - 1);
        }

        public override bool MoveCurrentToNext()
        {
            if (base.CurrentPosition == Count - 1)
                return base.MoveCurrentToPosition(base.Count);
            else
                return base.MoveCurrentToNext();
        }

        public override bool MoveCurrentToPrevious()
        {
            // Stepping back from after-last goes to position Count − 1, the last visible item, not
            // the last source item.
            if (base.IsCurrentAfterLast)
                return base.MoveCurrentToPosition(Count - 1);
            else
                return base.MoveCurrentToPrevious();
        }

        public override bool MoveCurrentToPosition(int position)
        {
            // Any position at or past Count becomes the after-last position, past every source
            // item, and the call returns false. For example, position 5 with Limit 3 over 10 items
            // becomes 10.
            if (position < Count)
                return base.MoveCurrentToPosition(position);
            else
                return base.MoveCurrentToPosition(base.Count);
        }

        /// <summary>
        /// Walks by moving the current item from the first one, so every walk gives the first
        /// Limit items and an empty source none, and leaves the view after the last visible item.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            if (!MoveCurrentToFirst())
                yield break;
            do
            {
                yield return (CurrentItem);
            } while (MoveCurrentToNext());
        }
    }
    
}
