/*
 * Animates a list box layout change in which items are inserted. DetermineLayoutChangesCore
 * measures the block of added containers and stores how far the other items shift.
 * PrepareContainerCore then attaches animations to each container according to its change type,
 * and UpdateContainerCore advances them with the normalized elapsed time. Added containers only
 * fade in opacity; removed ones get size, opacity, rotation and position animations driven by the
 * stored shift; changed ones get position, rotation and scale animations. The shift in
 * m_translation is state shared by the two phases, so preparing a removed container uses the
 * result of the most recent DetermineLayoutChangesCore call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Xceed.Silverlight.ListBox
{
  internal class AddingItemTransitionAnimation : TransitionAnimation
  {
    /// <summary>
    /// PowerEase EaseIn with power 9 follows t^9, so at half the duration only about 0.002 of the
    /// opacity change has happened (0.5^9 = 1/512), and the fade lands almost entirely at the end.
    /// </summary>
    private IEasingFunction m_opacityEasing;
    private IEasingFunction m_addedItemsMovementEasing;
    /// <summary>
    /// EaseInOut with power 6 is shared by every animation on changed and removed containers, so
    /// they all start and stop gently on the same curve.
    /// </summary>
    private IEasingFunction m_otherItemsMovementEasing;
    /// <summary>
    /// Shift along the layout axis, taken from the added containers' bounding box; the unused axis
    /// holds NaN, and both axes are NaN when nothing was added.
    /// </summary>
    private Point m_translation = new Point( 0, 0 );

    internal AddingItemTransitionAnimation(
                                             ListBoxAnimationSettings animationSettings )
      : base( animationSettings.GetAddingItemDuration() )
    {
      PowerEase opacityEasing = new PowerEase
      {
        EasingMode = EasingMode.EaseIn,
        Power = 9
      };

      PowerEase addedItemMovementEasing = new PowerEase
      {
        EasingMode = EasingMode.EaseIn,
        Power = 6
      };

      PowerEase otherItemsMovementEasing = new PowerEase
      {
        EasingMode = EasingMode.EaseInOut,
        Power = 6
      };

      m_opacityEasing = opacityEasing;
      m_addedItemsMovementEasing = addedItemMovementEasing;
      m_otherItemsMovementEasing = otherItemsMovementEasing;
    }

    /// <summary>
    /// Picks which axis DetermineLayoutChangesCore measures: Height for Vertical, Width for any
    /// other value.
    /// </summary>
    internal Orientation Orientation { get; set; }

    internal override void AddContainer( ListBoxContainer container )
    {
      //the currently running transition already takes care of this
    }

    internal override LayoutChangeInfo CreateLayoutChangeInfo()
    {
      return new LayoutChangeInfo();
    }

    internal override void DetermineLayoutChangesCore( Dictionary<ListBoxContainer, LayoutChangeInfo> affectedElements )
    {
      //Retreive containers that have been added to the view and compute how far
      //the other items must be translated to "make room" for these containers
      //(we'll be space for them without making them visible)
      var addedContainers = affectedElements.Select( kvp => new { kvp, layoutChangeInfo = kvp.Value } )
                                            .Select( a => new { a, addedContainer = a.kvp.Key } )
                                            .Where( a => a.a.layoutChangeInfo.ChangeType == ChangeType.ElementAdded )
                                            .Select( a => a.addedContainer );

      // With no added containers both axes become NaN, and removed containers prepared afterwards
      // then receive NaN position and maximum-size changes.
      if( addedContainers.Count() <= 0 )
      {
        m_translation = new Point( Double.NaN, Double.NaN );
        return;
      }

      // Example: in a vertical list with added containers at Y 0 (height 20) and Y 20 (height 30),
      // the rectangle spans Y 0 to 50, so the shift becomes 50 on Y.
      var operationsRect = ComputeOperationsRect( addedContainers );

      // Vertical orientation shifts along Y by the added block's height; horizontal shifts along X
      // by its width. The other axis is NaN.
      if( Orientation == Orientation.Vertical )
      {
        m_translation.X = Double.NaN;
        m_translation.Y = operationsRect.Height;
      }
      else
      {
        m_translation.X = operationsRect.Width;
        m_translation.Y = Double.NaN;
      }
    }

    /// <summary>
    /// Every branch, including a change type not listed in the switch, returns true; unlisted types
    /// get no animation.
    /// </summary>
    internal override bool PrepareContainerCore( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      switch( changeInfo.ChangeType )
      {
        case ChangeType.ElementAdded:
          PrepareAddedElement( container, changeInfo );
          break;

        case ChangeType.ElementRemoved:
          PrepareRemovedElement( container, changeInfo );
          break;

        case ChangeType.ElementChanged:
          PrepareChangedElement( container, changeInfo );
          break;
      }

      return true;
    }

    internal override bool UpdateContainerCore( double normalizedElapsedTime, ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException();

      // Returns false whatever the progress; the only work is forwarding the normalized time to
      // the container's animations.
      container.UpdateAnimations( normalizedElapsedTime );

      return false;
    }

    internal override void CleanContainerCore( ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException();

      //Nothing to do
    }

    private void PrepareChangedElement( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      PositionAnimation positionAnimation = new PositionAnimation();
      RotateAnimation rotateAnimation = new RotateAnimation();
      ScaleAnimation scaleAnimation = new ScaleAnimation();

      positionAnimation.ParentTransition = this;
      positionAnimation.EasingFunction = m_otherItemsMovementEasing;
      rotateAnimation.ParentTransition = this;
      rotateAnimation.EasingFunction = m_otherItemsMovementEasing;
      scaleAnimation.ParentTransition = this;
      scaleAnimation.EasingFunction = m_otherItemsMovementEasing;

      positionAnimation.XChange = changeInfo.XChange;
      positionAnimation.YChange = changeInfo.YChange;
      rotateAnimation.AngleChange = changeInfo.AngleChange;
      scaleAnimation.ScaleChange = changeInfo.ScaleChange;

      container.AddAnimation( positionAnimation );
      container.AddAnimation( rotateAnimation );
      container.AddAnimation( scaleAnimation );
    }

    private void PrepareAddedElement( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      // Only added elements are checked for a null change; the other Prepare methods read
      // changeInfo directly.
      if( changeInfo == null )
        throw new ListBoxInternalException();

      var position = container.ActualComputedPosition;

      OpacityAnimation opacityAnimation = new OpacityAnimation();
      opacityAnimation.EasingFunction = m_opacityEasing;
      opacityAnimation.ParentTransition = this;
      opacityAnimation.AnimationDirection = AnimationDirection.ToReferencePosition;
      // The change is negated and paired with ToReferencePosition, whereas removed containers use
      // the unnegated value with FromReferencePosition.
      opacityAnimation.OpacityChange = -changeInfo.OpacityChange;

      container.AddAnimation( opacityAnimation );
    }

    private void PrepareRemovedElement( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      var position = container.ActualComputedPosition;

      SizeAnimation sizeAnimation = new SizeAnimation();
      OpacityAnimation opacityAnimation = new OpacityAnimation();
      RotateAnimation rotateAnimation = new RotateAnimation();
      PositionAnimation positionAnimation = new PositionAnimation();

      sizeAnimation.EasingFunction = m_otherItemsMovementEasing;
      sizeAnimation.ParentTransition = this;
      opacityAnimation.EasingFunction = m_otherItemsMovementEasing;
      opacityAnimation.ParentTransition = this;
      opacityAnimation.AnimationDirection = AnimationDirection.FromReferencePosition;
      rotateAnimation.EasingFunction = m_otherItemsMovementEasing;
      rotateAnimation.ParentTransition = this;
      positionAnimation.EasingFunction = m_otherItemsMovementEasing;
      positionAnimation.ParentTransition = this;
      positionAnimation.AnimationDirection = AnimationDirection.FromReferencePosition;

      // Position and maximum size both take the stored shift, so in a vertical list a removed
      // container moves and is capped by the added block's height while its X values receive NaN.
      positionAnimation.YChange = m_translation.Y;
      positionAnimation.XChange = m_translation.X;
      sizeAnimation.MaximumHeightChange = m_translation.Y;
      sizeAnimation.MaximumWidthChange = m_translation.X;
      rotateAnimation.AngleChange = changeInfo.AngleChange;
      opacityAnimation.OpacityChange = changeInfo.OpacityChange;

      container.AddAnimation( rotateAnimation );
      container.AddAnimation( opacityAnimation );
      container.AddAnimation( sizeAnimation );
      container.AddAnimation( positionAnimation );
    }

    /// <summary>
    /// Returns the union of the extents (offset plus width and height) of every container whose
    /// AbsoluteOffset has no NaN coordinate. Containers with a NaN coordinate are skipped. If none
    /// qualify, all four fields of the rectangle stay NaN.
    /// </summary>
    private Rect ComputeOperationsRect( IEnumerable<ListBoxContainer> elements )
    {
      var operationsRect = new Rect( Double.NaN, Double.NaN, Double.NaN, Double.NaN );
      // first turns true once any container contributes, and it decides whether the min and max
      // bounds are copied into the rectangle.
      bool first = false;
      var minX = Double.MaxValue;
      var minY = Double.MaxValue;
      // Double.MinValue is the most negative double, so any finite extent replaces the starting
      // maxima.
      var maxX = Double.MinValue;
      var maxY = Double.MinValue;

      foreach( var item in elements )
      {
        var offset = item.AbsoluteOffset;

        if( !Double.IsNaN( offset.X ) && !Double.IsNaN( offset.Y ) )
        {
          var height = item.AbsoluteElementHeight;
          var width = item.AbsoluteElementWidth;

          if( offset.X < minX )
            minX = offset.X;

          if( offset.Y < minY )
            minY = offset.Y;

          if( ( offset.X + width ) > maxX )
            maxX = offset.X + width;

          if( ( offset.Y + height ) > maxY )
            maxY = offset.Y + height;

          first = true;
        }
      }

      if( first )
      {
        operationsRect.X = minX;
        operationsRect.Y = minY;
        operationsRect.Width = maxX - minX;
        operationsRect.Height = maxY - minY;
      }

      return operationsRect;
    }
  }
}
