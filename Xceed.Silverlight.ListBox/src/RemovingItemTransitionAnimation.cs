/*
 * Transition that animates the list when items are removed: removed containers fade, rotate and
 * resize, while added and changed containers receive position and size animations scaled by the
 * removed area. DetermineLayoutChangesCore first measures the bounding box of all removed
 * containers and stores it in the Remove* properties. The Prepare methods then read RemoveWidth or
 * RemoveHeight, chosen by Orientation. UpdateContainerCore advances each container's animations to
 * the shared normalized time. Containers added to a running transition through AddContainer
 * receive no animations.
 */
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Controls;

namespace Xceed.Silverlight.ListBox
{
  internal class RemovingItemTransitionAnimation : TransitionAnimation
  {
    internal RemovingItemTransitionAnimation( ListBoxAnimationSettings animationSettings ) : base (animationSettings.GetRemovingItemDuration())
    {
      // All three easings use power 6. Opacity and removed items use EaseOut, so most of the
      // change happens early, while the other items use EaseInOut.
      m_opacityEasing = new PowerEase() { EasingMode = EasingMode.EaseOut, Power = 6 };
      m_removedItemsMovementEasing = new PowerEase() { EasingMode = EasingMode.EaseOut, Power = 6 };
      m_otherItemsMovementEasing = new PowerEase() { EasingMode = EasingMode.EaseInOut, Power = 6 };
    }

    #region Internal Properties

    /// <summary>
    /// Left edge of the bounding box of the removed containers from the last
    /// DetermineLayoutChangesCore; it stays 0 until a removal is measured.
    /// </summary>
    internal double RemovePositionX
    {
      get;
      private set;
    }

    internal double RemovePositionY
    {
      get;
      private set;
    }

    internal double RemoveWidth
    {
      get;
      private set;
    }

    internal double RemoveHeight
    {
      get;
      private set;
    }

    /// <summary>
    /// Chooses the axis used by the Prepare methods; left unset it is Horizontal, the default value
    /// of the enumeration.
    /// </summary>
    internal System.Windows.Controls.Orientation Orientation { get; set; }

    #endregion

    #region TransitionAnimation Overrides

    /// <summary>
    /// Containers that join while the transition runs are left without animations.
    /// </summary>
    internal override void AddContainer(ListBoxContainer container)
    {
    }

    internal override LayoutChangeInfo CreateLayoutChangeInfo()
    {
      return new LayoutChangeInfo();
    }

    internal override void DetermineLayoutChangesCore( Dictionary<ListBoxContainer, LayoutChangeInfo> changedElements )
    {
      double minimumXValue = double.MaxValue;
      double minimumYValue = double.MaxValue;
      double maximumXValue = double.MinValue;
      double maximumYValue = double.MinValue;

      // Only ElementRemoved entries count toward the bounding box; the query is evaluated lazily
      // by the loop below.
      IEnumerable<ListBoxContainer> removedContainers = from kvp in changedElements
                                                        let layoutChangeInfo = kvp.Value
                                                        let removedContainer = kvp.Key
                                                        where layoutChangeInfo.ChangeType == ChangeType.ElementRemoved
                                                        select removedContainer;

      bool atLeastOneRemovedContainer = false;

      foreach( ListBoxContainer removedContainer in removedContainers )
      {
        Point positionAnimationAddedPosition = removedContainer.ActualComputedPosition;
        double containerHeight = removedContainer.ActualElementHeight;
        double containerWidth = removedContainer.AbsoluteElementWidth;

        // The box grows to cover each container's far edges. Containers at (0,0) and (0,20), both
        // 100 wide and 20 tall, give X 0, Y 0, width 100 and height 40.
        if( positionAnimationAddedPosition.X < minimumXValue )
        {
          minimumXValue = positionAnimationAddedPosition.X;
        }

        if( positionAnimationAddedPosition.Y < minimumYValue )
        {
          minimumYValue = positionAnimationAddedPosition.Y;
        }

        if( positionAnimationAddedPosition.X + containerWidth > maximumXValue )
        {
          maximumXValue = positionAnimationAddedPosition.X + containerWidth;
        }

        if( positionAnimationAddedPosition.Y + containerHeight > maximumYValue )
        {
          maximumYValue = positionAnimationAddedPosition.Y + containerHeight;
        }

        atLeastOneRemovedContainer = true;
      }

      // With no removed containers the previous Remove* values are kept; otherwise the min and max
      // sentinels would give a negative infinite size.
      if( atLeastOneRemovedContainer == true )
      {
        RemovePositionX = minimumXValue;
        RemovePositionY = minimumYValue;
        RemoveWidth = maximumXValue - minimumXValue;
        RemoveHeight = maximumYValue - minimumYValue;
      }
    }

    internal override bool PrepareContainerCore( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      // ChangeType values not listed receive no animations but still return true.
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

      // Always return true since the container always needs to be displayed
      return true;
    }

    internal override bool UpdateContainerCore( double normalizedElapsedTime, ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException();

      // Every attached animation is moved to the same normalized time; the method returns false at
      // any time.
      container.UpdateAnimations( normalizedElapsedTime );

      return false;
    }

    internal override void CleanContainerCore( ListBoxContainer container )
    {
      if( container == null )
        throw new ListBoxInternalException();
    }

    #endregion

    #region Private Methods

    private void PrepareAddedElement( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      if( changeInfo == null )
        throw new ListBoxInternalException();

      SizeAnimation sizeAnimation = new SizeAnimation();
      OpacityAnimation opacityAnimation = new OpacityAnimation();
      PositionAnimation positionAnimation = new PositionAnimation();

      opacityAnimation.AnimationDirection = AnimationDirection.ToReferencePosition;
      opacityAnimation.EasingFunction = m_opacityEasing;
      opacityAnimation.ParentTransition = this;

      sizeAnimation.EasingFunction = m_otherItemsMovementEasing;
      sizeAnimation.ParentTransition = this;

      positionAnimation.EasingFunction = m_otherItemsMovementEasing;
      positionAnimation.ParentTransition = this;

      // Vertical lists shift the added container by the removed height along Y and cap its height
      // change at minus that amount. For a removed height of 40, YChange is 40 and
      // MaximumHeightChange is -40. Horizontal lists do the same with the width along X.
      if( this.Orientation == System.Windows.Controls.Orientation.Vertical )
      {
        positionAnimation.XChange = double.NaN;
        positionAnimation.YChange = this.RemoveHeight;

        sizeAnimation.MaximumHeightChange = -this.RemoveHeight;
      }
      else
      {
        positionAnimation.XChange = this.RemoveWidth;
        positionAnimation.YChange = double.NaN;

        sizeAnimation.MaximumWidthChange = -this.RemoveWidth;
      }

      // Both direct size changes are set to NaN; only the orientation-specific maximum change
      // carries a number.
      sizeAnimation.WidthChange = double.NaN;
      sizeAnimation.HeightChange = double.NaN;

      // Added elements get the opacity change with its sign flipped and animate toward the
      // reference position.
      opacityAnimation.OpacityChange = -changeInfo.OpacityChange;

      container.AddAnimation( sizeAnimation );
      container.AddAnimation( opacityAnimation );
      container.AddAnimation( positionAnimation );
    }

    private void PrepareChangedElement( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      if( changeInfo == null )
        throw new ListBoxInternalException();

      PositionAnimation positionAnimation = new PositionAnimation();
      SizeAnimation sizeAnimation = new SizeAnimation();
      RotateAnimation rotateAnimation = new RotateAnimation();
      ScaleAnimation scaleAnimation = new ScaleAnimation();

      positionAnimation.EasingFunction = m_otherItemsMovementEasing;
      positionAnimation.ParentTransition = this;

      sizeAnimation.EasingFunction = m_otherItemsMovementEasing;
      sizeAnimation.ParentTransition = this;

      rotateAnimation.ParentTransition = this;
      rotateAnimation.EasingFunction = m_otherItemsMovementEasing;

      scaleAnimation.ParentTransition = this;
      scaleAnimation.EasingFunction = m_otherItemsMovementEasing;

      // Changed elements take position, rotation and scale straight from changeInfo, while the
      // size cap again comes from the removed area.
      positionAnimation.XChange = changeInfo.XChange;
      positionAnimation.YChange = changeInfo.YChange;

      rotateAnimation.AngleChange = changeInfo.AngleChange;

      if( this.Orientation == System.Windows.Controls.Orientation.Vertical )
      {
        sizeAnimation.MaximumHeightChange = -this.RemoveHeight;
      }
      else
      {
        sizeAnimation.MaximumWidthChange = -this.RemoveWidth;
      }

      sizeAnimation.WidthChange = double.NaN;
      sizeAnimation.HeightChange = double.NaN;

      scaleAnimation.ScaleChange = changeInfo.ScaleChange;

      container.AddAnimation( rotateAnimation );
      container.AddAnimation( positionAnimation );
      container.AddAnimation( sizeAnimation );
      container.AddAnimation( scaleAnimation );
    }

    private void PrepareRemovedElement( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      if( changeInfo == null )
        throw new ListBoxInternalException();

      Point actualComputedPosition = container.ActualComputedPosition;

      SizeAnimation sizeAnimation = new SizeAnimation();
      OpacityAnimation opacityAnimation = new OpacityAnimation();
      RotateAnimation rotateAnimation = new RotateAnimation();

      sizeAnimation.EasingFunction = m_removedItemsMovementEasing;
      sizeAnimation.ParentTransition = this;

      opacityAnimation.EasingFunction = m_opacityEasing;
      opacityAnimation.ParentTransition = this;
      // Removed elements fade away from the reference position and, unlike added ones, use
      // OpacityChange with its sign unchanged.
      opacityAnimation.AnimationDirection = AnimationDirection.FromReferencePosition;

      rotateAnimation.EasingFunction = m_removedItemsMovementEasing;
      rotateAnimation.ParentTransition = this;

      rotateAnimation.AngleChange = changeInfo.AngleChange;

      sizeAnimation.WidthChange = double.NaN;
      sizeAnimation.HeightChange = double.NaN;

      opacityAnimation.OpacityChange = changeInfo.OpacityChange;


      // No position animation is attached to removed elements.
      container.AddAnimation( rotateAnimation );
      container.AddAnimation( sizeAnimation );
      container.AddAnimation( opacityAnimation );
    }

    #endregion

    private IEasingFunction m_opacityEasing;
    private IEasingFunction m_removedItemsMovementEasing;
    private IEasingFunction m_otherItemsMovementEasing;
  }
}
