/*
 * Provides a positioning function whose only member that returns normally is DisplayName, which
 * gives a fixed label. Every other override, from layout-pass preparation through container
 * placement, sticky headers and viewport sizing, throws NotSupportedException. Code that holds
 * this instance must therefore not make the per-container positioning calls that
 * VerticalPositioning answers.
 */
using System;
using System.Windows;

namespace Xceed.Silverlight.ListBox.PositioningFunction
{
	internal class VerticalWrapPositioning : PositioningFunctionBase
	{
		internal override string DisplayName
		{
			get
			{
				return "Vertical Wrap Positioning function";
			}
		}

		/// <summary>
		/// Throws before touching any state, so no layout pass is ever prepared and later calls
		/// have no cached sizes or offsets to read.
		/// </summary>
		internal override void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		/// <summary>
		/// Both placement methods throw before assigning their out parameters, so a caller never
		/// gets a position, proportion, progression or angle back.
		/// </summary>
		internal override void PlaceContainerForward( Size container, bool isGroupContainer,
			out Point containerPosition, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		internal override void PlaceContainerBackward( Size container, bool isGroupContainer,
			out Point containerPosition, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		internal override Point GetBringIntoViewPositionForContainer( Size groupHeaderContainerSize, Size itemContainerSize, Size viewportSize, bool forwardScrolling )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		internal override double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		internal override Rect GetCorrectedViewportVisibilityRect( Size stickyHeaderSize, Rect viewportVisibilityRect )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		/// <summary>
		/// This class never sets viewport bounds, because this override throws instead of updating
		/// them.
		/// </summary>
		internal override void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		internal override void CorrectViewportSize( double itemsInViewport, ref Size viewport )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		internal override Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		internal override double GetGroupHeaderProportion()
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		internal override Size GetCorrectedContainerSize( Size containerSize, Size viewportSize )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}

		/// <summary>
		/// Also throws, so visibility proportions cannot be computed through this instance either.
		/// </summary>
		protected internal override double GetContainerProportionInEffectiveViewport( Size containerSize, Point containerPosition )
		{
			throw new NotSupportedException( "This method shoudn't be call for the wrap positionning" );
		}
	}
}
