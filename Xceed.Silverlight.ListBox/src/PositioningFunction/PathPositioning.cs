/*
 * Places containers along an arbitrary path given as a list of flattened points. GetFittingMatrix
 * scales and offsets the path into the cached viewport size according to Stretch and Padding, and
 * GetPathTotalLength measures the fitted path; UpdateComputedPath refreshes both whenever the
 * cached viewport size changes. Container positions are kept as one-dimensional distances in the
 * base counters, and GetPositionForDistance turns each distance into a point and an optional angle
 * on the fitted path. UpdateEffectiveViewportSizeInPixels has to run before any placement, because
 * placement reads the fitting matrix and the total length.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Xceed.Silverlight.ListBox.PositioningFunction
{
  internal class PathPositioning : PositioningFunctionBase
  {
    #region Private data members

    /// <summary>
    /// Points of the flattened path in path coordinates; each pair of consecutive points is treated
    /// as a straight segment.
    /// </summary>
    private List<Point> m_pointsOnFlattenedPath;
    private Thickness m_padding = new Thickness();
    private Rect m_pathBound = new Rect( new Point( 0, 0 ), Size.Empty );
    /// <summary>
    /// Length of the fitted path in viewport pixels, which also becomes the span of the extended
    /// viewport.
    /// </summary>
    private Double m_pathTotalLength;
    /// <summary>
    /// Scale-and-offset transform from path coordinates to viewport pixels; it stays null until
    /// UpdateComputedPath first runs.
    /// </summary>
    private MatrixTransform m_fittingMatrix;
    /// <summary>
    /// Cleared by PrepareLayoutPass; the next forward placement then anchors both position
    /// counters.
    /// </summary>
    private bool m_firstContainerLayouted;

    private Double m_cachedPartialOffset = 0;
    private Size m_viewportCachedSize = Size.Empty;
    private Size m_cachedItemContainerSize = new Size( 0, 0 );

    #endregion

    #region Constructors

    internal PathPositioning( List<Point> pointsOnFlattenedPath, Rect pathBounds, Thickness padding,
      Stretch stretch, ContainerOrientation containerOrientation, Double containerPadding, Double startOffset )
    {
      this.Stretch = stretch;
      this.ContainerOrientation = containerOrientation;
      this.ContainerPadding = containerPadding;
      this.StartOffset = startOffset;
      // Listens to its own change notifications, so a new cached viewport size refits the path.
      PropertyChanged += new PropertyChangedEventHandler( OnPropertyChanged );

      m_padding = padding;
      m_pointsOnFlattenedPath = pointsOnFlattenedPath;
      m_pathBound = pathBounds;
    }

    #endregion

    #region public override String DisplayName

    internal override String DisplayName
    {
      get
      {
        return "Path Positioning function";
      }
    }

    #endregion

    #region Public property

    internal Thickness Padding
    {
      get
      {
        return m_padding;
      }
      set
      {
        // Only ViewportCachedSize triggers a refit, so a new padding reaches the fitting matrix at
        // the next viewport size change.
        if( m_padding != value )
        {
          m_padding = value;
          NotifyPropertyChanged( "Padding" );
        }
      }
    }

    internal Double ContainerPadding
    {
      get;
      private set;
    }

    internal Stretch Stretch
    {
      get;
      set;
    }

    internal ContainerOrientation ContainerOrientation
    {
      get;
      private set;
    }


    public Double StartOffset
    {
      get;
      private set;
    }

    #endregion

    #region Private property

    /// <summary>
    /// Raises ViewportCachedSize only on an actual change, and OnPropertyChanged uses that
    /// notification to refit the path.
    /// </summary>
    private Size ViewportCahcedSize
    {
      get
      {
        return m_viewportCachedSize;
      }
      set
      {
        if( m_viewportCachedSize != value )
        {
          m_viewportCachedSize = value;
          NotifyPropertyChanged( "ViewportCachedSize" );
        }
      }
    }

    #endregion

    internal override void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize )
    {
      m_firstContainerLayouted = false;
      m_cachedPartialOffset = partialOffset;
      m_cachedItemContainerSize = itemContainerSize;
    }

    #region protected override Point GetPositionToPlaceContainerForward(Size container, Int32 containerDataItemIndex, Boolean visible)

    internal override void PlaceContainerForward(
      Size container,
      bool isGroupContainer,
      out Point containerPosition,
      out Double containerProportionInViewport,
      out Int32 layoutProgressionPercentage,
      out Double rotateAngle )
    {
      containerProportionInViewport = 1.0;
      containerPosition = new Point();
      rotateAngle = 0;

      // If 
      // 1: the group arrange is after the containers arrange, it means there is no need to put them to a certain position
      // 2: If this is the first pass (layout rebuild), the first container shouldn't have paddinp the right, it measn the
      // padding is only to the left or top because we don't know wich direction the scrolling will be  
      Double containerWidthWithPadding = container.Width + this.ContainerPadding;

      if( !m_firstContainerLayouted )
      {
        // Distance along the path by which the first container starts before the anchor:
        // partialOffset times the padded width, or for a group container partialOffset times the
        // padded group width plus one padded item width.
        Double selectedOffsetIndex = 0;
        // If it's the group container, we have to substract the containers that are in between the start
        // offset and the group container
        if( !isGroupContainer )
        {
          // The position is based on the number of items in the group, 
          // We can set the variable before the Call to this function, to make it nicer.
          selectedOffsetIndex = m_cachedPartialOffset * containerWidthWithPadding;
        }
        else
        {
          selectedOffsetIndex = m_cachedPartialOffset * (containerWidthWithPadding + m_cachedItemContainerSize.Width + ContainerPadding);
        }

        // StartOffset is a fraction of the effective viewport length. Example: 0.1 of a 600 px
        // span is 60 px; with partialOffset 0.5 on a 100 px item with 20 px padding the shift is
        // also 60, so the first container starts at 0 when StartOffsetIndex is 0.
        Double startOffsetInPixels = this.StartOffset * (EffectiveViewportEnd - EffectiveViewportStart);

        // First container, we have to adapt the indexes
        this.IndexPositionTopBottom = startOffsetInPixels + this.StartOffsetIndex - selectedOffsetIndex;
        // Both counters share the anchor, so backward placements continue from where the first
        // forward container starts.
        this.IndexPositionBottomUp = startOffsetInPixels + this.StartOffsetIndex - selectedOffsetIndex;
        m_firstContainerLayouted = true;
      }

      // Counters are relative to the effective viewport start, while the path is measured from the
      // extended viewport start. Example: a total length of 900 puts ExtendedViewportStart at
      // -150, so counter 0 lies 150 px along the path.
      Double distance = IndexPositionTopBottom - ExtendedViewportStart;

      GetPositionForDistance( distance, m_fittingMatrix, out containerPosition, out rotateAngle );
      // Progression is the distance as a whole percentage of the path, truncated. Example: 150 of
      // 900 gives 16.
      layoutProgressionPercentage = ( Int32 )(( distance / m_pathTotalLength ) * 100.0);
      // Visibility is measured on the one-dimensional distance passed in as X, not on the
      // two-dimensional path point.
      containerProportionInViewport = this.GetContainerProportionInEffectiveViewport( container, new Point( this.IndexPositionTopBottom, 0 ) );

      // Advances after placing, so the next container begins where this one and its padding end.
      IndexPositionTopBottom += container.Width + ContainerPadding;
    }

    #endregion

    #region protected override Point GetStartPlaceContainerBackward(Int32 containerDataItemIndex, Double containerWidth, out Boolean visible)

    internal override void PlaceContainerBackward(
      Size container,
      bool isGroupContainer,
      out Point containerPosition,
      out Double containerProportionInViewport,
      out Int32 layoutProgressionPercentage,
      out Double rotateAngle )
    {
      containerProportionInViewport = 1.0;
      containerPosition = new Point();
      rotateAngle = 0;

      // Moves back by width plus padding before placing, so this container ends where the previous
      // backward one began.
      IndexPositionBottomUp -= container.Width + ContainerPadding;
      Double distance = IndexPositionBottomUp - ExtendedViewportStart;

      GetPositionForDistance( distance, m_fittingMatrix, out containerPosition, out rotateAngle );
      layoutProgressionPercentage = ( Int32 )(( distance / m_pathTotalLength ) * 100.0);
      containerProportionInViewport = this.GetContainerProportionInEffectiveViewport( container, new Point( this.IndexPositionBottomUp, 0 ) );
    }

    #endregion

    #region protected override Point GetBringIntoViewPositionForContainer(Size containerSize, SourceIndexOffsetIdentifiers selectedOffsetIdentifier)

    internal override Point GetBringIntoViewPositionForContainer( Size groupHeaderContainerSize, Size itemContainerSize, Size viewportSize, Boolean forwardScrolling )
    {
      throw new NotSupportedException( "This method shoudn't be call for the path positionning" );
    }

    #endregion

    #region public override double GetScrollOffsetDifferenceBetweenVisibleIndexAndTargetContainerFirstLine(Point itemContainerPosition, Point targetPosition)

    internal override double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize )
    {
      throw new NotSupportedException( "This method shoudn't be call for the path positionning" );
    }

    #endregion

    #region public override Rect AdjustStickyHeaderSize(Size stickyHeaderSize, Rect viewportVisibilityRect)

    internal override Rect GetCorrectedViewportVisibilityRect( Size stickyHeaderSize, Rect viewportVisibilityRect )
    {
      // Returns the rectangle unchanged; a sticky header does not reduce visibility in this
      // layout.
      return viewportVisibilityRect;
    }

    #endregion

    #region public override void UpdateEffectiveViewportSizeInPixels(Size newViewportSizeInPixels)

    internal override void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels )
    {
      this.ViewportCahcedSize = newViewportSizeInPixels;

      // When the size differs, the property notification has already refitted the path; this
      // branch covers a first call whose size caused no change while no matrix exists yet.
      if( m_fittingMatrix == null )
      {
        this.UpdateComputedPath();
      }

      // The effective viewport covers two thirds of the path length, and the remaining third is
      // split equally before and after it. Example: length 900 gives effective 0 to 600 and
      // extended -150 to 750.
      Double effectiveViewportFraction = m_pathTotalLength / 1.5;
      Double fraction = ( m_pathTotalLength - effectiveViewportFraction );
      Double fractionSide = fraction / 2.0;

      this.EffectiveViewportStart = 0;
      this.EffectiveViewportEnd = effectiveViewportFraction;

      this.ExtendedViewportStart = EffectiveViewportStart - fractionSide;
      this.ExtendedViewportEnd = EffectiveViewportEnd + fractionSide;
      this.StartOffsetIndex = EffectiveViewportStart;

      this.ResetPositioningIndexes();
    }

    #endregion

    #region overide void CorrectViewportSize

    internal override void CorrectViewportSize( Double itemsInViewport, ref Size viewportSize )
    {
      // Only the height is forced to 1; the width and itemsInViewport are not used.
      viewportSize.Height = 1;
    }

    #endregion

    #region override Point PlaceStickyHeader( )

    internal override Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle )
    {
      Point result;
      // Ignores its inputs and puts the header at the path point where the effective viewport
      // starts. Example: length 900 gives distance 150.
      Double distance = this.EffectiveViewportStart - this.ExtendedViewportStart;
      GetPositionForDistance( distance, m_fittingMatrix, out result, out angle );
      return result;
    }

    #endregion

    protected internal override double GetContainerProportionInEffectiveViewport( Size containerSize, Point containerPosition )
    {
      // Padding counts as part of the container. Example: distance -30, width 100 and padding 20
      // give a right edge of 90 and a proportion of 90 / 120 = 0.75.
      Double containerWidth = containerSize.Width + this.ContainerPadding;

      Double containerLeft = containerPosition.X;
      Double containerRight = containerPosition.X + containerWidth;

      Double intersectionWidth = 0;

      if( containerLeft < this.EffectiveViewportStart )
      {
        if( containerRight < this.EffectiveViewportStart )
        {
          return 0.0; // No items visible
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
            return 0.0; // No items visible
          }
          else
          {
            intersectionWidth = this.EffectiveViewportEnd - containerLeft;
            return intersectionWidth / containerWidth;
          }

        }
        else
        {
          return 1.0;  // Item totally visible
        }
      }
    }

    internal override double GetGroupHeaderProportion()
    {
      throw new NotSupportedException( "This method shoudn't be call for the path positionning" );
    }

    internal override Size GetCorrectedContainerSize( Size containerSize, Size viewportSize )
    {
      // Returns the size unchanged, with no cap on the height.
      return new Size( containerSize.Width, containerSize.Height );
    }

    private void OnPropertyChanged( Object sender, PropertyChangedEventArgs e )
    {
      if( e.PropertyName == "ViewportCachedSize" )
      {
        UpdateComputedPath();
      }
    }

    /// <summary>
    /// Sums straight-line distances between consecutive transformed points and skips points equal
    /// to the previous one. Measuring after the transform gives the length in viewport pixels.
    /// Example: fitted points (0,0), (3,4), (3,4), (6,8) give 5 + 5 = 10.
    /// </summary>
    private Double GetPathTotalLength( MatrixTransform fitToViewport )
    {
      Point previousPoint = fitToViewport.Transform( m_pointsOnFlattenedPath[ 0 ] );
      Int32 count = m_pointsOnFlattenedPath.Count;
      Point afterTransformed = previousPoint;
      Point currentPoint;
      Double totalLength = 0.0;

      // There must be at least 2 points to do something.
      if( count >= 2 )
      {
        for( Int32 counter = 1; counter < count; counter++ )
        {
          currentPoint = fitToViewport.Transform( m_pointsOnFlattenedPath[ counter ] );

          if( currentPoint == afterTransformed )
          {
            afterTransformed = currentPoint;
            continue;
          }

          totalLength += Math.Sqrt( Math.Pow( currentPoint.Y - afterTransformed.Y, 2 ) + Math.Pow( currentPoint.X - afterTransformed.X, 2 ) );
          afterTransformed = currentPoint;
        }
      }

      return totalLength;
    }

    /// <summary>
    /// Walks the fitted segments and accumulates length until the running total reaches the target,
    /// then interpolates linearly inside that segment. It returns false and leaves position at
    /// InvalidPosition when there are fewer than two points or the target lies beyond the path's
    /// end. A negative target lands on the first segment, extended backwards past the first point.
    /// </summary>
    private bool GetPositionForDistance( Double targetDistanceFromPathBeginning, MatrixTransform fitToViewport, out Point position, out double angle )
    {
      Boolean result = false;
      Double distancePathBeginningFromCurrentPoint = 0.0;
      Double currentDistanceFromPathBeginning = 0.0;
      Double distanceToTravelOnPortion = 0.0;
      Point previousPoint = fitToViewport.Transform( m_pointsOnFlattenedPath[ 0 ] );
      Int32 count = m_pointsOnFlattenedPath.Count;
      Point afterTransformed = previousPoint;
      position = PositioningFunctionBase.InvalidPosition;
      angle = 0;

      // There must be at least 2 points to do something.
      if( count < 2 )
      {
        return result;
      }

      for( Int32 counter = 1; counter < count; counter++ )
      {
        Point currentPoint = fitToViewport.Transform( m_pointsOnFlattenedPath[ counter ] );

        if( currentPoint == afterTransformed )
        {
          afterTransformed = currentPoint;
          continue;
        }

        Double distancePortion = Math.Sqrt( Math.Pow( currentPoint.Y - afterTransformed.Y, 2 ) + Math.Pow( currentPoint.X - afterTransformed.X, 2 ) );

        currentDistanceFromPathBeginning += distancePortion;

        if( currentDistanceFromPathBeginning >= targetDistanceFromPathBeginning )
        {
          // Offset into the segment that contains the target. Example: with segments of 5 and 5
          // and a target of 7, the walk stops on the second segment, 2 of 5 along it, so the point
          // lies 40% of the way.
          distanceToTravelOnPortion = targetDistanceFromPathBeginning - distancePathBeginningFromCurrentPoint;
          // The target distance is in this portion...

          // Interpolate the X coordinate corresponding to the Y coordinate, on the portion of the flattened path containing the point for the wanted distance with this Y.

          Double differenceX = currentPoint.X - afterTransformed.X;
          Double differenceY = currentPoint.Y - afterTransformed.Y;
          // A vertical segment divides by zero and gives an infinite tangent, which Atan turns
          // into plus or minus 90 degrees.
          Double tangente = differenceY / differenceX;
          Double angleInRadian = Math.Atan( tangente );

          Double coefficientTravelOnPortion = distanceToTravelOnPortion / distancePortion;

          Double xDistanceTravelInportion = coefficientTravelOnPortion * differenceX;
          Double yDistanceTravelInportion = coefficientTravelOnPortion * differenceY;

          position = new Point( afterTransformed.X + xDistanceTravelInportion, afterTransformed.Y + yDistanceTravelInportion );
          // Angles are computed only for OrientOnPath and otherwise stay 0. Atan covers -90 to 90
          // degrees, so 180 is added when the segment points left. Example: dx -3 and dy 4 give
          // -53.13 + 180 = 126.87 degrees.
          if( this.ContainerOrientation == ContainerOrientation.OrientOnPath )
          {
            // Adjust the correct quadran for the angle, because using trigonametry, the angle start at 0
            // on the right.

            if( differenceX >= 0 && differenceY >= 0 )
            {
              // Qaudran no 4
              angle = 180.0 * Math.Atan( tangente ) / Math.PI;
            }
            else if( differenceX < 0 && differenceY >= 0 )
            {
              // Qaudran no 3
              angle = 180.0 * (Math.PI + Math.Atan( tangente )) / Math.PI;
            }
            else if( differenceX < 0 && differenceY < 0 )
            {
              // Qaudran no 2
              angle = 180.0 * (Math.PI + Math.Atan( tangente )) / Math.PI;
            }
            else if( differenceX >= 0 && differenceY < 0 )
            {
              // Qaudran no 1
              angle = 180.0 * Math.Atan( tangente ) / Math.PI;
            }
          }

          result = true;
          break;
        }

        distancePathBeginningFromCurrentPoint += distancePortion;
        afterTransformed = currentPoint;
      }

      return result;
    }

    /// <summary>
    /// Builds x' = x * scaleX + offsetX and y' = y * scaleY + offsetY. Fill scales each axis to the
    /// viewport minus padding, Uniform uses the smaller scale for both axes and centers the path on
    /// the other axis, and UniformToFill uses the larger scale without centering. None keeps scale
    /// 1 and offsets by padding plus the bounds position.
    /// </summary>
    private MatrixTransform GetFittingMatrix( Size viewport, Stretch stretch )
    {
      Double scaleX = 1.0;
      Double scaleY = 1.0;
      Double additionalX = 0.0;
      Double additionalY = 0.0;
      Double offsetX = m_padding.Left;
      Double offsetY = m_padding.Top;

      if( stretch != Stretch.None )
      {
        scaleX = ( viewport.Width - ( m_padding.Left + m_padding.Right ) ) / ( m_pathBound.Width );
        scaleY = ( viewport.Height - ( m_padding.Top + m_padding.Bottom ) ) / ( m_pathBound.Height );

        switch( stretch )
        {
          case Stretch.Fill:
            offsetX = ( m_padding.Left - ( m_pathBound.X * scaleX ) );
            offsetY = ( m_padding.Top - ( m_pathBound.Y * scaleY ) );
            break;

          // The content preserves its original aspect ratio, and it fits the full height of the content while still fitting into the content container.
          case Stretch.Uniform:
            // Example: a 400 by 300 viewport without padding and 100 by 100 bounds at the origin
            // give scales 4 and 3, so the else branch runs: both scales become 3 and the path gets
            // (400 - 300) / 2 = 50 px on the left.
            if( scaleX < scaleY )
            {
              scaleY = scaleX;
              Double usableHeight = viewport.Height - (m_padding.Top + m_padding.Bottom);
              additionalY = ( usableHeight - ( m_pathBound.Height * scaleY ) ) / 2.0;
              offsetX = ( m_padding.Left - ( m_pathBound.X * scaleX ) );
              offsetY = ( m_padding.Top + additionalY - ( m_pathBound.Y * scaleY ) );
            }
            else
            {
              scaleX = scaleY;
              Double usableWidth = viewport.Width - (m_padding.Left + m_padding.Right);
              additionalX = ( usableWidth - ( m_pathBound.Width * scaleX ) ) / 2.0;
              offsetX = ( m_padding.Left + additionalX - ( m_pathBound.X * scaleX ) );
              offsetY = ( m_padding.Top - ( m_pathBound.Y * scaleY ) );
            }
            break;

          case Stretch.UniformToFill:
            if( scaleX < scaleY )
            {
              scaleX = scaleY;
              offsetX = ( m_padding.Left - ( m_pathBound.X * scaleX ) );
              offsetY = ( m_padding.Top - ( m_pathBound.Y * scaleY ) );
            }
            else
            {
              scaleY = scaleX;
              offsetX = ( m_padding.Left - ( m_pathBound.X * scaleX ) );
              offsetY = ( m_padding.Top - ( m_pathBound.Y * scaleY ) );
            }
            break;
        }
      }
      else
      {
        offsetX = ( m_padding.Left + ( m_pathBound.X * scaleX ) );
        offsetY = ( m_padding.Top + ( m_pathBound.Y * scaleY ) );
      }

      Matrix m = new Matrix( scaleX, 0.0, 0.0, scaleY, offsetX, offsetY );

      MatrixTransform transform = new MatrixTransform() { Matrix = m };
      return transform;
    }

    private void UpdateComputedPath()
    {
      // The length depends on the matrix, so the matrix is rebuilt first.
      m_fittingMatrix = this.GetFittingMatrix( m_viewportCachedSize, this.Stretch );
      m_pathTotalLength = this.GetPathTotalLength( m_fittingMatrix );
    }
  }
}
