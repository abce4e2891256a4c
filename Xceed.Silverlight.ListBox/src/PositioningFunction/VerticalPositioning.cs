/*
 * Stacks containers in one column at X = 0 and tracks their Y positions in pixels.
 * UpdateEffectiveViewportSizeInPixels sets the visible and extended viewport bounds.
 * PrepareLayoutPass caches the partial offset and container sizes for one pass, and the first
 * PlaceContainerForward call of that pass turns the partial offset into a pixel shift applied to
 * both running indexes. Forward placement then walks down from that start and backward placement
 * walks up, and each container's visible fraction is measured against the effective viewport.
 */
using System;
using System.Windows;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.ListBox.PositioningFunction
{
	internal class VerticalPositioning : PositioningFunctionBase
	{
		private Size m_cachedGroupContainerSize = new Size(0, 0);
		private Size m_cachedItemContainerSize = new Size(0, 0);
		/// <summary>
		/// Cleared by PrepareLayoutPass so that only the first forward placement of a pass
		/// recomputes the start positions.
		/// </summary>
		private bool m_firstContainerLayouted;

		// The offset must be cached because if it used while setting the container is 
		// position, the computation could be wrong depending on how the value is updated
		// and when the layout is invoked.
		private double m_cachedPartialOffset;

		#region Constructors

		internal VerticalPositioning()
		{
		}

		#endregion

		#region Internal Properties

		internal override string DisplayName
		{
			get
			{
				return "Vertical Positioning function";
			}
		}

		internal override bool IsScrollOffsetDifferenceBetweenPositionsSupported
		{
			get
			{
				return true;
			}
		}

		#endregion Internal Properties

		internal override void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize )
		{
			m_firstContainerLayouted = false;
			m_cachedPartialOffset = partialOffset;
			m_cachedItemContainerSize = itemContainerSize;
			m_cachedGroupContainerSize = groupContainerSize;
		}

		internal override void PlaceContainerForward( Size container, bool isGroupContainer,
			out Point containerPosition, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
		{
			double z = container.Height;

			//calculate offset if this is the first container layouted in the layout pass
			if( !m_firstContainerLayouted )
			{
				double offset = 0;

				// A group header's offset spans the header plus one item: with a partial offset of
				// 0.5, a 20-pixel header and 30-pixel items, the shift is 0.5 * 50 = 25 pixels.
				if( isGroupContainer )
				{
					offset = m_cachedPartialOffset * ( container.Height + m_cachedItemContainerSize.Height );
				}
				else
				{
					offset = m_cachedPartialOffset * container.Height;
				}

				// Both running indexes start from the same shifted origin, so backward placement
				// continues just above the first forward container.
				IndexPositionTopBottom = StartOffsetIndex - offset;
				IndexPositionBottomUp = StartOffsetIndex - offset;

				m_firstContainerLayouted = true;
			}

			layoutProgressionPercentage = 100;
			rotateAngle = 0;

			containerPosition = new Point();

			containerPosition.X = 0;
			// The position is read before the index advances, so each container starts where the
			// previous one ended: heights 30 and 40 from 0 give Y values 0 and 30.
			containerPosition.Y = IndexPositionTopBottom;

			IndexPositionTopBottom += z;

			containerProportionInViewport = GetContainerProportionInEffectiveViewport( container, containerPosition );
		}

		internal override void PlaceContainerBackward( Size container, bool isGroupContainer,
			out Point containerPosition, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
		{
			double z = container.Height;
			// Here the index moves first, so the container's top lands one full height above the
			// previous backward position.
			IndexPositionBottomUp -= z;

			layoutProgressionPercentage = 100;
			rotateAngle = 0;

			containerPosition = new Point();

			containerPosition.X = 0;
			containerPosition.Y = IndexPositionBottomUp;

			containerProportionInViewport = this.GetContainerProportionInEffectiveViewport( container, containerPosition );
		}

		internal override Point GetBringIntoViewPositionForContainer( Size groupHeaderContainerSize, Size itemContainerSize, Size viewportSize, bool forwardScrolling )
		{
			double yPosition = 0;

			// Backward scrolling puts the target just below the group header's height. Forward
			// scrolling aligns the target's bottom with the viewport bottom, so a 400-pixel
			// viewport and a 30-pixel item give Y 370.
			if( !forwardScrolling )
			{
				yPosition = groupHeaderContainerSize.Height;
			}
			else
			{
				yPosition = viewportSize.Height - itemContainerSize.Height;
			}

			return new Point( 0, yPosition );
		}

		internal override double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize )
		{
			double difference = originalPosition.Y - targetPosition.Y;
			// The result is in container units: moving from Y 100 to Y 40 with 30-pixel containers
			// gives 2.
			double offset = difference / containerSize.Height;

			return offset;
		}

		internal override Rect GetCorrectedViewportVisibilityRect( Size stickyHeaderSize, Rect viewportVisibilityRect )
		{
			viewportVisibilityRect.Y += stickyHeaderSize.Height;
			viewportVisibilityRect.Height -= stickyHeaderSize.Height;

			return viewportVisibilityRect;
		}

		internal override void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels )
		{
			// Update the sizes of the viewports
			EffectiveViewportStart = 0;
			EffectiveViewportEnd = newViewportSizeInPixels.Height;

			// The extended viewport adds half the viewport height, split between both ends, so a
			// 400-pixel viewport gives a range of -100 to 500.
			double extendedTotalHeight = newViewportSizeInPixels.Height * 1.5;
			double extendedBorderSizes = extendedTotalHeight - newViewportSizeInPixels.Height;
			double extendedBorderSizesEach = extendedBorderSizes / 2;

			ExtendedViewportStart = EffectiveViewportStart - extendedBorderSizesEach;
			ExtendedViewportEnd = EffectiveViewportEnd + extendedBorderSizesEach;

			StartOffsetIndex = EffectiveViewportStart;

			ResetPositioningIndexes();
		}

		internal override void CorrectViewportSize( double itemsInViewport, ref Size viewport )
		{
			// The height is replaced by the item count, so the viewport height is then expressed
			// in items rather than pixels.
			viewport.Height = itemsInViewport;
		}

		internal override Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle )
		{
			Point newPosition = new Point( 0, 0 );
			angle = 0;

			newPosition.X = lastContainerOfTheGroupPosition.X;

			// Aligns the header's bottom with the bottom of the group's last item, then caps the
			// result at 0 so the header never moves below the viewport top. A last item at Y -10
			// with 30-pixel items and a 40-pixel header gives -20, while Y 100 gives 90, which is
			// capped to 0.
			newPosition.Y = lastContainerOfTheGroupPosition.Y + m_cachedItemContainerSize.Height - containerSize.Height;
			newPosition.Y = Math.Min( 0, newPosition.Y );

			return newPosition;
		}

		internal override double GetGroupHeaderProportion()
		{
			// A 20-pixel header and 30-pixel items give 0.4; if both cached heights are 0, the
			// division gives NaN.
			return ( m_cachedGroupContainerSize.Height / ( m_cachedGroupContainerSize.Height + m_cachedItemContainerSize.Height ) );
		}

		internal override Size GetCorrectedContainerSize( Size containerSize, Size viewportSize )
		{
			// Only the width is capped to the viewport; the height passes through unchanged.
			return new Size( Math.Min( viewportSize.Width, containerSize.Width ), containerSize.Height );
		}

		protected internal override double GetContainerProportionInEffectiveViewport( Size containerSize, Point containerPosition )
		{
			double containerLogicalSize = containerSize.Height;
			double containerLogicalStart = containerPosition.Y;
			double containerLogicalEnd = containerPosition.Y + containerLogicalSize;

			double proportion = 0;

			// Container partially at the start of the viewport
			if( containerLogicalStart < EffectiveViewportStart )
			{
				// Container is completly outside viewport on the start-side
				if( containerLogicalEnd < EffectiveViewportStart )
				{
					return 0;
				}
				else
				{
					// A container spanning -10 to 20 with the viewport starting at 0 shows 20 of
					// its 30 pixels, about 0.67.
					proportion = containerLogicalEnd - EffectiveViewportStart;
					return proportion / containerLogicalSize;
				}
			}
			// Container partially at the end of the viewport
			else if( containerLogicalEnd > EffectiveViewportEnd )
			{
				// Container is completly outside viewport on the end-side
				if( containerLogicalStart > EffectiveViewportEnd )
				{
					return 0;
				}
				else
				{
					proportion = EffectiveViewportEnd - containerLogicalStart;
					return proportion / containerLogicalSize;
				}
			}
			// Container fully inside the viewport
			else
			{
				return 1;
			}
		}
	}
}
