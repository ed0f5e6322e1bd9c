/*
 * Lays children out left to right in rows, starting a new row when the next child's desired width
 * would push the row past the available width. MeasureOverride and ArrangeOverride walk
 * InternalChildren with the same wrap and split rules: one sizes the panel, the other places the
 * children. A child whose name equals SecondContentStartsWithElementName_String always ends the
 * row it lands on. Rows placed before that child use FirstContent_HorizontalAlignment, and later
 * rows use SecondContent_HorizontalAlignment. ArrangeLine and ArrangeLineSplit position one row
 * each from the DesiredSize values the measure pass left on the children, so measure must run
 * before arrange.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// Custom panel that is derived from Panel. AlignableWrapPanel positions child elements in sequential lines from left to right.
    /// If the content exceeds the width of the AlignableWrapPanel, the content wraps onto additional lines.
    /// Differs from the WrapPanel in that it allows for specific alignment values for items based on which line they are on.
    /// </summary>
    public class AlignableWrapPanel : Panel
    {
        /// <summary>
        /// Alignment for rows placed before the named split child is reached; Left by default. Left
        /// and Stretch both start a row at x = 0 in ArrangeLine.
        /// </summary>
        public HorizontalAlignment FirstContent_HorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(FirstContent_HorizontalAlignmentProperty); }
            set { SetValue(FirstContent_HorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// Alignment for the named child's own row and every row after it; Right by default.
        /// </summary>
        public HorizontalAlignment SecondContent_HorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(SecondContent_HorizontalAlignmentProperty); }
            set { SetValue(SecondContent_HorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// Compared with each child's FrameworkElement.Name; null or empty turns the split off.
        /// Every matching child, not just the first, ends the row it is on.
        /// </summary>
        public string SecondContentStartsWithElementName_String
        {
            get { return (string)GetValue(SecondContentStartsWithElementName_StringProperty); }
            set { SetValue(SecondContentStartsWithElementName_StringProperty, value); }
        }
        #region Dependency Property Declarations
        /// <summary>
        /// All three properties are registered with AffectsArrange, so changing any of them
        /// schedules a new arrange pass.
        /// </summary>
        public static readonly DependencyProperty FirstContent_HorizontalAlignmentProperty =
             DependencyProperty.Register("FirstContent_HorizontalAlignment", typeof(HorizontalAlignment),
             typeof(AlignableWrapPanel),
             new FrameworkPropertyMetadata(HorizontalAlignment.Left,
             FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty SecondContent_HorizontalAlignmentProperty =
             DependencyProperty.Register("SecondContent_HorizontalAlignment", typeof(HorizontalAlignment),
             typeof(AlignableWrapPanel),
             new FrameworkPropertyMetadata(HorizontalAlignment.Right,
             FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty SecondContentStartsWithElementName_StringProperty =
             DependencyProperty.Register("SecondContentStartsWithElementName_String", typeof(string),
             typeof(AlignableWrapPanel),
             new FrameworkPropertyMetadata(null,
             FrameworkPropertyMetadataOptions.AffectsArrange));

        #endregion

        #region Panel override methods

        /// <summary>
        /// Returns the size of the wrapped layout: the widest row and the sum of the row heights.
        /// The width can exceed Constraint_Size.Width when a single child is wider than it.
        /// </summary>
        protected override Size MeasureOverride(Size Constraint_Size)
        {
            /// Implementation: this algorithm simulates an arrangement of infinite-width, and then checks
            /// if it overflows or not; if it overflows, then it breaks it into two (or many if necessary) lines.

            Size oCurLineSingleArrangement_Size = new Size();
            // Holds the rows already closed. Its width is the maximum row width so far and its
            // height is the running sum of row heights.
            Size oComposedArrangements_UnboundWidth_Size = new Size();

            UIElementCollection aoChildren = InternalChildren;

            for (int i = 0; i < aoChildren.Count; ++i)
            {
                var oCurChild = aoChildren[i] as FrameworkElement;

                string name = oCurChild.Name;

                bool isSpecialElement = false;

                if (!string.IsNullOrEmpty(SecondContentStartsWithElementName_String) && name == SecondContentStartsWithElementName_String)
                {
                    isSpecialElement = true;
                }



                // Each child is offered the whole constraint, not the space left on the row, so
                // its DesiredSize is the size it wants on an empty row.
                oCurChild.Measure(Constraint_Size);
                var oDesiredMinSize = oCurChild.DesiredSize;

                // Wrap test: with width 100 and a row already 80 wide, a 30-wide child gives 110 >
                // 100. The 80 row is closed and the child starts the next row.
                if ((oCurLineSingleArrangement_Size.Width + oDesiredMinSize.Width) > Constraint_Size.Width) // wrap line
                {
                    oComposedArrangements_UnboundWidth_Size.Width = Math.Max(oCurLineSingleArrangement_Size.Width,
                        oComposedArrangements_UnboundWidth_Size.Width);
                    oComposedArrangements_UnboundWidth_Size.Height += oCurLineSingleArrangement_Size.Height;
                    oCurLineSingleArrangement_Size = oDesiredMinSize;

                    // A child wider than the bounds, or the named child, is closed at once as a
                    // row of its own, so the next row starts empty.
                    if (oDesiredMinSize.Width > Constraint_Size.Width || isSpecialElement) //element wider than a line
                    {
                        oComposedArrangements_UnboundWidth_Size.Width = Math.Max(oDesiredMinSize.Width,
                            oComposedArrangements_UnboundWidth_Size.Width);
                        oComposedArrangements_UnboundWidth_Size.Height += oDesiredMinSize.Height;
                        oCurLineSingleArrangement_Size = new Size();
                    }
                }
                else //keep adding to line
                {
                    oCurLineSingleArrangement_Size.Width += oDesiredMinSize.Width;
                    oCurLineSingleArrangement_Size.Height = Math.Max(oDesiredMinSize.Height,
                        oCurLineSingleArrangement_Size.Height);

                    // When the named child fits on the current row, it ends that row, so the next
                    // child always starts a fresh row.
                    if (isSpecialElement)
                    {
                        oComposedArrangements_UnboundWidth_Size.Width = Math.Max(oCurLineSingleArrangement_Size.Width,
                        oComposedArrangements_UnboundWidth_Size.Width);
                        oComposedArrangements_UnboundWidth_Size.Height += oCurLineSingleArrangement_Size.Height;
                        oCurLineSingleArrangement_Size = new Size();
                    }
                }
            }

            //wrap last line
            oComposedArrangements_UnboundWidth_Size.Width = Math.Max(oCurLineSingleArrangement_Size.Width,
                          oComposedArrangements_UnboundWidth_Size.Width);
            // Closes the row still open; after a forced close that row is empty and adds nothing.
            oComposedArrangements_UnboundWidth_Size.Height += oCurLineSingleArrangement_Size.Height;

            // Example: width 100 and three 40x20 children give rows 80 and 40 wide, so the result
            // is (80, 40).
            return oComposedArrangements_UnboundWidth_Size;
        }

        /// <summary>
        /// Places children row by row with the same wrap and split rules as measure, using the
        /// DesiredSize stored by that pass. It returns the whole ArrangeBounds_Size, so the panel
        /// keeps all the space it is given.
        /// </summary>
        protected override Size ArrangeOverride(Size ArrangeBounds_Size)
        {
            /// Implementation: the approach used here is more straight-foward that the MeasureOverride; I simply pull out
            /// sequential logical children from UIElementCollection and arrange them until I reach the Width bound, then
            /// wrap and continue.

            var oCurStartItemIndex = 0;
            var oCurLineSingleArrangement_Size = new Size();

            var oCurLineYCoordinate_double = 0.0;
            var aoChildren = InternalChildren;

            // alignment belongs to the row being built. savedAlignment flips to the second
            // alignment when the named child is seen, and is copied into alignment only when a new
            // row starts, so the row in progress keeps the first alignment.
            var alignment = FirstContent_HorizontalAlignment;
            var savedAlignment = alignment;
            for (int i = 0; i < aoChildren.Count; ++i)
            {
                var child = aoChildren[i] as FrameworkElement;
                var desired = child.DesiredSize;

                string name = child.Name;

                bool isSpecialElement = false;

                if (!string.IsNullOrEmpty(SecondContentStartsWithElementName_String) && name == SecondContentStartsWithElementName_String)
                {
                    savedAlignment = SecondContent_HorizontalAlignment;
                    isSpecialElement = true;
                }

                if ((oCurLineSingleArrangement_Size.Width + desired.Width) > ArrangeBounds_Size.Width) // wrap line
                {
                    // The finished row runs from oCurStartItemIndex up to but not including i. It
                    // is placed with the alignment it was built under, before the switch is
                    // applied.
                    ArrangeLine(oCurLineYCoordinate_double, oCurLineSingleArrangement_Size, ArrangeBounds_Size.Width, oCurStartItemIndex, i, alignment);
                    oCurLineYCoordinate_double += oCurLineSingleArrangement_Size.Height;
                    oCurLineSingleArrangement_Size = desired;
                    alignment = savedAlignment;

                    oCurStartItemIndex = i;
                    // An overwide or named child gets a one-child row. A too-wide child that is
                    // right-aligned starts at a negative x: a 120-wide child in 100 starts at -20.
                    if (desired.Width > ArrangeBounds_Size.Width || isSpecialElement) //element wider than a line
                    {
                        ArrangeLine(oCurLineYCoordinate_double, desired, ArrangeBounds_Size.Width, i, i + 1, alignment);
                        oCurLineYCoordinate_double += desired.Height;
                        oCurLineSingleArrangement_Size = new Size();
                        oCurStartItemIndex = i + 1;
                    }
                }
                else //keep adding to line
                {
                    oCurLineSingleArrangement_Size.Width += desired.Width;
                    oCurLineSingleArrangement_Size.Height = Math.Max(desired.Height,
                        oCurLineSingleArrangement_Size.Height);

                    if (isSpecialElement)
                    {
                        int splitIndex = i;
                        // Split row: children before the named one start at x = 0. Passing the
                        // named child's own width as the row width lets ArrangeLineSplit put it
                        // flush against the right edge, while the height is that of the whole row.
                        ArrangeLineSplit(oCurLineYCoordinate_double, new Size(desired.Width, oCurLineSingleArrangement_Size.Height), ArrangeBounds_Size.Width, oCurStartItemIndex, splitIndex, i + 1, alignment, savedAlignment);
                        oCurLineYCoordinate_double += oCurLineSingleArrangement_Size.Height;
                        alignment = savedAlignment;
                        oCurLineSingleArrangement_Size = new Size();
                        oCurStartItemIndex = i + 1;
                    }
                }
            }

            //wrap last line
            if (oCurStartItemIndex < aoChildren.Count)
            {
                // Places the children left after the last closed row; this is skipped when the
                // last child closed its own row.
                ArrangeLine(oCurLineYCoordinate_double, oCurLineSingleArrangement_Size, ArrangeBounds_Size.Width, oCurStartItemIndex, aoChildren.Count, alignment);
            }

            return ArrangeBounds_Size;
        }

        /// <summary>
        /// Method that arranges a logical line of UIElements.
        /// </summary>
        /// <param name="LinesYCoordinate_double">Y coordinate of the line</param>
        /// <param name="Line_Size">Size received in measure pass</param>
        /// <param name="BoundsWidth_double">Boundary width</param>
        /// <param name="StartIndex_int">Starting item index</param>
        /// <param name="EndIndex_int">Ending item index</param>
        private void ArrangeLine(double LinesYCoordinate_double, Size Line_Size, double BoundsWidth_double, int StartIndex_int, int EndIndex_int, HorizontalAlignment Lines_HorizontalAlignment)
        {
            // Row start x: Center gives (bounds - row width) / 2, for example (100 - 80) / 2 = 10.
            // Right gives bounds - row width, and any other value starts at 0.
            var curX = 0.0;

            if (Lines_HorizontalAlignment == HorizontalAlignment.Center)
            {
                curX = (BoundsWidth_double - Line_Size.Width)/2;
            }
            else if (Lines_HorizontalAlignment == HorizontalAlignment.Right)
            {
                curX = BoundsWidth_double - Line_Size.Width;
            }

            var children = InternalChildren;
            for (var i = StartIndex_int; i < EndIndex_int; ++i)
            {
                var child = children[i];
                // Every child in the row gets the full row height and its own desired width, and
                // the children are laid end to end.
                child.Arrange(new Rect(curX, LinesYCoordinate_double, child.DesiredSize.Width, Line_Size.Height));
                curX += child.DesiredSize.Width;
            }
        }

        /// <summary>
        /// Lays out one row in two runs. Children in [StartIndex_int, split) start at x = 0, and
        /// children in [split, EndIndex_int) start at BoundsWidth_double - Line_Size.Width. The
        /// second run therefore ends at the right edge only when Line_Size.Width equals its total
        /// width.
        /// </summary>
        private void ArrangeLineSplit(double LinesYCoordinate_double, Size Line_Size, double BoundsWidth_double, int StartIndex_int, int split, int EndIndex_int, HorizontalAlignment First_HorizontalAlignment, HorizontalAlignment Second_HorizontalAlignment)
        {
            var curX = 0.0;

            var children = InternalChildren;

            for (var i = StartIndex_int; i < split; ++i)
            {
                var child = children[i];
                child.Arrange(new Rect(curX, LinesYCoordinate_double, child.DesiredSize.Width, Line_Size.Height));
                curX += child.DesiredSize.Width;
            }

            // Example: bounds 300 and a 50-wide named child give x = 250, whatever the width of
            // the first run.
            curX = BoundsWidth_double - Line_Size.Width;

            for (var i = split; i < EndIndex_int; ++i)
            {
                var child = children[i];
                child.Arrange(new Rect(curX, LinesYCoordinate_double, child.DesiredSize.Width, Line_Size.Height));
                curX += child.DesiredSize.Width;
            }
        }

        #endregion
    }
}
