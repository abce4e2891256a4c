/*
 * Lays containers out left to right on a single row and keeps horizontal pixel positions in the
 * base counters IndexPositionTopBottom, which moves right, and IndexPositionBottomUp, which moves
 * left. UpdateEffectiveViewportSizeInPixels sets the visible span with a 10% margin on each side.
 * PrepareLayoutPass caches the scroll fraction and container sizes for one pass, and the first
 * forward placement of that pass anchors both counters. Visibility, sticky header placement and
 * scroll-offset conversions all use X and Width only.
 */
using System;
using System.Windows;

namespace Xceed.Silverlight.ListBox.PositioningFunction
{
  internal class HorizontalPositioning : PositioningFunctionBase
  {
    #region Private data members

    /// <summary>
    /// Cleared by each PrepareLayoutPass, so the next forward placement recomputes the starting X
    /// of the row.
    /// </summary>
    private bool m_firstContainerLayouted = false;
    private double m_cachedPartialOffset = 0;
    private Size m_cachedItemContainerSize = new Size( 0, 0 );
    private Size m_cachedGroupContainerSize = new Size( 0, 0 );

    #endregion

    internal HorizontalPositioning()
    {
    }

    #region protected override int GetPositionningType()

    internal override String DisplayName
    {
      get
      {
        return "Horizontal Positioning function";
      }
    }

    internal override Boolean IsScrollOffsetDifferenceBetweenPositionsSupported
    {
      get
      {
        return true;
      }
    }

    #endregion

    internal override void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize )
    {
      m_firstContainerLayouted = false;
      m_cachedPartialOffset = partialOffset;
      m_cachedItemContainerSize = itemContainerSize;
      m_cachedGroupContainerSize = groupContainerSize;
    }

    #region protected override void PlaceContainerForward

    internal override void PlaceContainerForward(
      Size container,
      bool isGroupContainer,
      out Point containerPosition,
      out Double containerProportionInViewport,
      out Int32 layoutProgressionPercentage,
      out Double rotateAngle )
    {
      Double width = container.Width;

      if( !m_firstContainerLayouted )
      {
        // Pixel distance by which the first container sits left of StartOffsetIndex. Example:
        // partialOffset 0.25 with a 200 px item gives 50, so the row begins at X = -50 when
        // StartOffsetIndex is 0.
        Double selectedOffsetIndex = 0;

        // If it's the group container, we have to substract the containers that are in between the start
        // offset and the group container
        if( isGroupContainer )
        {
          // A group container is shifted by the fraction of its own width plus one item width.
          // Example: partialOffset 0.5, group 100 and item 200 give a 150 px shift.
          selectedOffsetIndex = m_cachedPartialOffset * ( width + m_cachedItemContainerSize.Width );
        }
        else
        {
          // The position is based on the number of items in the group, 
          // We can set the variable before the Call to this function, to make it nicer.
          selectedOffsetIndex = m_cachedPartialOffset * container.Width;
        }

        // First container,we have to adapt the indexes
        this.IndexPositionTopBottom = this.StartOffsetIndex - selectedOffsetIndex;
        // Both counters start at the same X, so backward placements end just left of the first
        // forward container; this anchor exists only once a forward placement has run in the pass.
        this.IndexPositionBottomUp = this.StartOffsetIndex - selectedOffsetIndex;
        m_firstContainerLayouted = true;
      }

      // No rotation and a constant progression of 100 for every container in this layout.
      rotateAngle = 0;
      layoutProgressionPercentage = 100;

      containerPosition = new Point();
      containerPosition.X = this.IndexPositionTopBottom;
      containerPosition.Y = 0;
      // Advances after placing, so the next forward container starts at this one's right edge.
      this.IndexPositionTopBottom += container.Width;

      //Finding if the container is in the viewport, and on which proportion
      containerProportionInViewport = GetContainerProportionInEffectiveViewport( container, containerPosition );
    }

    #endregion

    #region protected override void PlaceContainerBackward

    internal override void PlaceContainerBackward(
      Size container,
      bool isGroupContainer,
      out Point containerPosition,
      out Double containerProportionInViewport,
      out Int32 layoutProgressionPercentage,
      out Double rotateAngle )
    {
      Double width = container.Width;

      // Moves left before placing, so this container's right edge touches the left edge of the
      // previous one. Example: counter -50 and width 200 place it at X = -250.
      this.IndexPositionBottomUp -= container.Width;

      rotateAngle = 0;
      layoutProgressionPercentage = 100;

      containerPosition = new Point();
      containerPosition.X = this.IndexPositionBottomUp;
      containerPosition.Y = 0;

      //Finding if the container is in the viewport, and on which proportion
      containerProportionInViewport = GetContainerProportionInEffectiveViewport( container, containerPosition );
    }

    #endregion

    #region protected override Point GetBringIntoViewPositionForContainer(Size containerSize, SourceIndexOffsetIdentifiers selectedOffsetIdentifier)

    internal override Point GetBringIntoViewPositionForContainer( Size groupHeaderContainerSize, Size itemContainerSize, Size viewportSize, Boolean forwardScrolling )
    {
      Double xPosition = 0;

      // Backward scrolling brings the target just right of the group header width. Forward
      // scrolling aligns its right edge with the viewport's right edge. Example: viewport 800 and
      // item 200 give X = 600.
      if( !forwardScrolling )
      {
        // Backward direction
        xPosition = groupHeaderContainerSize.Width;
      }
      else
      {
        // Forward direction
        xPosition = viewportSize.Width - itemContainerSize.Width;
      }

      return new Point( xPosition, 0 );
    }

    #endregion

    #region public override double GetScrollOffsetDifferenceBetweenVisibleIndexAndTargetContainerFirstLine(Point itemContainerPosition, Point targetPosition)

    internal override double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize )
    {
      Double result = originalPosition.X - targetPosition.X;
      // Expresses the pixel gap in container widths. Example: from X 600 to X 200 with 200 px
      // containers gives 2.
      Double returnedResult = result / containerSize.Width;
      return returnedResult;
    }

    #endregion

    #region public override Rect AdjustStickyHeaderSize(Size stickyHeaderSize, Rect viewportVisibilityRect)

    internal override Rect GetCorrectedViewportVisibilityRect( Size stickyHeaderSize, Rect viewportVisibilityRect )
    {
      // Removes the sticky header's width from the left side. Example: X 0, width 800 and header
      // 100 give X 100, width 700. Rect is a value type, so only the returned copy changes.
      viewportVisibilityRect.X += stickyHeaderSize.Width;
      viewportVisibilityRect.Width -= stickyHeaderSize.Width;

      return viewportVisibilityRect;
    }

    #endregion

    #region public override void UpdateEffectiveViewportSizeInPixels(Size newViewportSizeInPixels)

    internal override void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels )
    {
      this.EffectiveViewportStart = 0.0;
      this.EffectiveViewportEnd = newViewportSizeInPixels.Width;

      // The extended viewport is 1.2 times the visible width, split evenly as 10% on each side.
      // Example: width 800 gives effective 0 to 800 and extended -80 to 880.
      Double effectiveViewportFraction = newViewportSizeInPixels.Width * 1.2;
      Double fraction = ( effectiveViewportFraction - newViewportSizeInPixels.Width );
      Double fractionSide = fraction / 2.0;

      this.ExtendedViewportStart = this.EffectiveViewportStart - fractionSide;
      this.ExtendedViewportEnd = (( Double )this.EffectiveViewportEnd) + fractionSide;

      this.StartOffsetIndex = this.EffectiveViewportStart;

      this.ResetPositioningIndexes();
    }

    #endregion

    #region overide void CorrectViewportSize

    internal override void CorrectViewportSize( Double itemsInViewport, ref Size viewport )
    {
      // Only the width is replaced, and with a count of items rather than pixels; the height is
      // kept.
      viewport.Width = itemsInViewport;
    }

    #endregion

    #region override Point PlaceStickyHeader( )

    internal override Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle )
    {
      Point placeStickyHeader = new Point( 0, 0 );
      angle = 0;
      placeStickyHeader.Y = lastContainerOfTheGroupPosition.Y;
      // Keeps the header at X 0 until the group's last container ends less than one header width
      // from the left, then pushes it left along with that container. Example: last container at X
      // 50, item 200 and header 300 give -50; at X 150 the sum would be 50, which is clamped to 0.
      placeStickyHeader.X = lastContainerOfTheGroupPosition.X + m_cachedItemContainerSize.Width - containerSize.Width;

      if( placeStickyHeader.X > 0.0 )
      {
        placeStickyHeader.X = 0.0;
      }

      return placeStickyHeader;
    }

    #endregion

    #region internal override double GetGroupHeaderProportion()

    internal override Double GetGroupHeaderProportion()
    {
      // Share of one group-plus-item width taken by the group container. Example: group 100 and
      // item 200 give about 0.33.
      return m_cachedGroupContainerSize.Width / (m_cachedGroupContainerSize.Width + m_cachedItemContainerSize.Width);
    }

    #endregion

    internal override Size GetCorrectedContainerSize( Size containerSize, Size viewportSize )
    {
      // Width is kept; height is capped at the viewport height.
      return new Size( containerSize.Width, Math.Min( viewportSize.Height, containerSize.Height ) );
    }

    /// <summary>
    /// Fraction of the container's width inside EffectiveViewportStart to EffectiveViewportEnd: 0
    /// when wholly outside, 1 when wholly inside, otherwise the overlap divided by the width.
    /// Example: with a viewport of 0 to 800, a container at X -50 with width 200 overlaps 150 px,
    /// which gives 0.75.
    /// </summary>
    protected internal override double GetContainerProportionInEffectiveViewport( Size containerSize, Point containerPosition )
    {
      Double containerWidth = containerSize.Width;

      Double containerLeft = containerPosition.X;
      Double containerRight = containerPosition.X + containerWidth;


      Double intersectionWidth = 0;

      if( containerLeft < this.EffectiveViewportStart )
      {
        if( containerRight < this.EffectiveViewportStart )
        {
          return 0.0;
          // No items visible
        }
        else
        {
          intersectionWidth = containerRight - this.EffectiveViewportStart;
          return intersectionWidth / containerWidth;
        }

      }
      else
      {
        if( containerRight > this.EffectiveViewportEnd )
        {
          if( containerLeft > this.EffectiveViewportEnd )
          {
            return 0.0;
            // No items visible
          }
          else
          {
            intersectionWidth = this.EffectiveViewportEnd - containerLeft;
            return intersectionWidth / containerWidth;
          }

        }
        else
        {
          return 1.0;
          // Item totally visible
        }
      }
    }
  }
}
