/*
 * Sits in the positioning-function hierarchy for wrap layout but implements none of its geometry.
 * Apart from DisplayName, every override here throws NotSupportedException, so layout code has to
 * handle wrap mode without calling the pass, placement, viewport, sticky-header or proportion
 * members of this type.
 */
using System;
using System.Windows;

namespace Xceed.Silverlight.ListBox.PositioningFunction
{
  internal class HorizontalWrapPositioning : PositioningFunctionBase
  {
    /// <summary>
    /// Returns a fixed label; it is the only member of this type that completes without throwing.
    /// </summary>
    internal override String DisplayName
    {
      get
      {
        return "Vertical Wrap Positioning function";
      }
    }

    /// <summary>
    /// Throws at once, so a layout pass can never be started through this type and no per-pass
    /// state is kept here.
    /// </summary>
    internal override void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize )
    {
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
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
      // Throwing leaves the out parameters unassigned, which C# allows; callers receive no
      // position, proportion, progression or angle.
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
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
      // Backward placement throws just as forward placement does, so containers cannot be placed
      // in either direction.
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
    }

    #endregion

    #region protected override Point GetBringIntoViewPositionForContainer(Size containerSize, SourceIndexOffsetIdentifiers selectedOffsetIdentifier)

    internal override Point GetBringIntoViewPositionForContainer( Size groupHeaderContainerSize, Size itemContainerSize, Size viewportSize, Boolean forwardScrolling )
    {
      // No bring-into-view point is computed for this layout.
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
    }

    #endregion

    #region public override double GetScrollOffsetDifferenceBetweenVisibleIndexAndTargetContainerFirstLine(Point itemContainerPosition, Point targetPosition)

    internal override double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize )
    {
      // No scroll-offset conversion between positions is offered here.
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
    }

    #endregion

    #region public override Rect AdjustStickyHeaderSize(Size stickyHeaderSize, Rect viewportVisibilityRect)

    internal override Rect GetCorrectedViewportVisibilityRect( Size stickyHeaderSize, Rect viewportVisibilityRect )
    {
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
    }

    #endregion

    #region public override void UpdateEffectiveViewportSizeInPixels(Size newViewportSizeInPixels)

    /// <summary>
    /// Because this throws, the effective and extended viewport bounds inherited from the base are
    /// never set by this type.
    /// </summary>
    internal override void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels )
    {
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
    }

    #endregion

    #region overide void CorrectViewportSize

    internal override void CorrectViewportSize( Double itemsInViewport, ref Size viewport )
    {
      // The viewport passed by reference is left unchanged when this throws.
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
    }

    #endregion

    #region override Point PlaceStickyHeader( )

    internal override Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle )
    {
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
    }

    #endregion

    #region internal override double GetGroupHeaderProportion()

    internal override Double GetGroupHeaderProportion()
    {
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
    }

    #endregion

    internal override Size GetCorrectedContainerSize( Size containerSize, Size viewportSize )
    {
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
    }

    /// <summary>
    /// Throws for internal and derived callers alike.
    /// </summary>
    protected internal override double GetContainerProportionInEffectiveViewport( Size containerSize, Point containerPosition )
    {
      throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
    }
  }
}
