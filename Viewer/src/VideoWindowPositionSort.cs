/*
 * Supplies four IComparer implementations that order VideoWindowFrameworkElement tiles by their
 * layout margins, for use with a list sort. Each one compares one margin edge (Top or Left) first
 * and the other edge second. Only when both margins match does it fall back to CheckVideoWindowId,
 * so two tiles with different ids never compare equal. The descending variants swap the operands
 * at every step instead of negating a result, which reverses all three keys together.
 */
using System.Collections.Generic;
using System.Windows;

namespace Viewer
{
    /// <summary>
    /// The nested comparers have no fields, so one instance can serve any number of sorts.
    /// </summary>
    class VideoWindowPositionSort
    {
        /// <summary>
        /// Tiebreak for tiles at the same position. It returns 0 only when the ids are equal, such
        /// as a tile compared with itself.
        /// </summary>
        private static int CheckVideoWindowId(int vwId1, int vwId2)
        {
            int intResult = 0;

            // A larger first id yields -1 and sorts before the smaller one: ids 5 and 2 give -1,
            // ids 2 and 5 give 1.
            if (vwId1 > vwId2)
            {
                intResult = -1;
            }
            else if (vwId1 < vwId2)
            {
                intResult = 1;
            }

            return intResult;
        }

        #region Sort
        /// <summary>
        /// Sort ObservableCollection<VideoWindow> - Asc/Desc Top and Left
        /// </summary>

        public class AscendingOrderByMarginTop : IComparer<VideoWindowFrameworkElement>
        {
            /// <summary>
            /// Orders by Top, then Left, then id. Example: tiles at (Top 0, Left 200) and (Top 0,
            /// Left 0) tie on Top, so Left decides and the second comes first; tiles at Top 100 and
            /// Top 0 are decided by Top alone.
            /// </summary>
            public int Compare(VideoWindowFrameworkElement vw1, VideoWindowFrameworkElement vw2)
            {
                int intResult = 0;

                if (vw1.Margin.Top == vw2.Margin.Top)
                {
                    if (vw1.Margin.Left == vw2.Margin.Left)
                    {
                        // Identical positions reach the id tiebreak. Because CheckVideoWindowId
                        // returns -1 for the larger id, tiles sharing a position come out with the
                        // higher id first in this comparer.
                        intResult = CheckVideoWindowId(vw1.VideoWindowId, vw2.VideoWindowId);
                    }
                    else
                    {
                        // The margins are compared as doubles, so tiles less than one unit apart
                        // still order correctly. Example: 10.4 against 10.0 gives 1.
                        intResult = vw1.Margin.Left.CompareTo(vw2.Margin.Left);
                    }
                }
                else
                {
                    intResult = vw1.Margin.Top.CompareTo(vw2.Margin.Top);
                }

                return intResult;

            }
        }

        /// <summary>
        /// Mirrors AscendingOrderByMarginTop by passing vw2 before vw1 at each step: larger Top
        /// first, then larger Left, and the lower id first when positions match.
        /// </summary>
        public class DescendingOrderByMarginTop : IComparer<VideoWindowFrameworkElement>
        {
            public int Compare(VideoWindowFrameworkElement vw1, VideoWindowFrameworkElement vw2)
            {
                int intResult = 0;

                if (vw1.Margin.Top == vw2.Margin.Top)
                {
                    if (vw1.Margin.Left == vw2.Margin.Left)
                    {
                        intResult = CheckVideoWindowId(vw2.VideoWindowId, vw1.VideoWindowId);
                    }
                    else
                    {
                        intResult = vw2.Margin.Left.CompareTo(vw1.Margin.Left);
                    }
                }
                else
                {
                    intResult = vw2.Margin.Top.CompareTo(vw1.Margin.Top);
                }

                return intResult;
            }
        }

        /// <summary>
        /// Same scheme with the keys swapped: Left is the primary key, and Top only separates tiles
        /// in the same column.
        /// </summary>
        public class AscendingOrderByMarginLeft : IComparer<VideoWindowFrameworkElement>
        {
            public int Compare(VideoWindowFrameworkElement vw1, VideoWindowFrameworkElement vw2)
            {
                int intResult = 0;

                if (vw1.Margin.Left == vw2.Margin.Left)
                {
                    if (vw1.Margin.Top == vw2.Margin.Top)
                    {
                        intResult = CheckVideoWindowId(vw1.VideoWindowId, vw2.VideoWindowId);
                    }
                    else
                    {
                        intResult = vw1.Margin.Top.CompareTo(vw2.Margin.Top);
                    }
                }
                else
                {
                    intResult = vw1.Margin.Left.CompareTo(vw2.Margin.Left);
                }

                return intResult;
            }
        }

        /// <summary>
        /// Left descending, then Top descending, then lower id first, again obtained by swapping
        /// the operands rather than negating.
        /// </summary>
        public class DescendingOrderByMarginLeft : IComparer<VideoWindowFrameworkElement>
        {
            public int Compare(VideoWindowFrameworkElement vw1, VideoWindowFrameworkElement vw2)
            {
                int intResult = 0;

                if (vw1.Margin.Left == vw2.Margin.Left)
                {
                    if (vw1.Margin.Top == vw2.Margin.Top)
                    {
                        intResult = CheckVideoWindowId(vw2.VideoWindowId, vw1.VideoWindowId);
                    }
                    else
                    {
                        intResult = vw2.Margin.Top.CompareTo(vw1.Margin.Top);
                    }
                }
                else
                {
                    intResult = vw2.Margin.Left.CompareTo(vw1.Margin.Left);
                }

                return intResult;
            }
        }
        #endregion Sort
    }
}
